using System;
using LanteLix.TServiceDB;

namespace TClient.TServiceDB
{
    public class SpeedWait
    {
        private static bool WaitGetFlag;
        private static long Wait1;
        private static long Wait2;
        private static long Wait3;
        private static long Wait4;

        /// <summary>
        /// The four wait values are read from the settings store once per process and then cached,
        /// so later changes to the Speed* keys take effect only after a restart.
        /// </summary>
        public static long GetWait(TTask.SpeedEnum speed)
        {
            if (!WaitGetFlag)
            {
                Wait1 = TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.SpeedFast);
                Wait2 = TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.SpeedMiddle);
                Wait3 = TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.SpeedSlow);
                Wait4 = TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.SpeedVerySlow);
                WaitGetFlag = true;
            }

            switch (speed)
            {
                case TTask.SpeedEnum.Fast:
                    return Wait1;
                case TTask.SpeedEnum.Middle:
                    return Wait2;
                case TTask.SpeedEnum.Slow:
                    return Wait3;
                case TTask.SpeedEnum.VerySlow:
                    return Wait4;
                default:
                    // Any value outside the four defined speeds, including one read from the store
                    // and cast, throws here instead of sleeping.
                    throw new ArgumentOutOfRangeException("speed");
            }
        }

        public static void Wait処理()
        {
            // The stored Speed number is cast straight to the enum without a range check, so an
            // out-of-range number reaches GetWait and throws.
            var speed = (TTask.SpeedEnum)TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.Speed);
            var waitTick = GetWait(speed);
            // The cast to int keeps only the low 32 bits, so a stored wait above int.MaxValue
            // becomes a different value, and a negative value other than -1 makes Sleep throw.
            System.Threading.Thread.Sleep((int) waitTick);
        }
    }
}
