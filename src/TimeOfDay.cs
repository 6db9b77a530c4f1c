/*
 * The four parts of the day that DateTimeUtils.IsTimeOfDay tells apart by the local hour.
 */
public enum TimeOfDay
{
    Day,
    Night,
    Morning,
    Evening
}
