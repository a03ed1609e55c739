/*
 * Shared holder for the alarm list read from JSON, reached through a lazily created Instance that
 * the Instance setter or ImportData can replace. Alarms are split by Id: an Id that contains
 * "E_Robot" (checked through the ContainsForAll extension, ignoring case) marks a robot alarm, and
 * every other alarm is a machine alarm. Each getter builds a new list on every call, so changing a
 * result leaves Alarms untouched.
 */
using DortaTec.Extensions;
using EvdaVex.GlobalValues.JSONModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdaVex.GlobalValues.DataModel
{
    public class AlarmsRoot : RootStatusBase<AlarmsRoot>
    {
        private IList<Alarm> alarms = new List<Alarm>();

        private AlarmsRoot() { }

        public static AlarmsRoot Instance
        {
            get
            {
                if (instance == null)
                    instance = new AlarmsRoot();
                return instance;
            }
            set { instance = value; }
        }

        [JsonProperty("alarms")]
        public IList<Alarm> Alarms
        {
            get { return alarms; }
            set { alarms = value; }
        }

        public List<Alarm> GetRobotAlarms()
        {
            var robotAlarms = new List<Alarm>();
            foreach (var alarm in Alarms.Where(x => x.Id.ContainsForAll("E_Robot", StringComparison.OrdinalIgnoreCase)))
            {
                robotAlarms.Add(alarm);
            }
            return robotAlarms;
        }

        public List<Alarm> GetMachineAlarms()
        {
            var machineAlarms = new List<Alarm>();
            // This is the exact negation of the robot filter, so the two results never overlap and
            // together hold every alarm, in the order Alarms has.
            foreach (var alarm in Alarms.Where(x => !x.Id.ContainsForAll("E_Robot", StringComparison.OrdinalIgnoreCase)))
            {
                machineAlarms.Add(alarm);
            }
            return machineAlarms;
        }
    }
}
