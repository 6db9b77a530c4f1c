/*
 * Shows a pet in the world and keeps its icon in step with the PetAnimal it is linked to.
 * UpdatePetInfo copies the pet's meal time and state, raising OnEatStateChange only when the state
 * differs from the cached one. Update turns BetweenEating into NeedEat or GetReward once the wait
 * ends. Clicks feed the pet, or draw its reward and show it in a popup.
 */
using System;
using Assets.Scripts.Core;
using UnityEngine;

public class PetCharacter : CharacterSystem.BaseCharacter
{
    public bool Eat;
    public PetAnimal AnimalPet;
    public event Action<PetAnimal.EatState> OnEatStateChange;
    private int _lastEatTime;
    private PetAnimal.EatState _currentEatState;


    private int _endTime;

    public void UpdatePetInfo()
    {
        if (AnimalPet == null)
        {
            return;
        }

        _lastEatTime = AnimalPet.LastEatTime;
        if (_currentEatState != AnimalPet.CurrentEatState && OnEatStateChange != null)
        {
            OnEatStateChange(AnimalPet.CurrentEatState);
        }
        _endTime = _lastEatTime + AnimalPet.TimeBetweenEating;
        _currentEatState = AnimalPet.CurrentEatState;

        UpdateIcon();
    }

    public void Start()
    {
        if (AnimalPet == null)
        {
            // If no pet was linked at creation, finds it by this character's name in the MagicBox.
            AnimalPet = GameController.Instance.MagicBox.GetPetAnimalByName(characterName);
        }
        UpdatePetInfo();
    }

    public int GetRemainingTime()
    {
        var currTime = DateTimeUtils.GetCurrentTime();
        // Never negative: once the wait has passed, it returns 0.
        var timeRenaming = _lastEatTime + AnimalPet.TimeBetweenEating - currTime;
        return timeRenaming > 0 ? timeRenaming : 0;
    }

    public void Update()
    {
        if (AnimalPet == null) return;
   
        var currTime = DateTimeUtils.GetCurrentTime();
        // Fires once per wait, since the state no longer equals BetweenEating after this block.
        if (_lastEatTime + AnimalPet.TimeBetweenEating <= currTime && AnimalPet.CurrentEatState == PetAnimal.EatState.BetweenEating)
        {
            if (AnimalPet.CurrentEatingCount >= AnimalPet.EatingCount)
            {
                AnimalPet.SetEatState(PetAnimal.EatState.GetReward);
            }
            else
            {
                AnimalPet.CurrentEatState = PetAnimal.EatState.NeedEat;
            }

            // UpdateIcon refreshes the cached state first, so the event carries the new state.
            UpdateIcon();
            if (OnEatStateChange != null)
            {
                OnEatStateChange(_currentEatState);
            }
        }
    }

    public void FeedEat()
    {

    }

    public void GetReward()
    {

    }

    public void UpdateIcon()
    {
        if (AnimalPet != null)
        {
            _currentEatState = AnimalPet.CurrentEatState;
        }

        // NeedEat and GetReward show an icon; every other state removes it.
        switch (_currentEatState)
        {
            case PetAnimal.EatState.NeedEat:
                CharacterIconsContainer.AddCharacterIcon(this, PetAnimal.EatState.NeedEat);
                break;
            case PetAnimal.EatState.GetReward:
                CharacterIconsContainer.AddCharacterIcon(this, PetAnimal.EatState.GetReward);
                break;
            default:
                CharacterIconsContainer.RemoveCharacterIcon(this);
                break;
        }
    }

    public UICharacterIconsContainer CharacterIconsContainer
    {
        get { return UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").characterIconsContainer; }
    }
    
    public int GetCurrentTimestamp()
    {
        return DateTimeUtils.GetCurrentTime();
    }

    public override void OnBuildingClick(PetAnimal.EatState state)
    {
        switch (state)
        {
            case PetAnimal.EatState.NeedEat:
                AnimalPet.GetFeedPet();
                break;
            case PetAnimal.EatState.GetReward:
                var popup = UIMainController.Instance.GetWindow<UIPetRewardPopup>("PetRewardPopup");
                popup.SetData(AnimalPet);
                // The reward is drawn, and the counters reset, before the popup opens. The reward
                // is applied only when the popup's callback runs, which then refreshes the icon
                // again.
                var rew = AnimalPet.TakePetReward();
                popup.SetData(rew);
                popup.OpenPopup(x =>
                {
                    AnimalPet.ApplyPetReward(rew);

                    UpdatePetInfo();
                });

                break;
        }

        // Refreshes the icon and state right after the click, in both cases.
        UpdatePetInfo();
    }
}
