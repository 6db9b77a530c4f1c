/*
 * Cut-scene step that puts a character into the garden: GameController creates it from its prefab
 * (or moves the one already there) and StorageController caches it, so it is saved and spawned
 * again on later loads. It finishes at once. Parameters: <name>, <x> <y> <z>, <rx> <ry> <rz>,
 * <idle> (true/false), <skin>, <donotwaitforfinish>.
 */
using System;
using System.Xml;
using Assets.Scripts.Core;
using Assets.Scripts.Quests;
using CharacterSystem;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// Added characters are looked up by name, so a later move step can find this one by the same
    /// name.
    /// </summary>
    public class ActionAddCharacter : ActionBase
    {
        public string characterName;
        public Vector3 characterPosition;
        public Vector3 characterRotation;
        /// <summary>
        /// These defaults hold when the XML leaves the parameter out: idle on and no skin.
        /// </summary>
        public bool idleEnabled = true;
        public string skinName = "";

        public override void Start()
        {
            base.Start();
            // The character is added and the action finishes in the same call, so the stage never
            // waits on this step.
            AddCharacter();
            Finish();
        }

        public override void ForceFinish()
        {
            // Skipping the cut scene still adds and caches the character, so the garden ends up as
            // it would after playing the step; the base call then marks the action finished.
            AddCharacter();
            base.ForceFinish();
        }

        private void AddCharacter()
        {
            GameController.Instance.CreateCharacterInScene(characterName, characterPosition, characterRotation, idleEnabled, skinName);

            // The character is looked up by name after creation, which finds it whether it was
            // just created or already in the scene and moved.
            BaseCharacter character = GameController.Instance.GetCharacterByName(characterName);
            // The character is cached only when it was found and a StorageController exists;
            // otherwise it is added to the scene but not put into the cache.
            if (character != null && MonoSingleton<StorageController>.HasInstance)
            {
                MonoSingleton<StorageController>.Instance.AddCharactersInCache(character);
            }
        }

        public override bool ReadXml(XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);

            string name = string.Empty;
            string value = string.Empty;
            try
            {
                // Each Read then walks the action's child nodes, and any node that is not an
                // element is skipped.
                subtree.MoveToContent();
                while (subtree.Read())
                {
                    if (subtree.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    name = subtree.Name;
                    // This step expects each parameter element to hold plain text: Read moves onto
                    // its text node, whose Value is the parameter.
                    subtree.Read();
                    value = subtree.Value;

                    switch (name)
                    {
                        case "name":
                            characterName = value;
                            break;
                        case "x":
                            characterPosition.x = ReadFloat(value);
                            break;
                        case "y":
                            characterPosition.y = ReadFloat(value);
                            break;
                        case "z":
                            characterPosition.z = ReadFloat(value);
                            break;
                        case "rx":
                            characterRotation.x = ReadFloat(value);
                            break;
                        case "ry":
                            characterRotation.y = ReadFloat(value);
                            break;
                        case "rz":
                            characterRotation.z = ReadFloat(value);
                            break;
                        case "idle":
                            // Convert.ToBoolean accepts "true" or "false" in any letter case; any
                            // other text throws, and the catch below turns that into a failed
                            // read.
                            idleEnabled = Convert.ToBoolean(value);
                            break;
                        case "skin":
                            skinName = value;
                            break;
                        case "donotwaitforfinish":
                            DoNotWaitForFinish = Convert.ToBoolean(value);
                            break;
                        default:
                            // An unknown parameter is only logged and does not make the read fail.
                            Debug.LogFormat("Unknown parameter: {0}:{1}", name, value);
                            break;
                    }
                }

                // The read succeeds only with a character name; a position or rotation that is
                // left out stays at zero.
                return !string.IsNullOrEmpty(characterName);
            }
            catch (Exception e)
            {
                // The error log names the last parameter read and its value, which is the one that
                // failed.
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", name, value);
            }

            return false;
        }
    }
}
