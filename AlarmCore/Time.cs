/*
 * Holds an hour and minute on a twelve-hour dial. Values are compared field by field and printed
 * as hour:minute with a zero-padded minute.
 */
using System;

namespace Alarm.Core
{
    public struct Time
    {
        public ushort Hour;
        public ushort Minute;

        /// <summary>
        /// Accepts only hours 0 to 11 and minutes 0 to 59; larger values throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Time(ushort hour, ushort minute)
        {
            if (hour < 0 || hour > 11)
                throw new ArgumentOutOfRangeException("Часы должны находится в диапазоне от 0 до 11 включительно");

            if (minute < 0 || minute > 59)
                throw new ArgumentOutOfRangeException("Минуты должны находится в диапазоне от 0 до 59 включительно");

            this.Hour = hour;
            this.Minute = minute;
        }

        public Time(DateTime current)
        {
            // Folds the 24-hour clock into 0 to 11, so 12:30 becomes 0:30 and 19:05 becomes 7:05.
            Hour = (ushort)(current.Hour < 12 ? current.Hour : current.Hour - 12);
            Minute = (ushort)current.Minute;
        }

        public override bool Equals(object obj)
        {
            Time t = (Time)obj;

            return this.Hour == t.Hour && this.Minute == t.Minute;
        }

        public static bool operator ==(Time first, Time second)
        {
            return first.Equals(second);
        }

        public static bool operator !=(Time first, Time second)
        {
            return !(first == second);
        }

        public override string ToString()
        {
            // Only the minute is padded, so 7 hours 5 minutes prints as 7:05, and noon prints as
            // 0:00.
            return string.Format("{0}:{1}", Hour, Minute < 10 ? "0" + Minute.ToString() : Minute.ToString());
        }
    }

    /// <summary>
    /// AlarmWorker uses OnlyClock when the alarm is off, Waiting when it is armed and Alarming
    /// while it rings.
    /// </summary>
    public enum AlarmState
    {
        OnlyClock,
        Waiting,
        Alarming
    }
}
