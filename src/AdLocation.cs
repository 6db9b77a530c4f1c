/*
 * Places in the game where a rewarded ad may be offered. A flags value: an ad unit enabled for
 * several places holds them all, and AdUnit tests one place against it with a bitwise and.
 */
[System.Flags]
public enum AdLocation
{
    None = 0,
    Default = 1,
    NoLives = 2
}
