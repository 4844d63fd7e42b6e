using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace TelneVia.Devices
{
    /// <summary>
    /// Keeps the list of a driver's devices: polls the bus for new devices, marks the ones that
    /// went missing as zombies, removes them when AutoRemoveZombies is set, and lets a driver
    /// revive a device that comes back.
    /// </summary>
    public abstract class DeviceManager<T> where T : Chip
    {
        private const int PollingInterval = 1000;

        private readonly object pollingLock = new object();
        private readonly Timer pollingTimer;

        public ObservableCollection<T> Devices { get; } = new ObservableCollection<T>();

        public bool AutoRemoveZombies { get; set; }

        /// <summary>
        /// The first poll comes after one interval, so whoever subscribes to Devices right after
        /// creating the manager hears of every device found.
        /// </summary>
        protected DeviceManager()
        {
            pollingTimer = new Timer(s => Poll(), null, PollingInterval, PollingInterval);
        }

        protected abstract void AddNewDevices();

        /// <summary>
        /// Gets the active devices and returns those that are not found on the bus.
        /// </summary>
        protected abstract List<T> FindMissingDevices(List<T> activeDevices);

        private void Poll()
        {
            lock (pollingLock)
            {
                try
                {
                    AddNewDevices();
                    foreach (var missing in FindMissingDevices(Devices.ToList()))
                    {
                        missing.IsZombie = true;
                    }
                    if (AutoRemoveZombies)
                    {
                        foreach (var zombie in Devices.Where(d => d.IsZombie).ToList())
                        {
                            Devices.Remove(zombie);
                        }
                    }
                }
                catch (Exception)
                {
                    // The bus is polled again at the next interval.
                }
            }
        }
    }
}
