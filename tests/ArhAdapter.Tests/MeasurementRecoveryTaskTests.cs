/*
 * Checks the measurement recovery task, which turns the transits in transits.json into
 * MeasurementCollection messages on arh.measurement and deletes the transits it has sent. Adapter
 * writes two units with detectors and a third unit with none, plus the given transits; Sent prints
 * each message as asset@minute=volume strings.
 */
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.DataModel;
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Tests
{
    public class MeasurementRecoveryTaskTests
    {
        private static readonly DateTime First = new DateTime(2026, 12, 14, 10, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Second is five minutes after First, so Sent prints their minutes as 00 and 05.
        /// </summary>
        private static readonly DateTime Second = First.AddMinutes(5);

        private static AdapterHost Adapter(params Transit[] transits)
        {
            var adapter = new AdapterHost();
            adapter.Write("assets.json", new[] { AdapterHost.Unit(1), AdapterHost.Detector(11, 1), AdapterHost.Detector(12, 1), AdapterHost.Unit(2), AdapterHost.Detector(21, 2), AdapterHost.Unit(3) });
            adapter.Write("transits.json", transits);
            return adapter;
        }

        private static Transit Transit(int unitId, int detectorId, DateTime time) => new Transit { DetectionUnitId = unitId, DetectorId = detectorId, MeasurementTime = time };

        private static List<string> Sent(AdapterHost adapter) => adapter.Messages<MeasurementCollection>("arh.measurement").Select(message => string.Join(" ", message.Items.Select(item => $"{item.AssociatedAsset}@{item.MeasurementTime:mm}={item.Volume}"))).ToList();

        [Fact]
        public void SendsOneCollectionForEachTimeAndUnitAndDeletesTheSentTransits()
        {
            using var adapter = Adapter(Transit(1, 11, First), Transit(1, 11, First), Transit(1, 12, First), Transit(2, 21, First), Transit(1, 12, Second));

            adapter.Build("MeasurementRecoveryTask").Start();

            AdapterHost.WaitUntil(() => adapter.Read<List<Transit>>("transits.json").Count == 0);
            // There is one collection per unit and time, each listing every detector of the unit:
            // the two transits on det-11 give 2, and det-11 gets 0 at Second, where only det-12
            // had a transit. Sorting keeps the check independent of send order.
            Assert.Equal(new[] { "det-11@00=2 det-12@00=1", "det-11@05=0 det-12@05=1", "det-21@00=1" }, Sent(adapter).OrderBy(message => message));
        }

        [Fact]
        public void TransitsThatAreNotSentStay()
        {
            // Detector 31 is not among the assets and unit 3 has none, so that transit must stay
            // while the transit of unit 1 is sent and removed.
            using (var adapter = Adapter(Transit(3, 31, First), Transit(1, 11, First)))
            {
                adapter.Build("MeasurementRecoveryTask").Start();

                AdapterHost.WaitUntil(() => adapter.Read<List<Transit>>("transits.json").Count == 1);
                Assert.Equal(3, adapter.Read<List<Transit>>("transits.json").Single().DetectionUnitId);
                Assert.Single(Sent(adapter));
            }

            using (var adapter = Adapter(Transit(1, 11, First)))
            {
                Directory.CreateDirectory(Path.Combine(adapter.Folder, "broker"));
                // An empty file takes the path that Messages reads as the arh.measurement queue
                // folder; the test expects the transit to stay through several 500 ms rounds when
                // its message cannot be stored there.
                File.WriteAllText(Path.Combine(adapter.Folder, "broker", "arh.measurement"), "");

                adapter.Build("MeasurementRecoveryTask", "--MeasurementRecoveryTask:Timer=00:00:00.500").Start();
                Thread.Sleep(1500);

                Assert.Single(adapter.Read<List<Transit>>("transits.json"));
            }
        }
    }
}
