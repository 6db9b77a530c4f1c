/*
 * Checks Unix-second conversion both ways and the clock against UtcNow.
 */
using System;
using Xunit;

public class DateTimeUtilsTests
{
    [Fact]
    public void UnixTimeRoundTripsThroughDateTime()
    {
        var date = new DateTime(2024, 2, 29, 12, 30, 15);

        int unix = DateTimeUtils.DateTimeToUnixTime(date);

        Assert.Equal(1709209815, unix);
        Assert.Equal(date, DateTimeUtils.UnixTimeToDateTime(unix));
        // GetCurrentTime is read first, so a second ticking before the UtcNow read makes the
        // difference -1.
        Assert.InRange(DateTimeUtils.GetCurrentTime() - DateTimeUtils.DateTimeToUnixTime(DateTime.UtcNow), -1, 0);
    }
}
