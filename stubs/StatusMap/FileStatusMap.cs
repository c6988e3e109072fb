// Stand-in for the platform's status map server: the assets are read from <data folder>/assets.json
// at each call, so an edit of the file shows at the next call.
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions.DataPersistence;
using Braroro.Elvovia.TC.Libs.DataModels;
using System.Collections.Generic;
using System.Linq;

namespace Braroro.Elvovia.TC.Libs.StatusMap
{
    public class FileStatusMap : IStatusMap, IAssetStatusMap
    {
        private readonly JsonFileRepository<Asset> assets;

        public FileStatusMap(string dataFolder, IJsonSerializer serializer)
        {
            this.assets = new JsonFileRepository<Asset>(dataFolder, serializer);
        }

        public IAssetStatusMap Asset => this;

        public Asset Get(string externalKey) => this.assets.GetAll().FirstOrDefault(asset => asset.ExternalKey == externalKey);

        public IEnumerable<Asset> GetAll(DeviceKey deviceKey) => this.assets.GetAll().Where(asset => asset.DeviceKey == deviceKey).ToList();
    }
}
