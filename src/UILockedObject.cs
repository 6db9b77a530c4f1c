/*
 * A magic box tile for one item (a character skin, or a pet in UIPetAnimal): its picture, the lock
 * cover while the item is locked, the item's name and a mark while the tile is the selected one.
 * Clicking a skin tile asks its wardrobe to put that skin on.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UILockedObject : UIObject<BaseLockedObject>
{
    public Image PhotoImage;
    public GameObject LockedSprite;
    public GameObject ActiveSprite;
    public TMP_Text textElement;
    public TMP_Text textElementWhenLocked;

    public UIContainerWithPool<UILockedObject, BaseLockedObject> ParentContainer { get; set; }

    public bool IsActive { get; private set; }

    public virtual void Awake()
    {
    }

    protected override void OnOriginSet()
    {
        UpdateImage();
    }

    public virtual void UpdateImage()
    {
        if (Origin == null)
        {
            return;
        }
        PhotoImage.sprite = MonoSingleton<AssetBundlesLoader>.Instance.GetResourceAsset<Sprite>("commonresources", "Skins", Origin.SpriteName, "png", true);
        LockedSprite.SetActive(!Origin.Unlocked);
        textElement.gameObject.SetActive(Origin.Unlocked);
        textElementWhenLocked.gameObject.SetActive(!Origin.Unlocked);

        string text = Origin.Unlocked
            ? Language.Get(Origin.Id, "Journal")
            : Language.Get("JournalFriends.Unavailable.Name", "Journal");
        textElement.text = text;
        textElementWhenLocked.text = text;
    }

    public virtual void OnIconSkinClick()
    {
        var wardrobe = ParentContainer as UIWardrobeContainer;
        if (wardrobe != null)
        {
            wardrobe.SelectSkin(this);
        }
    }

    public void SetState(bool active)
    {
        IsActive = active;
        ActiveSprite.SetActive(active);
    }
}
