/*
 * Runs schema upgrade steps for the settings store and for the Record database. Each public method
 * reads the stored schema number from its own key-value store. It hands that number, with the
 * program's schema number, to a step routine. The routine visits every version from the stored one
 * up to, but not including, the program's.
 */
using System.Data.SQLite;
using LanteLix.TServiceDB;

namespace TClient.TServiceDB
{
	public class TSchema
	{
        /// <summary>
        /// Remotingから呼びされ、アップデートされていないバージョンの場合にアップデートを行います
        /// </summary>
        /// <param name="PrgSchema">プログラムのバージョン</param>
        static public void SchemaSettingUpdate(long PrgSchema)
        {
            long schema = TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.Schema);
            VupSetting(schema, PrgSchema);
        }

        /// <summary>
        /// Settingへのアップデートを行います lastversionと、finalversionが同じだった場合は問題なし
        /// </summary>
        private static void VupSetting(long schema, long PrgSchema)
        {
            // For a stored schema of 1 and a PrgSchema of 4, the loop visits i = 1, 2, 3, which
            // map to cases 0, 1, 2. Versions outside 1 to 3 reach no case, and the loop body never
            // runs when the stored schema is already at or above PrgSchema.
            for (long i = schema; i < PrgSchema; i++)
            {
                if (1 <= i && i <= 3)
                {
                    switch (i - 1)
                    {
                        case 0: 
                            break;
                        case 1: 
                            break;
                        case 2: 
                            break;
                    }
                }
            }
        }

        /// <summary>
        ///  remotingから呼び出される Recordへのアップデートを行います 
        /// </summary>
        public static void SchemaRecordUpdate(long PrgSchema)
        {
            // Reads the Record database's schema number and runs the Record step routine.
            long schema = RecordDbKeyValueStore.GetValueLong(RecordDbKeyValueStore.KeyNameEnum.Schema);
            VupRecord(schema, PrgSchema);
        }
            
        private static void VupRecord(long schema, long PrgSchema)
        {
            // Walks the versions the same way as VupSetting, but for the Record database's schema.
            for (long i = schema; i < PrgSchema; i++)
            {
                if (1 <= i && i <= 3)
                {
                    switch (i - 1)
                    {
                        case 0:
                            break;
                        case 1:
                            break;
                        case 2: break;
                    }
                }
            }
        }
	}
}
