/*
 * Tests AlarmWorker through its public members and events against the real clock: turning on and
 * off, setting the alarm, ringing at the alarm time, the five-minute snooze and Dispose stopping
 * the ticks. The tests sleep on the test thread while the worker raises events on its own, so
 * counters bumped from handlers go through Interlocked.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Alarm.Core;
using Xunit;

namespace Alarm.Core.Tests
{
    public class AlarmWorkerTests
    {
        /// <summary>
        /// Sets the alarm to the current minute and waits for it to ring, away from a minute's edge.
        /// </summary>
        static int Ring(AlarmWorker alarm, int waitMilliseconds)
        {
            // Waiting until before second 50 leaves at least ten seconds in the minute, more than
            // the 3.5 s longest wait, so setting the alarm and ringing fall in one minute.
            while (DateTime.Now.Second >= 50)
                Thread.Sleep(500);
            int started = 0;
            // The handler is added before the alarm is armed, so a ring that comes at once is
            // still counted.
            alarm.AlarmStarted += delegate { Interlocked.Increment(ref started); };
            alarm.TuneOn();
            // Matching CurrentTime makes the alarm due at once; callers assert exactly one
            // AlarmStarted within the wait.
            alarm.AlarmTime = alarm.CurrentTime;
            Thread.Sleep(waitMilliseconds);
            return started;
        }

        /// <summary>
        /// Collects the names of changed properties other than the ticking CurrentTime.
        /// </summary>
        static List<string> Changes(AlarmWorker alarm)
        {
            List<string> changed = new List<string>();
            // CurrentTime changes on every tick, so without this filter the asserted lists would
            // depend on timing.
            alarm.PropertyChanged += (sender, args) => { if (args.PropertyName != "CurrentTime") changed.Add(args.PropertyName); };
            return changed;
        }

        [Fact]
        public void TurnsOnAndOff()
        {
            using (AlarmWorker alarm = new AlarmWorker())
            {
                List<string> changed = Changes(alarm);
                int stopped = 0;
                alarm.AlarmStopped += delegate { stopped++; };

                alarm.TuneOn();
                Assert.True(alarm.IsOn);
                Assert.Equal(AlarmState.Waiting, alarm.State);
                // TuneOn must raise IsOn before State, and nothing else.
                Assert.Equal(new[] { "IsOn", "State" }, changed);

                changed.Clear();
                alarm.SetAlarm(7, 30);
                Assert.True(alarm.AlarmTime == new Time(7, 30));
                Assert.Equal(new[] { "AlarmTime" }, changed);

                alarm.TuneOff();
                Assert.False(alarm.IsOn);
                Assert.Equal(AlarmState.OnlyClock, alarm.State);
                // Only the last change is checked, since TuneOff may raise others before State.
                Assert.Equal("State", changed[changed.Count - 1]);
                Assert.Equal(1, stopped);
            }
        }

        [Fact]
        public void RingsOnceAtAlarmTime()
        {
            using (AlarmWorker alarm = new AlarmWorker())
            {
                Assert.Equal(1, Ring(alarm, 3500));
                Assert.Equal(AlarmState.Alarming, alarm.State);
            }
        }

        [Fact]
        public void SnoozesFiveMinutesFromNow()
        {
            using (AlarmWorker alarm = new AlarmWorker())
            {
                Assert.Equal(1, Ring(alarm, 2500));
                int stopped = 0;
                alarm.AlarmStopped += delegate { stopped++; };
                List<string> changed = Changes(alarm);

                alarm.AddFiveMinutes();
                // The snooze counts from now, not from the old AlarmTime; Time equality compares
                // only hour and minute.
                Assert.True(alarm.AlarmTime == new Time(DateTime.Now.AddMinutes(5)));
                Assert.Equal(1, stopped);
                Assert.True(alarm.IsOn);
                Assert.Equal(AlarmState.Waiting, alarm.State);
                Assert.Contains("State", changed);
            }
        }

        [Fact]
        public void DisposeStopsTicks()
        {
            AlarmWorker alarm = new AlarmWorker();
            int ticks = 0;
            alarm.PropertyChanged += (sender, args) => { if (args.PropertyName == "CurrentTime") Interlocked.Increment(ref ticks); };
            Thread.Sleep(1500);
            Assert.True(ticks > 0);

            // The first sleep lets a tick already running finish before the counter is reset, so
            // only later ticks are counted.
            alarm.Dispose();
            Thread.Sleep(1500);
            Interlocked.Exchange(ref ticks, 0);
            Thread.Sleep(2000);
            Assert.Equal(0, ticks);
        }
    }
}
