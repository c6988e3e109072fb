/*
 * Checks the asset inventory task on a data folder holding two ARH units and one unit under a
 * CYCLOM device key. The timer is set to one hour, so within a test only the first send comes from
 * it, and the constructor waits for that send; each test then drops requests into the
 * arh.asset.request queue folder and reads the lists sent on arh.asset.
 */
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
            var cyclom = AdapterHost.Unit(3);
            cyclom.DeviceKey = new DeviceKey(AssetType.DC_CYCLOM_6, "CYCLOM");
            this.adapter.Write("assets.json", new[] { AdapterHost.Unit(1), AdapterHost.Unit(2), cyclom });
            this.adapter.Build("AssetInventory", "--AssetInventory:Timer=01:00:00").Start();
            AdapterHost.WaitUntil(() => Sent().Count == 1);
        }

        private List<List<LprAsset>> Sent() => this.adapter.Messages<List<LprAsset>>("arh.asset");

        private void Request(RequestType type, params Asset[] assets)
        {
            var collection = new AssetCollection();
            collection.AddRange(assets);
            // Written as object so Content keeps its $type; the counter is fresh for each test, so
            // the files are numbered 1, 2 in the order the requests are made.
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
            Request(RequestType.InsertOrAppend, AdapterHost.Unit(4));

            AdapterHost.WaitUntil(() => Sent().Count == 2);
            Assert.Equal(new[] { "du-1", "du-2", "du-4" }, Sent()[1].Select(asset => asset.Uid));
        }

        [Fact]
        public void EachValidNewArhAssetOfAnInsertRequestIsSentAndNoOtherAsset()
        {
            var emptyKey = AdapterHost.Unit(5);
            emptyKey.ExternalKey = "";
            var storedKey = AdapterHost.Unit(6);
            storedKey.ExternalKey = "ARH-1";
            var otherKey = AdapterHost.Unit(7);
            otherKey.DeviceKey = new DeviceKey(AssetType.DC_CYCLOM_6, "ARH");
            Request(RequestType.Replace, AdapterHost.Unit(8));
            // Of these five assets only units 4 and 9 are valid: 5 has an empty external key, 6
            // reuses the stored key ARH-1, and 7 has a CYCLOM device type although its name is
            // ARH.
            Request(RequestType.InsertOrAppend, emptyKey, AdapterHost.Unit(4), storedKey, otherKey, AdapterHost.Unit(9));

            AdapterHost.WaitUntil(() => Sent().Count > 2);
            // Each valid asset yields the stored units plus itself alone, so du-4 is not carried
            // into the second list, and the earlier Replace request adds no message of its own.
            Assert.Equal(new[] { "du-1 du-2 du-4", "du-1 du-2 du-9" }, Sent().Skip(1).Select(assets => string.Join(" ", assets.Select(asset => asset.Uid))));
        }

        public void Dispose() => this.adapter.Dispose();
    }
}
