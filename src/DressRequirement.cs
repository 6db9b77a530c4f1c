/// <summary>
/// Met when the MagicBox holds a character skin named DressId and that skin is unlocked; a missing
/// skin counts as not met.
/// </summary>
public class DressRequirement : BaseRequirement
{
    public string DressId { get; private set; }

    public DressRequirement(string dressId)
    {
        this.DressId = dressId;
    }

    public override bool IsCompleted()
    {
        CharacterSkin targetSkin = GameController.Instance.MagicBox.GetCharacterSkinByName(DressId);

        if(targetSkin == null || targetSkin.Unlocked == false)
        {
            return false;
        }

        return true;
    }
}
