using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Libs.StatusMap;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.WorkerCache
{
    /// <summary>
    /// The ARH detection units and detectors of the status map, as last loaded; a load replaces
    /// what the cache held.
    /// </summary>
    public class DetectorsCache : IDetectorsCache
    {
        private readonly IStatusMap statusMap;
        private List<Asset> detectionUnits = new List<Asset>();
        private List<Asset> trafficDetectors = new List<Asset>();

        public DetectorsCache(IStatusMap statusMap)
        {
            this.statusMap = statusMap ?? throw new ArgumentNullException(nameof(statusMap));
        }

        public void LoadDetectionUnits()
        {
            this.detectionUnits = this.statusMap.Asset.GetAll(new DeviceKey(AssetType.AR442, "ARH")).ToList();
        }

        public void LoadTrafficDetectors()
        {
            this.trafficDetectors = this.statusMap.Asset.GetAll(new DeviceKey(AssetType.Detector, "ARH")).ToList();
        }

        public Tuple<string, Asset>[] GetDetectorUnits() => this.detectionUnits.Select(unit => Tuple.Create(unit.IpAddress, unit)).ToArray();

        public List<Asset> GetAssociatedDetectors(int detectionUnitId) => this.trafficDetectors.Where(detector => detector.ParentId == detectionUnitId).ToList();

        /// <summary>
        /// One measurement for each detector of the unit, its volume the number of the transits
        /// that detector saw.
        /// </summary>
        public List<Measurement> GetNotAggregatedMeasurements(List<Transit> transits, DateTime endPeriod, int detectionUnitId)
        {
            return GetAssociatedDetectors(detectionUnitId).Select(detector => new Measurement
            {
                AssociatedAsset = detector.Uid,
                MeasurementTime = endPeriod,
                Volume = transits.Count(transit => transit.DetectorId == detector.Id)
            }).ToList();
        }
    }
}
