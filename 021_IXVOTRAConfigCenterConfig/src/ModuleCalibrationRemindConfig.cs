using IXVOTRA.Common.Enum;
using Newtonsoft.Json;
using System;
using Obdalio.Core;

namespace IXVOTRA.ConfigCenter.Config
{
    public class RemindTime
    {
        /// <summary>
        /// Set to the time of construction unless it is overwritten later.
        /// </summary>
        private DateTime remindDate = DateTime.Now;
        public DateTime RemindDate 
        {
            get 
            {
                // When Type is Days, this returns the current time on every read and ignores the
                // stored date.
                return (Type == RemindType.Date) ?
                    remindDate : DateTime.Now; 
            }
            set => remindDate = value;
        }
        private ushort remindDays = 180;
        public ushort RemindDays
        {
            // When Type is Date, this always reports 180; for example, after new
            // RemindTime((ushort)30), the value read is 30 only because Type is Days.
            get => (Type == RemindType.Date) ?
                (ushort)180 : remindDays;
            set => remindDays = value;
        }
        public bool Enable { get; set; } = false;
        public RemindType Type { get; set; } = RemindType.Date;
        public RemindTime() { }
        /// <summary>
        /// Sets Type before the value; the setters store the value whatever the order, and only the
        /// getters look at Type.
        /// </summary>
        public RemindTime(DateTime remindDate)
        {
            Type = RemindType.Date;
            RemindDate = remindDate;
        }
        public RemindTime(ushort remindDays)
        {
            Type = RemindType.Days;
            RemindDays = remindDays;
        }
    }
    public class ModuleCalibrationRemindConfig
    {
        /// <summary>
        /// The setters are private, so these references can only be replaced through a constructor,
        /// though their contents stay mutable.
        /// </summary>
        public RemindTime InnerModuleRemindTime { get; private set; } = new RemindTime();
        public RemindTime ExterModuleRemindTime { get; private set; } = new RemindTime();
        public RemindTime ATMModuleRemindTime { get; private set; } = new RemindTime();

        public ModuleCalibrationRemindConfig() { }
        /// <summary>
        /// Stores the given references as they are, so null arguments are kept and shared objects
        /// are not copied.
        /// </summary>
        public ModuleCalibrationRemindConfig(RemindTime inner,
            RemindTime exter,RemindTime atm)
        {
            InnerModuleRemindTime = inner;
            ExterModuleRemindTime = exter;
            ATMModuleRemindTime = atm;
        }
    }
}
