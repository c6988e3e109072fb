/*
 * Sends a list of LprAsset objects as a single message to the queue named by the AssetQueue
 * setting, on the broker instance it was given at construction.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Messaging;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.Config;
using System;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Logic
{
    /// <summary>
    /// Sends LprAssets as one message to the asset queue, on a broker of its own.
    /// </summary>
    public class AssetSender : IAssetSender
    {
        private readonly IMessageBroker messageBroker;
        private readonly IAssetInventoryConfig config;

        public AssetSender(IMessageBroker messageBroker, IAssetInventoryConfig config)
        {
            this.messageBroker = messageBroker ?? throw new ArgumentNullException(nameof(messageBroker));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public void SendLprAsset(List<LprAsset> assets)
        {
            // A null list throws here, before anything is sent.
            Logger.Debug($"Sending {assets.Count} assets to {this.config.AssetQueue}");

            // A failed send is only logged: nothing is thrown, retried or kept.
            if (!this.messageBroker.Send(this.config.AssetQueue, assets))
            {
                Logger.Warn("Assets have not been sent");
            }
        }
    }
}
