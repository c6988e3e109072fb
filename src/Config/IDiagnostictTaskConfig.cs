/*
 * Read-only view of the DiagnosticTask settings section, which Program binds once and registers as
 * a singleton.
 */
using System;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Config
{
    public interface IDiagnostictTaskConfig
    {
        bool Enabled { get; }
        TimeSpan Timer { get; }
        bool EnableAdapterCache { get; }
        string DiagnosticStatusQueue { get; }
    }
}
