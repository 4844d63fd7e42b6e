using TelviTia.min;
using TelviTia.min.Data;
using System;
using System.Diagnostics;
using System.Threading;

namespace TelneVia.Devices
{
    /// <summary>
    /// Base of every sensor driver: holds the IO device and its lock, the device's state on the bus,
    /// and the measurement cycle. With updateInternal the chip measures on its own thread at the
    /// target interval; otherwise the caller's timer calls MeasurementUpdate.
    /// </summary>
    public abstract class Chip : ConnectableBindableBase
    {
        protected IOReadWrite device;
        protected readonly object deviceSemaphore = new object();

        private Thread measurementThread;
        private readonly ManualResetEvent stopSignal = new ManualResetEvent(false);

        public event Action NewData;

        protected Chip(IOReadWrite device)
        {
            this.device = device;
            RawSerial = device?.ReadSerialNumber();
        }

        #region Properties

        public string RawSerial { get; private set; }

        private bool _Inited;
        public bool Inited
        {
            get
            {
                return _Inited;
            }
            protected set
            {
                SetProperty(ref _Inited, value);
            }
        }

        private bool _IsZombie;
        public bool IsZombie
        {
            get
            {
                return _IsZombie;
            }
            internal set
            {
                SetProperty(ref _IsZombie, value);
            }
        }

        private bool _MeasurementIsRunning;
        public bool MeasurementIsRunning
        {
            get
            {
                return _MeasurementIsRunning;
            }
            private set
            {
                SetProperty(ref _MeasurementIsRunning, value);
            }
        }

        #endregion

        /// <summary>
        /// Takes the device back after it was missing from the bus and found again.
        /// </summary>
        public void Revive(IOReadWrite device)
        {
            lock (deviceSemaphore)
            {
                this.device = device;
                IsZombie = false;
            }
        }

        #region Registers

        /// <summary>
        /// Reads a register of a sensor that is addressed by register; null when the device is gone
        /// or answers with fewer bytes.
        /// </summary>
        protected byte[] ReadRegister(int address, int length)
        {
            lock (deviceSemaphore)
            {
                var data = IsZombie ? null : device.Read(address, length);
                return data != null && data.Length == length ? data : null;
            }
        }

        protected void WriteRegister(int address, params byte[] data)
        {
            lock (deviceSemaphore)
            {
                if (!IsZombie) device.Write(address, data);
            }
        }

        #endregion

        #region Measurement

        public virtual int StartMeasurement(bool updateInternal = false, int targetInterval = 1000, bool highAccruacy = false)
        {
            MeasurementIsRunning = true;
            if (updateInternal)
            {
                stopSignal.Reset();
                measurementThread = new Thread(() => MeasurementLoop(targetInterval, highAccruacy)) { IsBackground = true };
                measurementThread.Start();
            }
            return targetInterval;
        }

        public virtual void StopMeasurement()
        {
            MeasurementIsRunning = false;
            stopSignal.Set();
            var thread = measurementThread;
            measurementThread = null;
            if (thread != null && thread != Thread.CurrentThread) thread.Join();
        }

        public bool MeasurementUpdate()
        {
            if (!MeasurementIsRunning || IsZombie) return false;
            return InternalMeasurementUpdate(out double sync);
        }

        protected abstract bool InternalMeasurementUpdate(out double sync);

        protected void InvokeNewData()
        {
            NewData?.Invoke();
        }

        private void MeasurementLoop(int targetInterval, bool highAccruacy)
        {
            var scheduler = new TimeScheduler();
            while (MeasurementIsRunning)
            {
                var watch = Stopwatch.StartNew();
                try
                {
                    MeasurementUpdate();
                }
                catch (Exception)
                {
                    // A failed update is skipped; the next cycle tries again.
                }
                int rest = Math.Max(0, targetInterval - (int)watch.ElapsedMilliseconds);
                if (highAccruacy) scheduler.AccurateSleep(rest);
                else stopSignal.WaitOne(rest);
            }
        }

        #endregion
    }
}
