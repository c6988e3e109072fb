// Stand-in for the platform's data model library: a list of assets.
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Libs.DataModels
{
    public class AssetCollection : List<Asset>
    {
    }
}
