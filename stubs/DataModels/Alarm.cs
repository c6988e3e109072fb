// Stand-in for the platform's data model library: an alarm of the alarm manager; open while it has no EndTime.
using System;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public class Alarm
    {
        public string Uid { get; set; }
        public string AssociatedAsset { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string ExternalId { get; set; }
        public List<Parameter> Parameters { get; set; }
    }
}
