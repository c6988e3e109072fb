/*
 * Contract for buffering alarms and sending them on in batches when Flush is called.
 */
using Braroro.Elvovia.TC.Libs.DataModels;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.WorkerCache
{
    public interface IAlarmCache
    {
        void SetAlarm(Alarm alarm);

        void SetAlarms(IEnumerable<Alarm> alarms);

        void Flush();
    }
}
