// Stand-in for the platform's data model library: the statuses of one message.
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public class DiagnosticStatusCollection
    {
        public List<DiagnosticStatus> Items { get; set; }
    }
}
