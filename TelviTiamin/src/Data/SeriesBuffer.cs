/*
 * Records a watched property of another notifying object into fixed-size arrays of values and
 * times, keeping raw and logarithmic variants with their minimum and maximum. Start subscribes to
 * the target's PropertyChanged and Pause unsubscribes. With AutoUpdate, each change of the named
 * property triggers InternalUpdate; otherwise the owner triggers it by calling Update. Stop also
 * sets End back to -1 and clears the extremes.
 */
using System.ComponentModel;

namespace TelviTia.min.Data
{
    public partial class SeriesBuffer<T> : BindableBase
    {
        public string Name { get; private set; }

        private T[] _dataRaw;
        private double[] _dataLog;
        public T[] Data
        {
            get
            {
                // The logarithmic array is double[], so reading Data while Logarithmic is set
                // succeeds only when T is double; for any other T the cast throws
                // InvalidCastException.
                if (!Logarithmic) return _dataRaw;
                else return (T[])(object)_dataLog;
            }
        }

        public double[] Time { get; private set; }
        public bool IsRunning { get; private set; }
        /// <summary>
        /// End starts at -1 and Stop returns it there; with size 100 the buffer counts as full once
        /// End reaches 100.
        /// </summary>
        public bool IsFull { get { return _dataRaw.Length <= End; } }

        public bool Unsigned { get; set; }
        public string Format { get; set; }
        public int End { get; set; } = -1;
        public bool IsEnabled { get; set; } = true;
        public bool AutoUpdate { get; set; } = true;
        public double Factor { get; set; } = 1;

        bool logarithmic = false;
        public bool Logarithmic
        {
            get
            {
                return logarithmic;
            }
            set
            {
                if (value != logarithmic)
                {
                    logarithmic = value;
                    // Data and the extremes switch fields with this flag, so bindings on them are
                    // told to read them again.
                    OnPropertyChanged(nameof(Data));
                    OnPropertyChanged(nameof(MinValue));
                    OnPropertyChanged(nameof(MaxValue));
                }
            }
        }

        /// <summary>
        /// The extremes start at the infinities, the neutral values for a running minimum and
        /// maximum.
        /// </summary>
        double minValueRaw = double.PositiveInfinity;
        double maxValueRaw = double.NegativeInfinity;
        double minValueLog = double.PositiveInfinity;
        double maxValueLog = double.NegativeInfinity;

        public double MinValue
        {
            get
            {
                if (!Logarithmic) return minValueRaw;
                else return minValueLog;
            }
        }
        public double MaxValue
        {
            get
            {
                if (!Logarithmic) return maxValueRaw;
                else return maxValueLog;
            }
        }

        private INotifyPropertyChanged target;
        private string property;

        public SeriesBuffer(string name, INotifyPropertyChanged target, string property, uint size, bool autoupdate = true, bool unsigned = false, string format = null, double factor = 1, bool logarithmic = false)
        {
            this.Name = name;

            _dataRaw = new T[size];
            _dataLog = new double[size];

            Time = new double[size];

            this.target = target;

            this.property = property;

            AutoUpdate = autoupdate;
            Unsigned = unsigned;
            Format = format;
            Factor = factor;
            Logarithmic = logarithmic;
            ResetTime();
        }

        public void ResetTime()
        {
            for (int i = 0; i < Time.Length; i++) Time[i] = double.PositiveInfinity;
        }

        public void ResetMinMaxValues()
        {
            minValueRaw = double.PositiveInfinity;
            maxValueRaw = double.NegativeInfinity;
            minValueLog = double.PositiveInfinity;
            maxValueLog = double.NegativeInfinity;

            OnPropertyChanged(nameof(MinValue));
            OnPropertyChanged(nameof(MaxValue));
        }

        protected readonly object bufferLock = new object();

        public void Start()
        {
            // The guard keeps the handler from being subscribed twice, which would process each
            // change twice.
            if (!IsRunning)
            {
                target.PropertyChanged += Update;
                IsRunning = true;
            }
        }
        public void Pause()
        {
            if (IsRunning)
            {
                target.PropertyChanged -= Update;
                IsRunning = false;
            }
        }
        
        public void Stop()
        {
            Pause();
            End = -1;
            ResetMinMaxValues();
        }

        public bool Update()
        {
            bool result = false;
            // The manual path acts only when automatic updates are off, so a value is never taken
            // both from the event and from the caller.
            if (!AutoUpdate && IsEnabled)
                result = InternalUpdate();

            return result;
        }

        private void Update(object sender, PropertyChangedEventArgs e)
        {
            // Changes of other properties of the target are ignored, and so are events that arrive
            // while the buffer is disabled or in manual mode.
            if (!AutoUpdate || e.PropertyName != property || !IsEnabled) return;
            InternalUpdate();
        }



    }
}
