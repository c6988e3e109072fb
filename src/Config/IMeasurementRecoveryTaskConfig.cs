/*
 * Read-only view of the MeasurementRecoveryTask settings section, bound once by Program.
 */
using System;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Config
{
    public interface IMeasurementRecoveryTaskConfig
    {
        bool Enabled { get; }
        TimeSpan Timer { get; }
        string OutcomingQueue { get; }
    }
}
