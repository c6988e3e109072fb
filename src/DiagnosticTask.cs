/*
 * Periodically checks whether each known detection unit answers a ping, publishes a diagnostic
 * status for the unit and for each of its detectors, and opens or closes diagnostic alarms to
 * match. When enabled, ExecuteAsync starts a timer. Each tick can reload the detectors cache, then
 * starts one background ping per unit and returns without waiting. Each ping result arrives in
 * DetectionUnitStatusRetrieved. It sends the unit status and records that status for each detector
 * in the shared dictionary. For each detector it then sends a mapped status and updates its alarms
 * under a lock, and finally flushes the alarm cache.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Clock;
using Braroro.Elvovia.TC.Libs.Abstractions.Extensions;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Messaging;
using Braroro.Elvovia.TC.Omnia.AlarmManagerClient;
using Braroro.Elvovia.TC.Omnia.Adapters.Utils;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.Config;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.Rest;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.WorkerCache;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Tasks
{
    internal class DiagnosticTask : HostedServiceBase
    {
        /// <summary>
        /// Alarms raised by this task are identified by this code, and their Details parameter
        /// holds the status name they were opened for; CloseAllDiagnosticAlarmsDifferentThanCurrent
        /// filters on both.
        /// </summary>
        private const string DIAGNOSTIC_ALARM_CODE = "DIAGNOSTIC";
        private const string DIAGNOSTIC_ALARM_DESCRIPTION = "Generic DIAGNOSTIC Alarm";
        private const string DIAGNOSTIC_ALARM_DETAILS = "Details";

        private readonly IMessageBroker messageBroker;
        private readonly IAlarmCache alarmCache;
        private readonly IDiagnostictTaskConfig config;
        private readonly IAlarmManagerClient alarmManagerClient;
        private readonly IOmniaServerRestClient omniaServerClient;
        private readonly IDetectorsCache detectorsCache;
        /// <summary>
        /// Injected rather than created here, so any other holder of the same instance sees the
        /// latest status of a detection unit, stored under the Uid of each detector that belongs to
        /// it.
        /// </summary>
        private readonly ConcurrentDictionary<string, WellKnownDetectionUnitStatusType> detectionUnitDiagnosticCache;
        /// <summary>
        /// Makes the close-then-open alarm step in SendDetectorDiagnosticStatus a single step for
        /// concurrent callers.
        /// </summary>
        private readonly object locker = new object();

        public DiagnosticTask(
            IMessageBroker messageBroker,
            IDiagnostictTaskConfig config,
            IOmniaServerRestClient omniaServerClient,
            IDetectorsCache detectorsCache,
            IAlarmManagerClient alarmManagerClient,
            IAlarmCache alarmCache,
            ConcurrentDictionary<string, WellKnownDetectionUnitStatusType> detectionUnitDiagnosticCache)
        {
            this.messageBroker = messageBroker ?? throw new ArgumentNullException(nameof(messageBroker));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.omniaServerClient = omniaServerClient ?? throw new ArgumentNullException(nameof(omniaServerClient));
            this.detectorsCache = detectorsCache ?? throw new ArgumentNullException(nameof(detectorsCache));
            this.detectionUnitDiagnosticCache = detectionUnitDiagnosticCache ?? throw new ArgumentNullException(nameof(detectionUnitDiagnosticCache));
            this.alarmManagerClient = alarmManagerClient ?? throw new ArgumentNullException(nameof(alarmManagerClient));
            this.alarmCache = alarmCache ?? throw new ArgumentNullException(nameof(alarmCache));
        }

        /// <summary>
        /// Returns at once in both cases; all further work happens in OnTimerElapsed, driven by the
        /// configured timer.
        /// </summary>
        protected override Task ExecuteAsync(CancellationToken cancellationToken)
        {
            // if the task has been disabled, then exit here
            if (!this.config.Enabled)
            {
                return Task.CompletedTask;
            }

            this.messageBroker.Name = this.GetType().Name;
            StartTimer(this.config.Timer);

            return Task.CompletedTask;
        }

        protected override void OnTimerElapsed(object state)
        {
            // With the adapter cache disabled, units and detectors are reloaded on every tick;
            // otherwise the tick reads whatever the cache already holds.
            if (!this.config.EnableAdapterCache)
            {
                this.detectorsCache.LoadDetectionUnits();
                this.detectorsCache.LoadTrafficDetectors();
            }

            var detectorUnits = this.detectorsCache.GetDetectorUnits();
            if (!detectorUnits.Any())
            {
                // no detector units have been found
                Logger.Info("No detector units found");

                return;
            }

            Logger.Info("Work has been started...");

            // Each tuple pairs the unit's address text in Item1, which must parse as an IP address
            // literal, with the unit's asset in Item2.
            for (int i = 0; i < detectorUnits.Length; i++)
            {
                Logger.Debug($"[{i + 1}/{detectorUnits.Length}] Getting diagnostic info of detection unit {detectorUnits[i].Item2.Uid}");

                var pinger = new Pinger(IPAddress.Parse(detectorUnits[i].Item1), detectorUnits[i].Item2, 4000);
                // The handler is attached before SendAsync so that the result of this pinger is
                // not missed.
                pinger.StatusRetrieved += this.DetectionUnitStatusRetrieved;
                // Not awaited, so the log line below only means that every ping has been started;
                // results are handled in DetectionUnitStatusRetrieved.
                pinger.SendAsync();
            }

            Logger.Info("Work done.");
        }

        /// <summary>
        /// Handles one unit's ping result. Any exception is logged here. One example is a
        /// diagnostic alarm without a Details parameter. The exception stops work on this unit's
        /// remaining detectors and skips the flush for this callback.
        /// </summary>
        private void DetectionUnitStatusRetrieved(PingerStatus pingStatus, Asset detectionUnit)
        {
            try
            {
                // Only Online maps to Online; every other ping status is reported as offline.
                var status = pingStatus == PingerStatus.Online ? WellKnownDetectionUnitStatusType.Online : WellKnownDetectionUnitStatusType.Ofline;

                // Send message to detection unit
                SendDiagnosticStatus(status, detectionUnit, AssetType.DetectionUnit);

                // Send message to Detector: devices associated to that DU
                var associatedDetectors = this.detectorsCache.GetAssociatedDetectors(detectionUnit.Id);

                if (associatedDetectors.Any())
                {
                    foreach (var detector in associatedDetectors)
                    {
                        // The dictionary stores the unit's status, not the mapped detector status,
                        // under each detector's Uid.
                        detectionUnitDiagnosticCache.AddOrUpdate(detector.Uid, status);
                        WellKnownTrafficDetectorStatusType detectorStatus = WellKnownTrafficDetectorStatusType.Unknown;
                        // Example: a unit that answered yields Online and so OK for each of its
                        // detectors; a unit that did not answer yields Ofline and so KO.
                        switch (status)
                        {
                            case WellKnownDetectionUnitStatusType.Online:
                                detectorStatus = WellKnownTrafficDetectorStatusType.OK; break;
                            case WellKnownDetectionUnitStatusType.Ofline:
                                detectorStatus = WellKnownTrafficDetectorStatusType.KO; break;
                            case WellKnownDetectionUnitStatusType.Unknown:
                                detectorStatus = WellKnownTrafficDetectorStatusType.Unknown; break;
                        }
                        SendDetectorDiagnosticStatus(detectorStatus, detector, AssetType.Detector);
                    }
                }
                else
                {
                    Logger.Warn("Detectors not found for detection unit " + detectionUnit.Uid);
                }

                // Flushed here, once this unit's alarms are set, as the tick returns before the pings end.
                this.alarmCache.Flush();
            }
            catch (Exception ex)
            {
                Logger.Warn($"Unable to send diagnostic (and/or alarms): {ex}");
            }
        }

        /// <summary>
        /// Publishes a one-item status collection for the detection unit. A failed send is only
        /// logged and not retried, so the unit is next reported when the following tick pings it
        /// again.
        /// </summary>
        private void SendDiagnosticStatus(WellKnownDetectionUnitStatusType status, Asset asset, AssetType assetType)
        {
            Logger.Debug($"Sending diagnostic status {status} to {assetType} with UID {asset.Uid}");

            DiagnosticStatusCollection diagnosticStatusCollection = new DiagnosticStatusCollection
            {
                Items = new List<DiagnosticStatus>()
                    {
                        new DiagnosticStatus
                        {
                            AssociatedAsset = asset.Uid,
                            StatusTime = Now.ToUniversalTime(),
                            LastUpdateTime = Now.ToUniversalTime(),
                            Status = (int)status
                        }
                    }
            };
            Logger.Debug($"Sending diagnostic status: {status}");

            if (!this.messageBroker.Send(config.DiagnosticStatusQueue, diagnosticStatusCollection))
            {
                Logger.Warn("Current diagnostic status has not been sent");
            }
        }

        /// <summary>
        /// Sends the same kind of message as SendDiagnosticStatus, but with the detector status
        /// enum. The alarm step that follows runs even when the send fails.
        /// </summary>
        private void SendDetectorDiagnosticStatus(WellKnownTrafficDetectorStatusType status, Asset asset, AssetType assetType)
        {
            Logger.Debug($"Sending diagnostic status {status} to {assetType} with UID {asset.Uid}");

            DiagnosticStatusCollection diagnosticStatusCollection = new DiagnosticStatusCollection
            {
                Items = new List<DiagnosticStatus>()
                    {
                        new DiagnosticStatus
                        {
                            AssociatedAsset = asset.Uid,
                            StatusTime = Now.ToUniversalTime(),
                            LastUpdateTime = Now.ToUniversalTime(),
                            Status = (int)status
                        }
                    }
            };
            Logger.Debug($"Sending diagnostic status: {status}");

            if (!this.messageBroker.Send(config.DiagnosticStatusQueue, diagnosticStatusCollection))
            {
                Logger.Warn("Current diagnostic status has not been sent");
            }

            // Reading the alarms to close and setting the new one happen under one lock, so two
            // callers cannot interleave between those steps.
            lock (locker)
            {
                CloseAllDiagnosticAlarmsDifferentThanCurrent(asset, status);
                // Any status other than OK, Unknown included, opens an alarm with KO details.
                // Example: a detector going from KO to OK has its KO alarm closed by the call
                // above and gets no new alarm.
                if (status != WellKnownTrafficDetectorStatusType.OK)
                {
                    OpenAlarm(asset, WellKnownTrafficDetectorStatusType.KO.ToString());
                }
            }
        }

        /// <summary>
        /// Only stores the alarm in the alarm cache, with a fresh Uid and no end time;
        /// DetectionUnitStatusRetrieved flushes the cache after all detectors of the unit are
        /// handled.
        /// </summary>
        internal void OpenAlarm(Asset device, string alarmDetails)
        {
            alarmCache.SetAlarm(new Alarm
            {
                Uid = Guid.NewGuid().ToString(),
                AssociatedAsset = device.Uid,
                Code = DIAGNOSTIC_ALARM_CODE,
                Description = DIAGNOSTIC_ALARM_DESCRIPTION,
                StartTime = Now.ToUniversalTime(),
                EndTime = null,
                ExternalId = device.ExternalId,
                Parameters = new List<Parameter>
                    {
                        new Parameter
                        {
                            Key = DIAGNOSTIC_ALARM_DETAILS,
                            Value = alarmDetails
                        }
                    }
            });

            Logger.Info($"Alarm detector diagnostic added to {device.Type} Id={device.Id} Uid={device.Uid}");
        }

        /// <summary>
        /// Takes the alarms the alarm manager returns for this device at the current time. It keeps
        /// those with the diagnostic code whose Details value differs from the current status name.
        /// </summary>
        private void CloseAllDiagnosticAlarmsDifferentThanCurrent(Asset device, WellKnownTrafficDetectorStatusType deviceStatus)
        {
            IEnumerable<Alarm> alarmsToClose = alarmManagerClient.GetAlarmsToCloseCurrentOpenedAlarms(device.Uid, Now);

            // First throws if a diagnostic alarm has no Details parameter; the exception reaches
            // the catch in DetectionUnitStatusRetrieved.
            alarmsToClose = alarmsToClose.Where(x => x.Code == DIAGNOSTIC_ALARM_CODE && !x.Parameters.First(p => p.Key.Equals(DIAGNOSTIC_ALARM_DETAILS)).Value.Equals(deviceStatus.ToString()));
            if (alarmsToClose.Any())
            {
                // Where is deferred, so Any, SetAlarms and Count each run the filter again over
                // the source sequence.
                alarmCache.SetAlarms(alarmsToClose);

                Logger.Debug($"{alarmsToClose.Count()} Diagnostic Alarms closed to device Id=" + device.Id);
            }
        }

        /// <summary>
        /// Only the message broker is disposed here; the other injected dependencies are not
        /// disposed by this class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                this.messageBroker?.Dispose();
            }
        }
    }
}
