/*
 * Remembers, per character name, which action files were added with caching, so they can be loaded
 * again into that character's MainCharacterAI after its actions are cleared.
 * MainCharacterAI.AddActionStage feeds the pool when its cache flag is set, and RestoreFromCache
 * calls ReplayActions each time default actions are reloaded.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.AI;

namespace Assets.Scripts.AI
{
    /// <summary>
    /// represents list of actions characters can perform.  Actions are pulled from xml configs
    /// </summary>
    public class AIActions
    {
        /// <summary>
        /// Maps a character name to its cached action file names, kept in the order they were first
        /// added, with each name appearing once.
        /// </summary>
        public Dictionary<string, List<string>> ActionsPool = new Dictionary<string, List<string>>();

        public AIActions()
        {
        }

        /// <summary>
        /// adds an action to character actions pool
        /// </summary>
        /// <param name="characterName">Character name.</param>
        /// <param name="fileName">File name.</param> // must be full action name together with chapter id ex. AliceActions_1/ 2
        public void AddActionsToPool(string characterName, string fileName)
        {
            // create a dictionary for this character if it doesn't exist
            if (!ActionsPool.ContainsKey(characterName))
            {
                ActionsPool.Add(characterName, new List<string>());
            }

            // add file to action pool without duplicates
            if (!ActionsPool[characterName].Contains(fileName))
            {
                ActionsPool[characterName].Add(fileName);
            }
        }

        /// <summary>
        /// Characters with nothing cached are ignored. Replaying passes cache as false, so the
        /// replayed files are not registered again.
        /// </summary>
        public void ReplayActions(string characterName)
        {
            // is character has stored actions
            if (ActionsPool.ContainsKey(characterName))
            {
                MainCharacterAI mainCharacterAI = MonoSingleton<GameController>.Instance.GetCharacterByName(characterName).CharacterAI;
                if (mainCharacterAI == null)
                {
                    return;
                }

                // re-add all actions
                foreach (var action in ActionsPool[characterName])
                {
                    mainCharacterAI.AddActionStage(action, false);
                }
            }
        }
    }

}
