/*
 * Icons over the garden's pets: a "needs food" or "reward ready" icon (a copy of the matching
 * template) kept over each character that has one. Adding an icon for a character replaces its
 * old one; tapping an icon hands its state to the character (feed it, or collect its reward).
 */
using System.Collections.Generic;
using CharacterSystem;
using UnityEngine;
using UnityEngine.UI;

public class UICharacterIconsContainer : MonoBehaviour
{
    public GameObject needEatIconTemplate;
    public GameObject getRewardIconTemplate;

    private readonly Dictionary<string, GameObject> _icons = new Dictionary<string, GameObject>();
    private readonly Dictionary<string, PetAnimal.EatState> _states = new Dictionary<string, PetAnimal.EatState>();
    private readonly Dictionary<string, BaseCharacter> _characters = new Dictionary<string, BaseCharacter>();

    public void AddCharacterIcon(BaseCharacter character, PetAnimal.EatState state)
    {
        RemoveCharacterIcon(character);

        GameObject template = state == PetAnimal.EatState.GetReward ? getRewardIconTemplate : needEatIconTemplate;
        GameObject icon = Instantiate(template, transform, false);
        string characterName = character.characterName;
        icon.name = characterName;
        icon.SetActive(true);

        UIMapAttachedElement attached = icon.GetComponent<UIMapAttachedElement>();
        if (attached != null)
        {
            attached.SetTarget(character.transform, character.dialogueOffset);
        }
        Button button = icon.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(() => OnIconClick(characterName));
        }

        _icons[characterName] = icon;
        _states[characterName] = state;
        _characters[characterName] = character;
    }

    public void RemoveCharacterIcon(BaseCharacter character)
    {
        GameObject icon;
        if (_icons.TryGetValue(character.characterName, out icon))
        {
            if (icon != null)
            {
                Destroy(icon);
            }
            _icons.Remove(character.characterName);
            _states.Remove(character.characterName);
            _characters.Remove(character.characterName);
        }
    }

    public void OnIconClick(string characterName)
    {
        BaseCharacter character;
        PetAnimal.EatState state;
        if (_characters.TryGetValue(characterName, out character) && character != null && _states.TryGetValue(characterName, out state))
        {
            character.OnBuildingClick(state);
        }
    }
}
