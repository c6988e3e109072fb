using System;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Config
{
    /// <summary>
    /// Bound from the AssetInventory section of the settings.
    /// </summary>
    public class AssetInventoryConfig : IAssetInventoryConfig
    {
        public bool Enabled { get; set; }
        public TimeSpan Timer { get; set; }
        public string RequestAssetTopic { get; set; }
        public string AssetQueue { get; set; }
    }
}
