/*
 * The magic box: the wardrobe's character skins and the pets, read from the "magicbox" settings
 * XML:
 *   <magicbox>
 *     <skin id="AliceDefault" character="Alice" sprite="alice_default" unlocked="true"/>
 *     <pet id="cat" character="Cat" sprite="cat" eatingcount="3" timebetweeneating="3600" x="1" y="0" z="2">
 *       <rewardwithweight type="Coins" weight="3" amount="50"/>
 *     </pet>
 *   </magicbox>
 * Items are looked up by name (a skin by its id, a pet by its character name, which rewards and
 * the pet character use, or by its id). ApplyProgress puts the saved flags, meals and times back
 * and recalculates the unlocked pets' feeding state. ChangeUnlockType records which kind of item
 * the player is playing match-3 levels to unlock.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Assets.Scripts.Core;
using UnityEngine;

public class MagicBoxController
{
    public enum UnlockItemsType
    {
        None,
        PetsUnlock
    }

    public const string CONFIG_PATH = "magicbox";

    private readonly List<CharacterSkin> _characterSkins = new List<CharacterSkin>();
    private readonly List<PetAnimal> _petAnimals = new List<PetAnimal>();

    public UnlockItemsType CurrentUnlockType { get; private set; }

    public void ReadXml()
    {
        _characterSkins.Clear();
        _petAnimals.Clear();

        TextAsset textAsset = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset(null, CONFIG_PATH);
        if (!textAsset)
        {
            Debug.Log("Problem loading magic box XML");
            return;
        }

        XmlReader reader = XmlReader.Create(new MemoryStream(textAsset.bytes));
        reader.MoveToContent();
        while (reader.Read())
        {
            if (reader.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            if (reader.Name == "skin")
            {
                var skin = new CharacterSkin();
                ReadLockedObject(reader, skin);
                _characterSkins.Add(skin);
            }
            else if (reader.Name == "pet")
            {
                var pet = new PetAnimal();
                ReadLockedObject(reader, pet);
                pet.EatingCount = ReadInt(reader.GetAttribute("eatingcount"));
                pet.TimeBetweenEating = ReadInt(reader.GetAttribute("timebetweeneating"));
                pet.StartPosition = new Vector3(ReadFloat(reader.GetAttribute("x")), ReadFloat(reader.GetAttribute("y")), ReadFloat(reader.GetAttribute("z")));
                // Each pet reads only its own rewards.
                XmlReader petReader = reader.ReadSubtree();
                pet.ReadPetRewards(petReader);
                petReader.Close();
                _petAnimals.Add(pet);
            }
        }
        reader.Close();
    }

    private static void ReadLockedObject(XmlReader reader, BaseLockedObject item)
    {
        item.Id = reader.GetAttribute("id");
        item.CharacterName = reader.GetAttribute("character");
        item.SpriteName = reader.GetAttribute("sprite");
        item.Unlocked = reader.GetAttribute("unlocked") == "true";
        item.Available = reader.GetAttribute("available") == "true";
    }

    private static int ReadInt(string value)
    {
        return string.IsNullOrEmpty(value) ? 0 : System.Convert.ToInt32(value);
    }

    private static float ReadFloat(string value)
    {
        return string.IsNullOrEmpty(value) ? 0f : System.Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public IEnumerable<CharacterSkin> GetAllCharacterSkins()
    {
        return _characterSkins;
    }

    public IEnumerable<PetAnimal> GetAllPetAnimals()
    {
        return _petAnimals;
    }

    public CharacterSkin GetCharacterSkinByName(string skinName)
    {
        return _characterSkins.FirstOrDefault(x => x.Id == skinName);
    }

    public PetAnimal GetPetAnimalByName(string petName)
    {
        return _petAnimals.FirstOrDefault(x => x.CharacterName == petName) ?? _petAnimals.FirstOrDefault(x => x.Id == petName);
    }

    public void ChangeUnlockType(UnlockItemsType unlockType)
    {
        CurrentUnlockType = unlockType;
    }

    public void ApplyProgress(List<StorageController.SSkins> skins, List<StorageController.SPets> pets)
    {
        foreach (StorageController.SSkins saved in skins)
        {
            CharacterSkin skin = _characterSkins.FirstOrDefault(x => x.Id == saved.Id);
            if (skin != null)
            {
                skin.Available = saved.IsAvailable;
                skin.Unlocked = saved.Unlocked;
            }
        }
        foreach (StorageController.SPets saved in pets)
        {
            PetAnimal pet = _petAnimals.FirstOrDefault(x => x.Id == saved.Id);
            if (pet == null)
            {
                continue;
            }
            pet.Unlocked = saved.Unlocked;
            pet.CurrentEatingCount = saved.CurrentEatingCount;
            pet.LastEatTime = saved.LastEatTime;
            if (pet.Unlocked)
            {
                pet.WasBorn = true;
                pet.RecalculateTimer();
            }
        }
    }
}
