// Stand-in for the platform's alarm manager server: the alarms are kept in <data folder>/alarms.json.
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions.DataPersistence;
using Braroro.Elvovia.TC.Libs.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braroro.Elvovia.TC.Omnia.AlarmManagerClient
{
    public class FileAlarmManagerClient : IAlarmManagerClient
    {
        private readonly JsonFileRepository<Alarm> alarms;
        private readonly object locker = new object();

        public FileAlarmManagerClient(string dataFolder, IJsonSerializer serializer)
        {
            this.alarms = new JsonFileRepository<Alarm>(dataFolder, serializer);
        }

        /// <summary>
        /// The asset's open alarms, each closed at closeTime; the store keeps them open until they
        /// come back through SetAlarms.
        /// </summary>
        public IEnumerable<Alarm> GetAlarmsToCloseCurrentOpenedAlarms(string assetUid, DateTime closeTime)
        {
            lock (this.locker)
            {
                var opened = this.alarms.GetAll().Where(alarm => alarm.AssociatedAsset == assetUid && alarm.EndTime == null).ToList();
                opened.ForEach(alarm => alarm.EndTime = closeTime);
                return opened;
            }
        }

        /// <summary>
        /// Stores each alarm over the one with its Uid; an open alarm is not stored again for an
        /// asset and code that have one open already.
        /// </summary>
        public void SetAlarms(IEnumerable<Alarm> alarms)
        {
            lock (this.locker)
            {
                var stored = this.alarms.GetAll();
                foreach (var alarm in alarms)
                {
                    var index = stored.FindIndex(storedAlarm => storedAlarm.Uid == alarm.Uid);
                    if (index >= 0)
                    {
                        stored[index] = alarm;
                    }
                    else if (alarm.EndTime != null || !stored.Any(storedAlarm => storedAlarm.AssociatedAsset == alarm.AssociatedAsset && storedAlarm.Code == alarm.Code && storedAlarm.EndTime == null))
                    {
                        stored.Add(alarm);
                    }
                }

                this.alarms.Save(stored);
            }
        }
    }
}
