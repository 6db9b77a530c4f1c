/*
 * Journal tile for one pet: it shows the pet's image, lock state and feeding stage, and lets the
 * player feed it or collect its reward. The linked pet character is found by name on first use,
 * and its eat-state event decides which icon and button are visible. Update fills a timer bar
 * during the wait between feedings. Clicking the tile makes it the selected pet in its container
 * and sets that container's title.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPetAnimal : UILockedObject
{
	public GameObject NeedEatIcon;
	public GameObject GetRewardIcon;
	public GameObject BetweenEatIcon;
	public Image TimerLineImage;
	
	public Button GetRewardButton;
	public Button FeedPetButton;

	
    private PetCharacter _pCharacter;

    /// <summary>
    /// Looked up by Origin's character name on first access and then cached; while the lookup
    /// returns null, it is retried on every access.
    /// </summary>
    private PetCharacter PCharacter
    {
        get
        {
            if (_pCharacter == null)
            {
                _pCharacter = (PetCharacter)GameController.Instance.GetCharacterByName(Origin.CharacterName);
                // Subscribed once found (the pet may be unlocked after the tile exists) and removed
                // in OnDestroy, so the character does not keep calling a destroyed tile.
                if (_pCharacter != null) _pCharacter.OnEatStateChange += OnPetEatStateChange;
            }

            return _pCharacter;
        }
        set { _pCharacter = value; }
    }
    
	public override void Awake()
	{
		base.Awake();

		GetRewardButton.onClick.AddListener(OnButtonTakeRewardClick);
		FeedPetButton.onClick.AddListener(OnButtonFeedPetClick);
	}

	private void OnDestroy()
	{
		if (PCharacter != null)
		{
			PCharacter.OnEatStateChange -= OnPetEatStateChange;
		}
	}
	
	public void Update()
	{
		var pet = Origin as PetAnimal;
		if (pet!=null&&PCharacter != null)
		{
			if (pet.CurrentEatState == PetAnimal.EatState.BetweenEating)
			{
				 var remainingTime = PCharacter.GetRemainingTime();
				 // Float division gives the elapsed fraction, so 1800 of 3600 remaining gives 0.5.
				 // The clamp keeps at least 5% of the bar filled, so a fresh wait shows 0.05
				 // rather than 0.
				 float amount = 1 - (float) remainingTime / pet.TimeBetweenEating;
				 TimerLineImage.fillAmount = Mathf.Clamp(amount, 0.05f , 1);
			}
		}
	}

	private void OnPetEatStateChange(PetAnimal.EatState state)
	{
		ShowProgressIcon(state);
	}
	
	/// <summary>
	/// Empty override, so nothing runs here when Origin is assigned.
	/// </summary>
	protected override void OnOriginSet() { }

	public override void UpdateImage()
	{
		PhotoImage.sprite = MonoSingleton<AssetBundlesLoader>.Instance.GetResourceAsset<Sprite>("commonresources", "Pets", Origin.SpriteName, "png", true);

		// Eat-state icons are refreshed only for unlocked pets; the locked branch leaves them as
		// they were.
		if (Origin.Unlocked)
		{
			PhotoImage.enabled = true;
			LockedSprite.SetActive(false);
			textElement.gameObject.SetActive(true);
			textElementWhenLocked.gameObject.SetActive(false);
			var pet = Origin as PetAnimal;
			if (pet != null)
			{
				ShowProgressIcon(pet.CurrentEatState);
			}
		}
		else
		{
			textElement.gameObject.SetActive(false);
			textElementWhenLocked.gameObject.SetActive(true);
			LockedSprite.SetActive(true);
			ActiveSprite.SetActive(false);
		}
		
		SetBottomTextValue();
	}

	public void ShowProgressIcon(PetAnimal.EatState state)
	{
		// Each state shows exactly one status icon and at most the one button that fits it, and an
		// unknown state hides everything.
		switch (state)
		{
			case PetAnimal.EatState.BetweenEating:
				BetweenEatIcon.SetActive(true);
				NeedEatIcon.SetActive(false);
				GetRewardIcon.SetActive(false);
				GetRewardButton.gameObject.SetActive(false);
				FeedPetButton.gameObject.SetActive(false);
				break;
			case PetAnimal.EatState.NeedEat:
				BetweenEatIcon.SetActive(false);
				NeedEatIcon.SetActive(true);
				GetRewardIcon.SetActive(false);
				GetRewardButton.gameObject.SetActive(false);
				FeedPetButton.gameObject.SetActive(true);
				break;
			case PetAnimal.EatState.GetReward:
				BetweenEatIcon.SetActive(false);
				NeedEatIcon.SetActive(false);
				GetRewardIcon.SetActive(true);
				GetRewardButton.gameObject.SetActive(true);
				FeedPetButton.gameObject.SetActive(false);
				break;
			default:
				BetweenEatIcon.SetActive(false);
				NeedEatIcon.SetActive(false);
				GetRewardIcon.SetActive(false);
				GetRewardButton.gameObject.SetActive(false);
				FeedPetButton.gameObject.SetActive(false);
				break;
		}
	}
	
	public override void OnIconSkinClick()
    {
            
        var container = ParentContainer as UIPetsContainer;

        // Clicking the pet that is already selected skips deselecting the others, but the title
        // and active state are still refreshed.
        if (container != null 
            && !Equals(container.SelectedPetElement, this))
        {
            container.SelectedPetElement = this;
            container.SwitchAllPetTabs(this);
        }

        if (container != null)
        {
        
            var pet = Origin as PetAnimal;
            if (pet != null)
            {
                // The localized title takes the pet's feeding interval in hours as its format
                // argument.
                container.ChangeTitleText(string.Format(Language.Get("PetsTabText." + Origin.CharacterName, "Journal"), pet.GetTimeBetweenEatingToHours()));
            }
        }

        SetState(true);        
    }
	
	public void SetBottomTextValue()
	{
		if (textElement == null || textElementWhenLocked == null)
            return;
		
            
		string text;

		// Order of priority: the active text first, then the locked text, then the
		// already-received text for Available pets, and otherwise the pet's name.
		if (IsActive)
		{
			text = string.Format(Language.Get("AppliedSkin", "Journal"));
		}

		else if (!Origin.Unlocked)
		{
			text = Language.Get("JournalFriends.Unavailable.Name", "Journal");
		}
		else if (Origin.Available)
		{
			text = string.Format(Language.Get("PetTab.AlreadyGet", "Common"));
		}

		else
		{
			text = Language.Get(Origin.CharacterName, "Journal");
			
		}

		textElementWhenLocked.text = text;
		textElement.text = text;
	}

	public void OnButtonFeedPetClick()
	{
		var pet = Origin as PetAnimal;
		if(pet != null)
			pet.GetFeedPet();
        // Refreshes the character's pet info after feeding.
        if (PCharacter != null)
            PCharacter.UpdatePetInfo();
	}
	
	private void OnButtonTakeRewardClick()
	{
		UIMainController mainController = UIMainController.Instance;
		UIPetRewardPopup petWindow = mainController.GetWindow<UIPetRewardPopup>("PetRewardPopup");
		if (Origin is PetAnimal pet)
		{
			petWindow.SetData(pet);
			// The reward is taken before the popup opens, but it is applied only in the popup's
			// callback, which is followed by a character refresh.
			var reward = pet.TakePetReward();
			petWindow.SetData(reward);
			petWindow.OpenPopup(x => 
				{
					pet.ApplyPetReward(reward);
					if (PCharacter != null)
						PCharacter.UpdatePetInfo();
				});
		}
	}
}
