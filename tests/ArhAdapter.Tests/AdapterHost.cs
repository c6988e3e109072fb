/*
 * Runs the adapter's host for a test on a fresh temporary data folder: Build enables only the
 * named task and sets DataFolder, Write and Read exchange JSON files with the running host, and
 * Messages reads a broker queue folder. Tests write the inputs, then build and start, then poll
 * with WaitUntil; Dispose stops the host before deleting the folder.
 */
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.DataModels;
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Tests
{
    /// <summary>
    /// The program's host on a data folder of its own, with the other tasks disabled.
    /// </summary>
    internal sealed class AdapterHost : IDisposable
    {
        /// <summary>
        /// Build disables each of these but the given task; Build(null) disables all three.
        /// </summary>
        private static readonly string[] Tasks = { "AssetInventory", "DiagnosticTask", "MeasurementRecoveryTask" };
        private IHost host;

        public string Folder { get; } = Directory.CreateTempSubdirectory("arh").FullName;

        public JsonSerializer Serializer { get; } = new JsonSerializer();

        public IHost Build(string task, params string[] settings)
        {
            var args = Tasks.Where(other => other != task).Select(other => $"--{other}:Enabled=false").Concat(settings).Append("--DataFolder=" + Folder);
            return this.host = Program.CreateHostBuilder(args.ToArray()).Build();
        }

        public void Write<T>(string file, T value)
        {
            var path = Path.Combine(Folder, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Writing to a .tmp file and moving it over the target replaces the file in one step,
            // so the running host does not read a half-written file.
            File.WriteAllText(path + ".tmp", Serializer.Serialize(value));
            File.Move(path + ".tmp", path, true);
        }

        public T Read<T>(string file) => Serializer.Deserialize<T>(File.ReadAllText(Path.Combine(Folder, file)));

        public List<T> Messages<T>(string queue)
        {
            var folder = Path.Combine(Folder, "broker", queue);
            // A missing queue folder gives an empty list, so polling can start before any message
            // exists; GetFiles returns full paths, which Path.Combine in Read keeps unchanged.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").OrderBy(path => path, StringComparer.Ordinal).Select(path => Read<T>(path)).ToList() : new List<T>();
        }

        public static void WaitUntil(Func<bool> condition)
        {
            for (var tries = 0; tries < 100 && !condition(); tries++)
            {
                Thread.Sleep(100);
            }

            // The condition is checked once more after up to 100 tries 100 ms apart, so a timeout
            // of about ten seconds fails the test.
            Assert.True(condition());
        }

        public static Asset Unit(int id, string ipAddress = "127.0.0.1") => new Asset { Id = id, Uid = $"du-{id}", ExternalKey = $"ARH-{id}", Type = AssetType.AR442, DeviceKey = new DeviceKey(AssetType.AR442, "ARH"), IpAddress = ipAddress };

        public static Asset Detector(int id, int unitId) => new Asset { Id = id, Uid = $"det-{id}", ExternalKey = $"ARH-D{id}", Type = AssetType.Detector, DeviceKey = new DeviceKey(AssetType.Detector, "ARH"), ParentId = unitId };

        public void Dispose()
        {
            this.host?.StopAsync().Wait();
            this.host?.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
