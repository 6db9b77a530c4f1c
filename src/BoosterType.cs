/*
 * The match-3 boosters. The member names are save format: saves and settings store them by name
 * (Enum.Parse / ToString), and their lower-case forms name icon prefabs and tutorial keys.
 */
public enum BoosterType
{
    Bomb,
    Dynamite,
    Warhead,
    Lightning,
    Hammer,
    TwoBombs,
    DynamiteAndLightning
}
