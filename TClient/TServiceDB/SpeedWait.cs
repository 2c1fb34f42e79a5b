/*
 * Sleeps the calling thread for the delay that matches the current Speed setting. GetWait reads
 * the four per-speed delays from TKeyValueStore once, keeps them in static fields and maps a speed
 * to its delay; Wait処理 reads Speed on every call, then sleeps for the delay GetWait returns.
 */
using System;
using LanteLix.TServiceDB;

namespace TClient.TServiceDB
{
    public class SpeedWait
    {
        private static bool WaitGetFlag;
        private static long WaitFast;
        private static long WaitMiddle;
        private static long WaitSlow;
        private static long WaitVerySlow;

        public static long GetWait(TTask.SpeedEnum speed)
        {
            // The cache fills only on the first call, so later edits to the Speed* keys are not
            // seen by this process; the flag is set last, so a failed read is retried on the next
            // call.
            if (!WaitGetFlag)
            {
                WaitFast = TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.SpeedFast);
                WaitMiddle = TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.SpeedMiddle);
                WaitSlow = TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.SpeedSlow);
                WaitVerySlow = TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.SpeedVerySlow);
                WaitGetFlag = true;
            }

            switch (speed)
            {
                case TTask.SpeedEnum.Fast:
                    return WaitFast;
                case TTask.SpeedEnum.Middle:
                    return WaitMiddle;
                case TTask.SpeedEnum.Slow:
                    return WaitSlow;
                case TTask.SpeedEnum.VerySlow:
                    return WaitVerySlow;
                default:
                    throw new ArgumentOutOfRangeException("speed");
            }
        }

        public static void Wait処理()
        {
            // A stored number outside the four speeds reaches the default branch and throws.
            var speed = (TTask.SpeedEnum)TKeyValueStore.GetValueLong(TKeyValueStore.KeyNameEnum.Speed);
            var waitTick = GetWait(speed);
            System.Threading.Thread.Sleep((int) waitTick);
        }
    }
}
