// Stand-in for the platform's data model library: the vehicle count of one detector for one period.
using System;

namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public class Measurement
    {
        public string AssociatedAsset { get; set; }
        public DateTime MeasurementTime { get; set; }
        public int Volume { get; set; }
    }
}
