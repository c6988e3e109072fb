/*
 * Hosted service that publishes the status map's detection units of device key AR442/"ARH" as LPR
 * assets. When enabled, it subscribes to a request topic and starts a periodic timer. Each timer
 * tick reloads the units, maps them to LprAsset, tags each with a detection unit type parameter
 * and sends the whole list. An InsertOrAppend request carrying a valid new unit triggers the same
 * send, with that unit appended to the freshly loaded list. Both paths go through GetAssets, which
 * replaces detectionUnitsCache on every call.
 */
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Messaging;
using Braroro.Elvovia.TC.Libs.StatusMap;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.Config;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.Logic;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.Rest;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Tasks
{
    internal class AssetInventory : HostedServiceBase
    {
        private readonly Dictionary<AssetType, List<AssetType>> childrenAssetToRemove = new Dictionary<AssetType, List<AssetType>>()
        {
            { AssetType.AR442, new List<AssetType> { AssetType.DC_CYCLOM_6 } }
        };
        private readonly IMapperResolver mapper;

        private readonly IMessageBroker messageBroker;
        private readonly IAssetInventoryConfig config;
        private readonly IJsonSerializer serializer;

        private readonly IOmniaServerRestClient omniaServerClient;
        private readonly IAssetSender assetSender;

        private readonly ConcurrentDictionary<string, WellKnownDetectionUnitStatusType> detectionUnitDiagnosticCache;

        /// <summary>
        /// Holds the list returned by the most recent GetAssets call; it is replaced as a whole,
        /// never edited in place.
        /// </summary>
        protected List<Asset> detectionUnitsCache = new List<Asset>();
        protected Dictionary<string, List<Asset>> detectorsCache = new Dictionary<string, List<Asset>>();
        private readonly IStatusMap statusMap;

        /// <summary>
        /// Every dependency is required; a null argument throws ArgumentNullException, so a
        /// misconfigured service fails at construction rather than at its first message or tick.
        /// </summary>
        public AssetInventory(

            IMessageBroker messageBroker,
            IAssetInventoryConfig config,
            IOmniaServerRestClient omniaServerClient,
            IAssetSender assetSender,
            IMapperResolver mapper,
            IJsonSerializer serializer,
            ConcurrentDictionary<string, WellKnownDetectionUnitStatusType> detectionUnitDiagnosticCache,
            IStatusMap statusMap)
        {
            this.messageBroker = messageBroker ?? throw new ArgumentNullException(nameof(messageBroker));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.omniaServerClient = omniaServerClient ?? throw new ArgumentNullException(nameof(omniaServerClient));
            this.detectionUnitDiagnosticCache = detectionUnitDiagnosticCache ?? throw new ArgumentNullException(nameof(detectionUnitDiagnosticCache));
            this.assetSender = assetSender ?? throw new ArgumentNullException(nameof(assetSender));
            this.statusMap = statusMap ?? throw new ArgumentNullException(nameof(statusMap));
            this.mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        }

        protected override Task ExecuteAsync(CancellationToken cancellationToken)
        {
            // When disabled, nothing is subscribed and no timer starts, so neither the message
            // handler nor OnTimerElapsed ever runs.
            if (!config.Enabled)
            {
                return Task.CompletedTask;
            }

            messageBroker.Name = GetType().Name;
            // The handler is attached before subscribing, so it is already in place when the first
            // message on the topic is delivered.
            messageBroker.MessageReceived += MessageBrokerMessageReceived;
            messageBroker.Subscribe(config.RequestAssetTopic);
            StartTimer(config.Timer);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Validates a Request is valid
        /// </summary>
        private bool ValidateRequest(RequestType type, Asset requestAsset, out Exception ex)
        {
            // The out parameter must be assigned on every path; starting at null means a request
            // that passes every check returns true.
            ex = null;

            // Structural checks come first, so the status map is only queried for assets that are
            // well formed.
            if (!requestAsset.IsValid(type, out string invalidPropertyMsg))
            {
                ex = new ValidationException($"Invalid Asset: {invalidPropertyMsg}.");
                return false;
            }

            // Existence is decided solely by the asset's ExternalKey in the status map.
            var assetExist = statusMap.Asset.Get(requestAsset.ExternalKey) != null;
            switch (type)
            {
                case RequestType.InsertOrAppend:
                    if (assetExist)
                    {
                        ex = new ValidationException($"Tries to insert value already exist: {requestAsset.ExternalKey}");
                    }
                    break;
                case RequestType.Replace:
                    if (!assetExist)
                    {
                        ex = new ValidationException($"Tries to update value that don't exist: {requestAsset.ExternalKey}");
                    }
                    break;
                // Any request type other than InsertOrAppend or Replace fails with
                // NotImplementedException instead of ValidationException.
                default:
                    ex = new NotImplementedException($"Invalid request {type}");
                    break;
            }

            // Example: an InsertOrAppend for a valid asset whose ExternalKey is not in the map
            // leaves ex null and returns true.
            return ex == null;

        }

        private void MessageBrokerMessageReceived(object sender, MessageEventArgs e)
        {
            // Only InsertOrAppend requests with an AssetCollection payload are handled; Replace
            // and all other messages are dropped here without logging.
            if (!(e.Message is Request request && request.Content is AssetCollection requestAssets
                && request.Type == RequestType.InsertOrAppend))
            {
                return;
            }

            Logger.Info($"Processing {request}");

            foreach (var requestAsset in requestAssets)
            {
                // Assets with any other device key are skipped silently.
                if (requestAsset.DeviceKey == new DeviceKey(AssetType.AR442, "ARH"))
                {
                    if (ValidateRequest(RequestType.InsertOrAppend, requestAsset, out Exception ex))
                    {
                        // Validation showed the asset is absent from the map, so appending it to
                        // the reloaded list does not duplicate it. Example: the map holds 3 units,
                        // and 4 LprAssets are sent.
                        var detectionUnitsList = GetAssets();
                        detectionUnitsList.Add(requestAsset);
                        // The loop below indexes assets and detectionUnitsList with the same i, so
                        // the mapping must keep order and count.
                        var assets = mapper.Map<List<LprAsset>>(detectionUnitsList);

                        for (int i = 0; i < detectionUnitsList.Count; i++)
                        {
                            var parameter = new SimpleParameter();
                            parameter.Key = "Detection unit type";
                            parameter.Value = "ARH";
                            assets[i].Parameters.Add(parameter);
                            Logger.Debug($"[{i + 1}/{detectionUnitsList.Count}] Getting asset info of asset {detectionUnitsList[i].Uid}");
                        }

                        // The full unit list is sent, not just the new asset.
                        assetSender.SendLprAsset(assets);
                    }
                    else
                    {
                        // A failed asset is only logged; the remaining assets in the same request
                        // are still processed.
                        Logger.Warn($"Error procesing request {request.Type}. {ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Each tick sends a complete snapshot of the current units, independent of any requests
        /// handled earlier.
        /// </summary>
        protected override void OnTimerElapsed(object state)
        {
            var detectionUnitsList = GetAssets();
            // With no units in the map, nothing is mapped or sent on this tick.
            if (!detectionUnitsList.Any())
            {
                Logger.Info($"No detector units found");
                return;
            }

            Logger.Info($"Work has been started...");

            var assets = mapper.Map<List<LprAsset>>(detectionUnitsList);

            for (int i = 0; i < detectionUnitsList.Count; i++)
            {
                var parameter = new SimpleParameter();
                parameter.Key = "Detection unit type";
                parameter.Value = "ARH";
                assets[i].Parameters.Add(parameter);
                Logger.Debug($"[{i + 1}/{detectionUnitsList.Count}] Getting asset info of asset {detectionUnitsList[i].Uid}");
            }

            assetSender.SendLprAsset(assets);

            Logger.Info($"Work done.");
        }

        private List<Asset> LoadDetectionUnits() => statusMap.Asset.GetAll(new DeviceKey(AssetType.AR442, "ARH")).ToList();

        /// <summary>
        /// The cache reference is replaced, not refilled; callers use the list returned, as another
        /// thread may replace detectionUnitsCache before they read it.
        /// </summary>
        private List<Asset> GetAssets()
        {
            // The assignment expression both replaces the cache and returns the new list, so
            // callers work on their own snapshot.
            return detectionUnitsCache = LoadDetectionUnits();
        }

        protected override void Dispose(bool disposing)
        {
            // The broker is disposed only on an explicit dispose; the null-conditional call
            // tolerates a broker that was never set.
            base.Dispose(disposing);
            if (disposing)
            {
                messageBroker?.Dispose();
            }
        }

    }
}
