using System;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.DataModel
{
    /// <summary>
    /// One vehicle seen by a detector of a detection unit.
    /// </summary>
    public class Transit
    {
        public int DetectionUnitId { get; set; }
        public int DetectorId { get; set; }
        public DateTime MeasurementTime { get; set; }
    }
}
