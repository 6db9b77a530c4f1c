/*
 * The magic box wardrobe tab: one tile per character skin of the magic box, the skin the main
 * character wears marked. Selecting an unlocked skin puts it on its character (the skin is saved
 * with the character); a locked skin cannot be selected.
 */
using Assets.Scripts.Core;

public class UIWardrobeContainer : UIContainerWithPool<UILockedObject, BaseLockedObject>
{
    public CharacterSkin currentCharacterSkin;

    protected override string GetKey(BaseLockedObject origin)
    {
        return origin.Id;
    }

    public void UpdateContainer()
    {
        foreach (CharacterSkin skin in GameController.Instance.MagicBox.GetAllCharacterSkins())
        {
            if (!Contains(skin))
            {
                Add(skin);
            }
            UILockedObject element = GetByOrigin(skin);
            element.ParentContainer = this;
            element.UpdateImage();
            element.SetState(skin == currentCharacterSkin);
        }
    }

    public void SelectSkin(UILockedObject element)
    {
        var skin = element.Origin as CharacterSkin;
        if (skin == null || !skin.Unlocked)
        {
            return;
        }
        GameController.Instance.ChangeCharacterSkin(skin.CharacterName, skin.Id);
        currentCharacterSkin = skin;
        UpdateContainer();

        if (MonoSingleton<StorageController>.HasInstance)
        {
            MonoSingleton<StorageController>.Instance.SaveAll(false);
        }
    }
}
