/*
 * Two timing aids: a nested lock that refuses entry until a cool-down has passed since its last
 * release, and a sleep that meets a millisecond deadline more closely than Thread.Sleep.
 * AccurateSleep approaches the deadline in ever finer steps: long sleeps, then Sleep(1), then
 * Thread.Yield, then spinning. It keeps running estimates of what Sleep(1) and Yield really cost
 * in a two-entry array, which it updates in place and returns, and the instance reuses a default
 * array across calls until Reset drops it.
 */
using System;
using System.Threading;

namespace TelviTia.min
{
    public class TimeScheduler
    {
        public class DelayedMutex
        {
            private bool IsLocked;
            private double Delay;
            private DateTime Finished = DateTime.Now;

            public DelayedMutex(double delay = 0.3)
            {
                Delay = delay;
            }

            /// <summary>
            /// Returns true and takes the lock only when it is free and at least Delay seconds have
            /// passed since the last End, or since construction. With 0.3, a Begin 0.2 s after End
            /// returns false and one 0.31 s after returns true. A caller that got true must call
            /// End.
            /// </summary>
            public bool Begin()
            {
                lock (this)
                {
                    if (IsLocked) return false;
                    if ((DateTime.Now - Finished).TotalSeconds < Delay) return false;
                    IsLocked = true;
                }
                return true;
            }

            public void End()
            {
                lock (this)
                {
                    IsLocked = false;
                    Finished = DateTime.Now;
                }
            }
        }

        private double[] DefaultSleepDeviation;

        public void Sleep(int ms)
        {
            // Non-positive values are skipped, so a negative value never reaches Thread.Sleep,
            // where -1 means wait forever.
            if (ms > 0)
            {
                Thread.Sleep(ms);
            }
        }

        public double[] AccurateSleep(int ms, double[] deviation = null)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();

            double target = ms;

            double filter = 0.9;

            if (deviation == null)
            {
                if (DefaultSleepDeviation == null) DefaultSleepDeviation = new double[] { 40.0, 20.0 };
                deviation = DefaultSleepDeviation;
            }

            if (ms == 0) return deviation;

            if (target > deviation[0])
            {

                Thread.Sleep(1);
                var previous = target;
                target = ms - sw.Elapsed.TotalMilliseconds;
                // Exponential filter with weight 0.9 on the old estimate: if Sleep(1) really took
                // 15.6 ms, 40 becomes 40*0.9 + (15.6-1)*2*0.1 = 38.92. The floor of 10 ms keeps
                // the estimate from shrinking toward zero.
                deviation[0] = Math.Max(10.0, deviation[0] * filter + ((previous - target - 1) * 2) * (1 - filter));
            }

            if (target > deviation[1])
            {

                Thread.Yield();
                var previous = target;
                target = ms - sw.Elapsed.TotalMilliseconds;
                deviation[1] = Math.Max(5.0, deviation[1] * filter + ((previous - target - 1) * 2) * (1 - filter));
            }

            while (true)
            {
                target = ms - sw.Elapsed.TotalMilliseconds;
                // Far from the deadline it sleeps half the remaining time, so oversleeping stays
                // bounded; the empty branch below spins until the remaining time reaches zero.
                if (target > 80)
                {
                    Thread.Sleep((int)target / 2);
                }
                else if (target > deviation[0])
                {

                    Thread.Sleep(1);
                    var previous = target;
                    target = ms - sw.Elapsed.TotalMilliseconds;
                    deviation[0] = Math.Max(10.0, deviation[0] * filter + ((previous - target - 1) * 2) * (1 - filter));
                }
                else if (target > deviation[1])
                {

                    Thread.Yield();
                    var previous = target;
                    target = ms - sw.Elapsed.TotalMilliseconds;
                    deviation[1] = Math.Max(5.0, deviation[1] * filter + ((previous - target - 1) * 2) * (1 - filter));
                }
                else if (target > 0)
                {

                }
                else
                {
                    break;
                }
            }
            sw.Stop();

            return deviation;
        }

        public void Reset()
        {
            DefaultSleepDeviation = null;
        }

    }
}
