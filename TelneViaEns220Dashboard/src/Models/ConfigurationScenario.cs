/*
 * Holds a named measurement setup: Name and MeasurementInterval are stored through BindableBase's
 * SetProperty, while Settings has an internal setter, so only code in this assembly can replace
 * it.
 */
using TelneVia.Devices.Ens220;
using TelviTia.min.Data;

namespace TelneVia.Ens220Dashboard.Models
{
    public class ConfigurationScenario : BindableBase
    {
        private string name;
        private StandbyTimeDelay measurementInterval;

        public string Name
        {
            get { return this.name; }
            set { SetProperty(ref this.name, value); }
        }

        public StandbyTimeDelay MeasurementInterval
        {
            get { return this.measurementInterval; }
            set { SetProperty(ref this.measurementInterval, value); }
        }

        public Ens220.MeasurementSettings Settings { get; internal set; }

        public ConfigurationScenario() { }
    }
}
