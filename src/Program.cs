/*
 * Builds and runs a generic host whose status map, transit repository, alarm client and message
 * brokers all work under the folder named by the DataFolder setting. The detectors cache is
 * created and loaded while services are configured, before any service provider exists. It is then
 * registered as a ready singleton beside the three bound settings sections and the three hosted
 * services.
 */
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions.DataPersistence;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Messaging;
using Braroro.Elvovia.TC.Libs.StatusMap;
using Braroro.Elvovia.TC.Omnia.AlarmManagerClient;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.Config;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.DataModel;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.Logic;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.Rest;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.Tasks;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.WorkerCache;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Collections.Concurrent;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter
{
    internal static class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        /// <summary>
        /// Command-line arguments override appsettings.json, which is read from the program's folder.
        /// </summary>
        internal static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .UseContentRoot(AppContext.BaseDirectory)
                .ConfigureServices((context, services) =>
                {
                    var configuration = context.Configuration;
                    // A missing DataFolder key gives null here, and the file-based components
                    // below receive that null as their folder.
                    var dataFolder = configuration["DataFolder"];
                    var serializer = new JsonSerializer();
                    var statusMap = new FileStatusMap(dataFolder, serializer);

                    // The detectors cache is filled once as the host is built.
                    var detectorsCache = new DetectorsCache(statusMap);
                    // These loads run once, at startup, so units and detectors added to the status
                    // map later are not seen until the loads run again.
                    detectorsCache.LoadDetectionUnits();
                    detectorsCache.LoadTrafficDetectors();

                    services.AddSingleton<IJsonSerializer>(serializer);
                    services.AddSingleton<IMapperResolver, MapperResolver>();
                    services.AddSingleton<IStatusMap>(statusMap);
                    services.AddSingleton<IRepository<Transit>>(new JsonFileRepository<Transit>(dataFolder, serializer));
                    services.AddSingleton<IAlarmManagerClient>(new FileAlarmManagerClient(dataFolder, serializer));
                    // Transient, so each service that asks for a broker gets its own
                    // FolderMessageBroker, and a Subscribe or Name set on one does not affect
                    // another; AssetSender, a singleton, keeps the one it got.
                    services.AddTransient<IMessageBroker>(provider => new FolderMessageBroker(dataFolder, serializer));
                    // One AlarmCache serves the whole host, so alarms set through it by any
                    // service go out together at the next Flush.
                    services.AddSingleton<IAlarmCache, AlarmCache>();
                    services.AddSingleton<IDetectorsCache>(detectorsCache);
                    services.AddSingleton<IOmniaServerRestClient, OmniaServerRestClient>();
                    services.AddSingleton<IAssetSender, AssetSender>();
                    services.AddSingleton(new ConcurrentDictionary<string, WellKnownDetectionUnitStatusType>());
                    // Get returns null for a missing section, and AddSingleton rejects a null
                    // instance, so each of these three sections must be present for startup to
                    // succeed.
                    services.AddSingleton<IAssetInventoryConfig>(configuration.GetSection("AssetInventory").Get<AssetInventoryConfig>());
                    services.AddSingleton<IDiagnostictTaskConfig>(configuration.GetSection("DiagnosticTask").Get<DiagnosticTaskConfig>());
                    services.AddSingleton<IMeasurementRecoveryTaskConfig>(configuration.GetSection("MeasurementRecoveryTask").Get<MeasurementRecoveryTaskConfig>());
                    services.AddHostedService<AssetInventory>();
                    services.AddHostedService<DiagnosticTask>();
                    services.AddHostedService<MeasurementRecoveryTask>();
                });
    }
}
