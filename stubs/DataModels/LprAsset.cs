// Stand-in for the platform's data model library: a licence-plate detection asset.
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public class LprAsset
    {
        public string Uid { get; set; }
        public string ExternalKey { get; set; }
        public string ExternalId { get; set; }
        public string IpAddress { get; set; }
        public List<Parameter> Parameters { get; set; } = new List<Parameter>();
    }
}
