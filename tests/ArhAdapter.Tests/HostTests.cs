/*
 * Checks that with every task disabled the host changes no file in the data folder, even though
 * the folder holds assets, a transit and a pending request that the tasks would act on.
 */
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Messaging;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.DataModel;
using Microsoft.Extensions.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Tests
{
    public class HostTests
    {
        [Fact]
        public void DisabledTasksWriteNothing()
        {
            using var adapter = new AdapterHost();
            adapter.Write("assets.json", new[] { AdapterHost.Unit(1), AdapterHost.Detector(11, 1) });
            adapter.Write("transits.json", new[] { new Transit { DetectionUnitId = 1, DetectorId = 11 } });
            // The request's Type defaults to InsertOrAppend, the enum's first member.
            adapter.Write<object>("broker/arh.asset.request/1.json", new Request { Content = new AssetCollection { AdapterHost.Unit(4) } });
            string Snapshot() => string.Join("\n", Directory.GetFiles(adapter.Folder, "*", SearchOption.AllDirectories).OrderBy(path => path).Select(path => path + File.ReadAllText(path)));
            var before = Snapshot();

            adapter.Build(null).Start();
            // No event marks that nothing happened, so a fixed wait gives the tasks time to act.
            Thread.Sleep(1500);

            Assert.Equal(before, Snapshot());
        }
    }
}
