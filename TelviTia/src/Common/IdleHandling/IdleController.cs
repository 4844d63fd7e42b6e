/*
 * Counts timer ticks as a measure of idle time and raises IdleTimeout once the count reaches a
 * limit. Any call to reset, such as one made by the navigation controllers, starts the count
 * again. init must run before start, and the counter is shared static state.
 */
using System;
using System.Windows.Threading;

namespace TelviTia.Common.IdleHandling
{
    public static class IdleController
    {
        private static DispatcherTimer _timIdle = new DispatcherTimer();
        private static object _lockIdleCounter = new object();
        private static int _cnt = 0;

        private static bool IsIdle { get { return (_cnt >= IdleAfter); } }

        public static int IdleAfter { get; set; }

        public static bool IsRunning
        {
            get
            {
                return _timIdle.IsEnabled;
            }
        }
        
        public static event EventHandler IdleTimeout;

        public static void init(int idleAfterSeconds)
        {
            int interval = 2000;
            // Integer division rounds down to whole 2-second ticks: 60 seconds gives 30 ticks,
            // while 5 seconds gives 2 ticks, so the timeout fires after 4 seconds.
            int ticksUntilIdle = (idleAfterSeconds * 1000) / interval;
            init(interval, ticksUntilIdle);
        }

        public static void init(int intervalMs, int idleAfterTicks)
        {            
            _timIdle.Interval  = new TimeSpan(0, 0, 0, 0, intervalMs);
            _timIdle.Tick     += new EventHandler(_timIdle_Tick);
            IdleAfter          = idleAfterTicks;
        }

        public static void forceIdle()
        {
            // The tick below pushes the counter past IdleAfter, so IsIdle is true and the event
            // fires at once, with a null sender.
            _cnt = IdleAfter;
            _timIdle_Tick(null, new EventArgs());
        }

        public static void start()
        {
            _timIdle.Start();
        }

        public static void stop(bool reset=true)
        {
            _timIdle.Stop();
            if(reset)
            {
                IdleController.reset();
            }
        }

        public static void reset()
        {
            lock (_lockIdleCounter)
            {
                _cnt = 0;
            }            
        }

        private static void tickIdle()
        {
            lock (_lockIdleCounter)
            {
                _cnt++;
            }            
        }
        
        private static void _timIdle_Tick(object sender, EventArgs e)
        {
            tickIdle();
            if(IsIdle)
            {
                // The counter is cleared before handlers run, so the next timeout needs another
                // full IdleAfter ticks.
                reset();
                if(IdleTimeout != null)
                {
                    IdleTimeout(sender, new EventArgs());
                }
            }
        }

    }
}
