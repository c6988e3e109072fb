// Stand-in for the platform's data model library: the status of one asset at a time.
using System;

namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public class DiagnosticStatus
    {
        public string AssociatedAsset { get; set; }
        public DateTime StatusTime { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public int Status { get; set; }
    }
}
