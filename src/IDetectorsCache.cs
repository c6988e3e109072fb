/*
 * Contract for detection units and detectors held in memory: the Load methods fill it, and the Get
 * methods query it, counting transits per detector to build measurements.
 */
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.ArhAdapter.DataModel;
using System;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter
{
    public interface IDetectorsCache
    {
        void LoadDetectionUnits();

        void LoadTrafficDetectors();

        Tuple<string, Asset>[] GetDetectorUnits();

        List<Asset> GetAssociatedDetectors(int detectionUnitId);

        List<Measurement> GetNotAggregatedMeasurements(List<Transit> transits, DateTime endPeriod, int detectionUnitId);
    }
}
