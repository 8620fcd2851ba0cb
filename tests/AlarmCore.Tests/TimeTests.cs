/*
 * Checks Time: it takes hours 0 to 11 and minutes 0 to 59, folds a DateTime onto twelve hours,
 * compares on hour and minute, and prints the minute padded.
 */
using System;
using Alarm.Core;
using Xunit;

namespace Alarm.Core.Tests
{
    public class TimeTests
    {
        [Fact]
        public void TakesTwelveHourValuesOnly()
        {
            Time time = new Time(11, 59);
            Assert.Equal(11, time.Hour);
            Assert.Equal(59, time.Minute);
            Assert.Throws<ArgumentOutOfRangeException>(() => new Time(12, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => new Time(0, 60));
        }

        /// <summary>
        /// Noon and midnight both fold to hour 0, and 13:05 becomes 1:05.
        /// </summary>
        [Theory]
        [InlineData(13, 5, 1)]
        [InlineData(0, 30, 0)]
        [InlineData(12, 30, 0)]
        public void FoldsDateTimeToTwelveHours(int hour, int minute, int expected)
        {
            Time time = new Time(new DateTime(2026, 1, 1, hour, minute, 0));
            Assert.Equal(expected, time.Hour);
            Assert.Equal(minute, time.Minute);
        }

        [Fact]
        public void ComparesHourAndMinute()
        {
            // Morning and afternoon are not told apart, so 1:05 equals 13:05.
            Assert.True(new Time(1, 5) == new Time(new DateTime(2026, 1, 1, 13, 5, 0)));
            Assert.True(new Time(1, 5) != new Time(1, 6));
            Assert.True(new Time(1, 5) != new Time(2, 5));
        }

        [Fact]
        public void PadsMinutesOnly()
        {
            // The hour is not padded, so 9:05 stays four characters.
            Assert.Equal("9:05", new Time(9, 5).ToString());
            Assert.Equal("10:30", new Time(10, 30).ToString());
        }
    }
}
