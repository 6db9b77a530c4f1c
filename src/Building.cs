/*
 * A building of the location, read from its <building> element of the "buildings" settings XML:
 *   <building name="bench" skin="bench_broken">
 *     <step skin="bench_repaired"/> <step skin="bench_default"/>
 *     <option skin="bench_default" price="0" default="true"/> <option skin="bench_red" price="150"/>
 *   </building>
 * Quests move it through its progress steps (each step a skin); after the last step it is Built
 * and, if it has options, customizable: options are bought for coins (or given free), previewed
 * on the scene object and applied. State and skin are what StorageController saves.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Assets.Scripts.Core;

public class Building
{
    public enum State
    {
        Default,
        InProgress,
        Built
    }

    public string buildingName;

    public State CurrentState { get; private set; }
    public string CurrentSkin { get; private set; }
    public Dictionary<string, BuildingSkinOption> SkinOptions { get; private set; }

    private readonly List<string> _steps = new List<string>();
    private string _defaultOption;
    private BuildingGameObject _gameObject;

    public Building()
    {
        SkinOptions = new Dictionary<string, BuildingSkinOption>();
    }

    public void ReadXml(XmlReader subtree)
    {
        subtree.MoveToContent();
        string skin = subtree.GetAttribute("skin");
        if (skin != null)
        {
            CurrentSkin = skin;
        }
        while (subtree.Read())
        {
            if (subtree.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            string name = subtree.GetAttribute("skin");
            if (subtree.Name == "step")
            {
                _steps.Add(name);
            }
            else if (subtree.Name == "option")
            {
                string price = subtree.GetAttribute("price");
                SkinOptions[name] = new BuildingSkinOption(name, string.IsNullOrEmpty(price) ? 0 : System.Convert.ToInt32(price));
                if (subtree.GetAttribute("default") == "true")
                {
                    _defaultOption = name;
                }
            }
        }
        subtree.Close();
    }

    public void SetGameObject(BuildingGameObject buildingGameObject)
    {
        _gameObject = buildingGameObject;
        UpdateGameObjectCurrentSkin(BuildingTransitionType.None);
    }

    /// <summary>The linked scene object (null before the location is loaded).</summary>
    public BuildingGameObject GetGameObject()
    {
        return _gameObject;
    }

    public bool IsDefaultState()
    {
        return CurrentState == State.Default;
    }

    public bool IsCustomizable()
    {
        return CurrentState == State.Built && SkinOptions.Count > 0;
    }

    /// <summary>Moves to the step with the given skin, or to the next step when it is empty.</summary>
    public void StepProgress(string skinName)
    {
        int index = string.IsNullOrEmpty(skinName) ? _steps.IndexOf(CurrentSkin) + 1 : _steps.IndexOf(skinName);
        if (index >= 0 && index < _steps.Count)
        {
            CurrentSkin = _steps[index];
        }
        else if (!string.IsNullOrEmpty(skinName))
        {
            CurrentSkin = skinName;
        }
        CurrentState = _steps.Count == 0 || _steps.IndexOf(CurrentSkin) >= _steps.Count - 1 ? State.Built : State.InProgress;
        UpdateGameObjectCurrentSkin(BuildingTransitionType.Animated);
    }

    /// <summary>Restores a saved state without its transitions.</summary>
    public void SetInitialState(State state)
    {
        CurrentState = state;
    }

    public void SetInitialSkin(string skinName)
    {
        if (!string.IsNullOrEmpty(skinName))
        {
            CurrentSkin = skinName;
        }
        UpdateGameObjectCurrentSkin(BuildingTransitionType.None);
    }

    /// <summary>The option the building wears now (the default option when its skin is no option).</summary>
    public BuildingSkinOption GetCurrentBuildingSkin()
    {
        BuildingSkinOption option;
        if (CurrentSkin != null && SkinOptions.TryGetValue(CurrentSkin, out option))
        {
            return option;
        }
        return GetDefaultCustomizeSkin();
    }

    public BuildingSkinOption GetDefaultCustomizeSkin()
    {
        BuildingSkinOption option;
        if (_defaultOption != null && SkinOptions.TryGetValue(_defaultOption, out option))
        {
            return option;
        }
        return SkinOptions.Values.FirstOrDefault();
    }

    /// <summary>Gives the option for free and applies it.</summary>
    public void GetFreeCustomization(BuildingSkinOption option)
    {
        if (option == null)
        {
            return;
        }
        option.Purchased = true;
        TryUpdateCustomization(option);
    }

    /// <summary>Buys the option for its price in coins; false when the coins are not enough.</summary>
    public bool BuyCustomiazation(BuildingSkinOption option)
    {
        if (option.Purchased)
        {
            return true;
        }
        if (!GameController.Instance.TrySpendCoins(option.Price))
        {
            return false;
        }
        option.Purchased = true;
        return true;
    }

    /// <summary>Applies an owned option and saves; an option not owned only puts the current skin back.</summary>
    public void TryUpdateCustomization(BuildingSkinOption option)
    {
        if (option != null && option.Purchased)
        {
            CurrentSkin = option.Name;
            UpdateGameObjectCurrentSkin(BuildingTransitionType.Animated);
            if (MonoSingleton<StorageController>.HasInstance)
            {
                MonoSingleton<StorageController>.Instance.SaveAll(false);
            }
        }
        else
        {
            UpdateGameObjectCurrentSkin(BuildingTransitionType.None);
        }
    }

    /// <summary>Shows a skin on the scene object only (a preview); the data keeps its skin.</summary>
    public void UpdateGameObjectSkin(string skinName, BuildingTransitionType transition)
    {
        if (_gameObject != null)
        {
            _gameObject.SetSkin(skinName, transition);
        }
    }

    public void UpdateGameObjectCurrentSkin(BuildingTransitionType transition)
    {
        UpdateGameObjectSkin(CurrentSkin, transition);
    }
}
