// Stand-in for the platform's data model library: an asset of the status map.
using Braroro.Elvovia.TC.Libs.Messaging;

namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public class Asset
    {
        public int Id { get; set; }
        public string Uid { get; set; }
        public string ExternalKey { get; set; }
        public string ExternalId { get; set; }
        public AssetType Type { get; set; }
        public DeviceKey DeviceKey { get; set; }
        public string IpAddress { get; set; }
        public int ParentId { get; set; }

        public bool IsValid(RequestType type, out string message)
        {
            message = string.IsNullOrEmpty(Uid) ? $"{nameof(Uid)} is empty"
                : string.IsNullOrEmpty(ExternalKey) ? $"{nameof(ExternalKey)} is empty"
                : null;
            return message == null;
        }
    }
}
