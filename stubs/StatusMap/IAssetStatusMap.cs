// Stand-in for the platform's status map library: the assets of the status map.
using Braroro.Elvovia.TC.Libs.DataModels;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.StatusMap
{
    public interface IAssetStatusMap
    {
        Asset Get(string externalKey);

        IEnumerable<Asset> GetAll(DeviceKey deviceKey);
    }
}
