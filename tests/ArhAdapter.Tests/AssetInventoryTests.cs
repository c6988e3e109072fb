using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Messaging;
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Tests
{
    public class AssetInventoryTests : IDisposable
    {
        private readonly AdapterHost adapter = new AdapterHost();
        private int requests;

        public AssetInventoryTests()
        {
            var cyclom = new Asset { Id = 3, Uid = "cy-3", ExternalKey = "CY-3", Type = AssetType.DC_CYCLOM_6, DeviceKey = new DeviceKey(AssetType.DC_CYCLOM_6, "CYCLOM") };
            this.adapter.Write("assets.json", new[] { AdapterHost.Unit(1, "127.0.0.1"), AdapterHost.Unit(2, "127.0.0.2"), cyclom });
            this.adapter.Build("AssetInventory", "--AssetInventory:Timer=01:00:00").Start();
            AdapterHost.WaitUntil(() => Sent().Count == 1);
        }

        private List<List<LprAsset>> Sent() => this.adapter.Messages<List<LprAsset>>("arh.asset");

        private void Request(RequestType type, params Asset[] assets)
        {
            var collection = new AssetCollection();
            collection.AddRange(assets);
            this.adapter.Write<object>($"broker/arh.asset.request/{++this.requests}.json", new Request { Type = type, Content = collection });
        }

        [Fact]
        public void TimerSendsTheArhUnitsAsLprAssets()
        {
            var sent = Sent().Single();

            Assert.Equal(new[] { "du-1", "du-2" }, sent.Select(asset => asset.Uid));
            Assert.All(sent, asset => Assert.Contains(asset.Parameters, parameter => parameter.Key == "Detection unit type" && parameter.Value == "ARH"));
        }

        [Fact]
        public void InsertRequestSendsTheStoredUnitsPlusTheNewOne()
        {
            Request(RequestType.InsertOrAppend, AdapterHost.Unit(4, "127.0.0.4"));

            AdapterHost.WaitUntil(() => Sent().Count == 2);
            Assert.Equal(new[] { "du-1", "du-2", "du-4" }, Sent()[1].Select(asset => asset.Uid));
        }

        [Fact]
        public void OnlyValidNewArhAssetsOfAnInsertRequestAreSent()
        {
            var emptyKey = AdapterHost.Unit(5, "127.0.0.5");
            emptyKey.ExternalKey = "";
            var storedKey = AdapterHost.Unit(6, "127.0.0.6");
            storedKey.ExternalKey = "ARH-1";
            var otherKey = AdapterHost.Unit(7, "127.0.0.7");
            otherKey.DeviceKey = new DeviceKey(AssetType.DC_CYCLOM_6, "ARH");
            Request(RequestType.Replace, AdapterHost.Unit(8, "127.0.0.8"));
            Request(RequestType.InsertOrAppend, emptyKey, storedKey, otherKey, AdapterHost.Unit(4, "127.0.0.4"));

            AdapterHost.WaitUntil(() => Sent().Count > 1);
            Assert.Equal(new[] { "du-1", "du-2", "du-4" }, Sent().Skip(1).Single().Select(asset => asset.Uid));
        }

        public void Dispose() => this.adapter.Dispose();
    }
}
