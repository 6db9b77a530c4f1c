/*
 * An outfit of a character in the magic box wardrobe; Id is the name of the skin child object the
 * character switches to. Dress rewards unlock it.
 */
public class CharacterSkin : BaseLockedObject
{
}
