/*
 * Checks the diagnostic task, which sends a status for each unit and detector on arh.diagnostic
 * and opens or closes DIAGNOSTIC alarms in alarms.json. Statuses flattens every message into
 * asset=status strings, so the tests can count and compare them.
 */
using Braroro.Elvovia.TC.Libs.DataModels;
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Tests
{
    public class DiagnosticTaskTests : IDisposable
    {
        private readonly AdapterHost adapter = new AdapterHost();

        private List<string> Statuses() => this.adapter.Messages<DiagnosticStatusCollection>("arh.diagnostic").SelectMany(message => message.Items).Select(status => $"{status.AssociatedAsset}={status.Status}").ToList();

        [Fact]
        public void PingsTheUnitsSendsTheirStatusesAndKeepsTheAlarmsInLine()
        {
            this.adapter.Write("assets.json", new[] { AdapterHost.Unit(1), AdapterHost.Detector(11, 1), AdapterHost.Unit(2, "0.0.0.0"), AdapterHost.Detector(21, 2) });
            var koAlarm = new Alarm { Uid = "alarm-1", AssociatedAsset = "det-11", Code = "DIAGNOSTIC", Parameters = new List<Parameter> { new Parameter { Key = "Details", Value = "KO" } } };
            this.adapter.Write("alarms.json", new[] { koAlarm });

            this.adapter.Build("DiagnosticTask", "--DiagnosticTask:Timer=00:00:00.500").Start();

            AdapterHost.WaitUntil(() => Statuses().Count >= 12);
            // Online and OK are 1, Ofline and KO are 2.
            Assert.Equal(new[] { "det-11=1", "det-21=2", "du-1=1", "du-2=2" }, Statuses().Distinct().OrderBy(status => status));
            var alarms = this.adapter.Read<List<Alarm>>("alarms.json");
            Assert.NotNull(alarms.Single(alarm => alarm.Uid == "alarm-1").EndTime);
            // Single requires exactly one alarm for det-21 however many rounds ran, while the
            // stored KO alarm on det-11 must have gained an EndTime.
            var opened = alarms.Single(alarm => alarm.AssociatedAsset == "det-21");
            Assert.Equal(("DIAGNOSTIC", null, "KO"), (opened.Code, opened.EndTime, opened.Parameters.Single(parameter => parameter.Key == "Details").Value));
        }

        [Fact]
        public void WithTheAdapterCacheAUnitAddedAfterTheStartIsNotPinged()
        {
            this.adapter.Write("assets.json", new[] { AdapterHost.Unit(1) });
            var host = this.adapter.Build("DiagnosticTask", "--DiagnosticTask:Timer=00:00:00.500", "--DiagnosticTask:EnableAdapterCache=true");
            // Unit 9 is written after Build but before Start and never shows up, so with the cache
            // the assets must be read no later than the build.
            this.adapter.Write("assets.json", new[] { AdapterHost.Unit(1), AdapterHost.Unit(9) });

            host.Start();

            AdapterHost.WaitUntil(() => Statuses().Count >= 3);
            Assert.All(Statuses(), status => Assert.StartsWith("du-1=", status));
        }

        public void Dispose() => this.adapter.Dispose();
    }
}
