/*
 * Buffers alarms from any thread in one list under a lock and sends the whole batch to the alarm
 * manager client when Flush is called. Flush takes the batch under the lock but calls the client
 * outside it. Adding alarms therefore never waits on the client, and alarms added during a send go
 * into the next batch.
 */
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.AlarmManagerClient;
using System;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.ArhAdapter.WorkerCache
{
    /// <summary>
    /// Collects alarms from any thread and hands them to the alarm manager at each Flush.
    /// </summary>
    public class AlarmCache : IAlarmCache
    {
        private readonly IAlarmManagerClient alarmManagerClient;
        private readonly List<Alarm> alarms = new List<Alarm>();
        private readonly object locker = new object();

        public AlarmCache(IAlarmManagerClient alarmManagerClient)
        {
            this.alarmManagerClient = alarmManagerClient ?? throw new ArgumentNullException(nameof(alarmManagerClient));
        }

        public void SetAlarm(Alarm alarm)
        {
            lock (this.locker)
            {
                this.alarms.Add(alarm);
            }
        }

        public void SetAlarms(IEnumerable<Alarm> alarms)
        {
            lock (this.locker)
            {
                this.alarms.AddRange(alarms);
            }
        }

        public void Flush()
        {
            List<Alarm> collected;
            lock (this.locker)
            {
                collected = new List<Alarm>(this.alarms);
                this.alarms.Clear();
            }

            if (collected.Count > 0)
            {
                // If this call throws, the batch is lost, because the buffer was already cleared.
                this.alarmManagerClient.SetAlarms(collected);
            }
        }
    }
}
