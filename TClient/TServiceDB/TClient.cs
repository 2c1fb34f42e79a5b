/*
 * Declares two enums: CurrentStatusEnum with explicit values 0 to 3 from Wait to Complete, and
 * SpecialType with implicit values 0 to 5.
 */
using System.Data.SQLite;
namespace TClient.TServiceDB
{
    public enum CurrentStatusEnum
    {
        Wait =0,
        Scan = 1,
        Transfer = 2,
        Complete = 3,
    }

    public enum SpecialType
    {
        Desktop,
        Documents,
        Pictures,
        Music,
        Videos,
        Downloads
    }
}
