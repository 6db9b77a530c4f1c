/*
 * Converts between Unix time in whole seconds, held as int, and DateTime, and checks the device's
 * local hour against four times of day.
 */
using System;

public static class DateTimeUtils 
{

	private static readonly DateTime UnixStartDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
	
	
	public static int GetCurrentTime()
	{
        return DateTimeToUnixTime(DateTime.UtcNow);
	}
	
    public static int DateTimeToUnixTime(DateTime dateTime)
    {
        return (int) (dateTime - UnixStartDate).TotalSeconds;
    }

    public static DateTime UnixTimeToDateTime(int unixTime)
    {
        // Adds the seconds to 1970-01-01, so negative values give earlier dates.
        return UnixStartDate.Add(new TimeSpan(0, 0, unixTime));
    }

    public static bool IsTimeOfDay(TimeOfDay timeOfDay)
    {
        DateTime now = DateTime.Now;
        int hours = now.Hour;

        switch (timeOfDay)
        {
            // Local-hour buckets: Night 0-5, Morning 6-11, Day 12-17, Evening 18-23; for example,
            // 14:30 counts as Day.
            case TimeOfDay.Day: 
                return hours >= 12 && hours < 18;
            case TimeOfDay.Night: 
                return hours >= 0 && hours < 6; 
            case TimeOfDay.Morning: 
                return hours >= 6 && hours < 12; 
            case TimeOfDay.Evening: 
                return hours >= 18 && hours <= 24; 
            default: 
                return false;
        }
    }
}
