using System;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Config
{
    /// <summary>
    /// Bound from the MeasurementRecoveryTask section of the settings.
    /// </summary>
    public class MeasurementRecoveryTaskConfig : IMeasurementRecoveryTaskConfig
    {
        public bool Enabled { get; set; }
        public TimeSpan Timer { get; set; }
        public string OutcomingQueue { get; set; }
    }
}
