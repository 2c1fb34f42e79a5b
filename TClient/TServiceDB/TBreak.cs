/*
 * Reports whether the settings store's Break key holds 1.
 */
namespace TClient.TServiceDB
{
    public static class TBreak
    {
        /// <summary>
        /// ブレイク
        /// </summary>
        public static bool IsBreak()
        {
            return TKeyValueStore.IsBreak();
        }
    }
}
