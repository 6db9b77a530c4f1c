/*
 * Pool of pet tiles for the journal, keyed by pet id, plus an area that draws the selected pet's
 * match-3 progress as numbered steps. UpdateContainer syncs the tiles with MagicBox pets and
 * selects the first one, and tiles call back here to deselect the others and set the title. The
 * container also starts match-3 runs and scrolls the pet strip.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIPetsContainer : UIContainerWithPool<UILockedObject, BaseLockedObject> {
    public TMP_Text bottomTextElement;
    public Button PlayButton;
    
    [HideInInspector]
    public UIPetAnimal SelectedPetElement;

    public GameObject PogressContentArea;
    public ScrollRect PetsScrollRect;
    public ScrollRect PogressContentScrollRect;
    public UIPetProgressElement PogressElement;
    
    public List<UIPetAnimal> PetAnimals = new List<UIPetAnimal>();

    protected override string GetKey (BaseLockedObject origin)
    {
        return origin.Id;
    }

    public void UpdateContainer()
    {
        
        IEnumerable<PetAnimal> pets = GameController.Instance.MagicBox.GetAllPetAnimals();
        
        bool shouldOpenFirstPet = true;
        
        foreach (var pet in pets)
        {
            // Tiles are created only for pets not yet in the pool, and each tile is added to
            // PetAnimals once. Pool elements must be UIPetAnimal for these casts to work.
            if (!Contains(pet))
                Add(pet);

            GetByOrigin(pet).ParentContainer = this;
           if (!PetAnimals.Contains((UIPetAnimal)GetByOrigin(pet)))
            {
                PetAnimals.Add((UIPetAnimal)GetByOrigin(pet));
            }
            GetByOrigin(pet).UpdateImage();


            
            // The first pet is reselected on every update, replacing any earlier selection.
            if (shouldOpenFirstPet)
            {
                GetByOrigin(pet).OnIconSkinClick();
                shouldOpenFirstPet = false;
            }
        }
    }
    
    
    public void SwitchAllPetTabs (UIPetAnimal selectedTab) {
        foreach (var petTab in PetAnimals) {
            if(petTab.Equals(selectedTab))
                continue;	
            petTab.SetState(false);
        }
    }
    
    public void ChangeTitleText (string text) {
        bottomTextElement.text = text;
    }
    
    public void RefreshSkinsText () {
        foreach (var petTab in PetAnimals) {
            petTab.SetBottomTextValue();
        }
    }

    public void OpenStartMarch3Window()
    {
        if (Assets.Scripts.Cutscene.ActionManager.Instance.IsRunning)
        {
            return;
        }
        
        // Runs only outside cutscenes, and only for a selected pet that is unlocked but not yet
        // Available.
        if(SelectedPetElement == null || !SelectedPetElement.Origin.Unlocked || SelectedPetElement.Origin.Available) 
            return;
            
        MonoSingleton<GameController>.Instance.MagicBox.ChangeUnlockType(MagicBoxController.UnlockItemsType.PetsUnlock);
        // Nothing happens while a match-3 session already exists; without a SceneLoader, the
        // match-3 scene is loaded directly.
        if(Match3Engine.SessionAssistant.main == null)
        {
            if (SceneLoader.Instance == null)
            {
                SceneManager.LoadScene("Match3Scene");
                return;
            }
            SceneLoader.Instance.TryStartMatch3();
        }
    }
    
    /// <summary>
    /// Collects distinct random levels from min up to, but not including, the current match-3
    /// level, as many as unlockCount minus currentUnlockCount. The range must hold that many
    /// distinct values for the loop to end.
    /// </summary>
    private int[] GetRandomMatch3LevelsList(int minMatch3Level, int match3UnLockCount, int currentMatch3UnLockCount)
    {
        List<int> match3LevelsList = new List<int>();

        while (match3LevelsList.Count < match3UnLockCount - currentMatch3UnLockCount)
        {
            int rand = Random.Range(minMatch3Level, GameController.Instance.GetMatch3Level());
            if (!match3LevelsList.Contains(rand))
                match3LevelsList.Add(rand);
        }
        
        return match3LevelsList.ToArray();
    }

    public void PetProgressView(int match3LevelsCount, int currentCount)
    {
        ClearProgressArea();
        // Steps are numbered 1 to count. The first currentCount steps are marked passed, the last
        // is the centre step with the selected pet's sprite, and the rest alternate with even
        // steps on top. For example, count 4 and current 2 give: 1 bottom passed, 2 top passed, 3
        // bottom, 4 centre.
        for (int i = 1; i < match3LevelsCount+1; i++)
        {
            var el = Instantiate(PogressElement);
            el.transform.SetParent(PogressContentArea.transform, false);
            if (i <= currentCount)
            {
                el.ChangeStatusToPassed();
            }
            el.SetTextValue(i.ToString());

            if (i == match3LevelsCount)
            {
                el.SetElementType(UIPetProgressElement.PrElementType.Center);
                el.SetPetSprite(SelectedPetElement.PhotoImage.sprite);
                continue;
            }

            if (i == 0||i % 2 == 0)
            {
                el.SetElementType(UIPetProgressElement.PrElementType.Top);
            }
            else
            {
                el.SetElementType(UIPetProgressElement.PrElementType.Bottom);
            }
        }
    }

    public void ClearProgressArea()
    {
        foreach (Transform t in PogressContentArea.transform)
        {
            Destroy(t.gameObject);
        }
        
        // After clearing, the strip is scrolled to its right end and its content offset is reset.
        PogressContentScrollRect.horizontalNormalizedPosition = 1f;
        var trans = PogressContentArea.transform as RectTransform;
        if (trans != null)
        {
            trans.anchoredPosition=Vector3.zero;
        }
    }
    
    public void MoveSkinsLeft()
    {
        // Each click moves a third of the scrollable range, clamped to 0..1, so about three clicks
        // cross the whole strip.
        PetsScrollRect.horizontalNormalizedPosition -= 0.33f;
        
        if(PetsScrollRect.horizontalNormalizedPosition <= 0f)
            PetsScrollRect.horizontalNormalizedPosition = 0f;
    }
    
    public void MoveSkinsRight()
    {
        PetsScrollRect.horizontalNormalizedPosition += 0.33f;
        
        if(PetsScrollRect.horizontalNormalizedPosition >= 1f)
            PetsScrollRect.horizontalNormalizedPosition = 1f;
    }   
}
