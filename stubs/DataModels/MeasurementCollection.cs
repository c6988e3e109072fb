// Stand-in for the platform's data model library: the measurements of one message.
using System.Collections.Generic;
using System.Linq;

namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public class MeasurementCollection
    {
        public MeasurementCollection(IEnumerable<Measurement> items)
        {
            Items = items.ToList();
        }

        public List<Measurement> Items { get; }
    }
}
