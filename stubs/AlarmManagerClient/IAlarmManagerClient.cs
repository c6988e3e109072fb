// Stand-in for the platform's alarm manager client: the client contract.
using Braroro.Elvovia.TC.Libs.DataModels;
using System;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.AlarmManagerClient
{
    public interface IAlarmManagerClient
    {
        IEnumerable<Alarm> GetAlarmsToCloseCurrentOpenedAlarms(string assetUid, DateTime closeTime);

        void SetAlarms(IEnumerable<Alarm> alarms);
    }
}
