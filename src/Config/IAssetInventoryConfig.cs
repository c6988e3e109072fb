/*
 * Read-only view of the AssetInventory settings section; AssetSender reads AssetQueue from it.
 */
using System;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Config
{
    public interface IAssetInventoryConfig
    {
        bool Enabled { get; }
        TimeSpan Timer { get; }
        string RequestAssetTopic { get; }
        string AssetQueue { get; }
    }
}
