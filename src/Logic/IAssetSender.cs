/*
 * Contract for handing a batch of LprAsset objects on as one message.
 */
using Braroro.Elvovia.TC.Libs.DataModels;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Logic
{
    public interface IAssetSender
    {
        void SendLprAsset(List<LprAsset> assets);
    }
}
