using System;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Config
{
    /// <summary>
    /// Bound from the DiagnosticTask section of the settings.
    /// </summary>
    public class DiagnosticTaskConfig : IDiagnostictTaskConfig
    {
        public bool Enabled { get; set; }
        public TimeSpan Timer { get; set; }
        public bool EnableAdapterCache { get; set; }
        public string DiagnosticStatusQueue { get; set; }
    }
}
