/*
 * Base of the magic box items (character skins and pets): an id, the character it belongs to, the
 * sprite shown on its tile, whether the player has unlocked it and whether it is available.
 */
public class BaseLockedObject
{
    public string Id;
    public string CharacterName;
    public string SpriteName;

    public bool Unlocked { get; set; }
    public bool Available { get; set; }
}
