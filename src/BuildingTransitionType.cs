/*
 * How a building's scene object changes to another skin: at once, or with its change animation.
 */
public enum BuildingTransitionType
{
    None,
    Animated
}
