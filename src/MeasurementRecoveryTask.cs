/*
 * Periodically sends the not-yet-aggregated measurements for stored transits and removes those
 * transits once their measurements are published. Each timer tick loads every transit and groups
 * them by measurement time, then by detection unit. For each group it asks the detectors cache for
 * the measurements and sends them as one collection. A group's transits are deleted only after a
 * successful send. Groups that yield no measurements or whose send fails stay in the repository
 * for the next tick.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.DataPersistence;
using Braroro.Elvovia.TC.Libs.Abstractions.ServiceHosting;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.Messaging;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.Config;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.Tasks
{
    internal class MeasurementRecoveryTask : HostedServiceBase
    {
        private readonly IMessageBroker messageBroker;
        private readonly IDetectorsCache detectorsCache;
        private readonly IRepository<Transit> transitsRepository;
        private readonly IMeasurementRecoveryTaskConfig config;

        protected Dictionary<int, List<Transit>> transitsCache = new Dictionary<int, List<Transit>>();

        public MeasurementRecoveryTask(
            IMessageBroker messageBroker,
            IDetectorsCache detectorsCache,
            IRepository<Transit> transitsRepository,
            IMeasurementRecoveryTaskConfig config)
        {
            this.messageBroker = messageBroker ?? throw new ArgumentNullException(nameof(messageBroker));
            this.detectorsCache = detectorsCache ?? throw new ArgumentNullException(nameof(detectorsCache));
            this.transitsRepository = transitsRepository ?? throw new ArgumentNullException(nameof(transitsRepository));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        /// <summary>
        /// Starts the timer only when enabled; the task does no work outside OnTimerElapsed.
        /// </summary>
        protected override Task ExecuteAsync(CancellationToken cancellationToken)
        {
            // if the task has been disabled, then exit here
            if (!this.config.Enabled)
            {
                return Task.CompletedTask;
            }

            StartTimer(this.config.Timer);

            return Task.CompletedTask;
        }

        protected override void OnTimerElapsed(object state)
        {
            var transits = transitsRepository.GetAll();

            if (!transits.Any())
            {
                return;
            }

            // Example: transits (T1, unit 1), (T1, unit 1), (T1, unit 2) and (T2, unit 1) form
            // three batches: two measures for unit 1 at T1, one for unit 2 at T1 and one for unit
            // 1 at T2.
            foreach (var endPeriod in transits.Select(m => m.MeasurementTime).Distinct())
            {
                var transitsForEndPeriod = transits.Where(m => m.MeasurementTime == endPeriod).ToList();

                foreach (var detectionUnitId in transitsForEndPeriod.Select(m => m.DetectionUnitId).Distinct())
                {
                    var transitsUidForEndPeriod = transitsForEndPeriod.Where(m => m.DetectionUnitId == detectionUnitId).ToList();

                    Logger.Info($"Recovering DetectionUnitId {detectionUnitId}, MeasurementTime {endPeriod}: {transitsUidForEndPeriod.Count} measures");

                    var measurements = detectorsCache.GetNotAggregatedMeasurements(transitsUidForEndPeriod, endPeriod, detectionUnitId);

                    if (measurements.Any())
                    {
                        Logger.Info("Sending measures to topic " + this.config.OutcomingQueue);

                        if (this.messageBroker.Send(this.config.OutcomingQueue, new MeasurementCollection(measurements)))
                        {
                            // Transits are deleted one at a time; if a delete throws, the rest of
                            // this group and all later groups are not processed in this tick.
                            transitsUidForEndPeriod.ForEach(m => transitsRepository.Delete(m));
                        }
                    }
                }
            }
        }
    }
}
