/*
 * Drives one character's idle behaviour from XML action files. Stages read by ReadActionStages are
 * stored as templates in AvailableActions keyed by name, and a weighted random pick copies one
 * into ActionQueue, whose head is the running stage. Update re-evaluates every template's
 * conditions about once a second and advances the queue head every frame. The one-shot sets (start
 * of game, return from match-3) set _ClearAfterRun, so after one stage finishes, or when no
 * template's conditions pass, the character falls back to the chapter's default file plus any
 * files replayed from the GameController cache.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

using Assets.Scripts.Cutscene;
using Assets.Scripts.Quests;

/// <summary>
/// Main class of character "AI", responsible for all character "business" logic.  
/// </summary>
public class MainCharacterAI : MonoBehaviour
{

    /// <summary>
    /// Folder name passed to AssetBundlesLoader when looking up every action XML file.
    /// </summary>
    private const string CONFIG_PATH = "CharacterActions";

    // predefined actions files

    private const string ACTIONS_DEFAULT = "DefaultIdle";

    private const string ACTIONS_START_GAME = "AliceOnStartGame";

    private const string ACTIONS_AFTER_MATCH3 = "AliceOnReturnFromMatch3";

    //------------------------------------------------------

    public bool MainCharacter;
    /// <summary>
    /// Gates queue processing in Update. StartIdle sets it, Finish clears it, and Pause(false) sets
    /// it again.
    /// </summary>
    public bool AiIsRunning;
    public bool IsPaused;

    public string characterName;
    public string currentActionName;

    /// <summary>
    /// Templates keyed by stage name. Only the first stage with a given name is kept, and only
    /// Duplicate copies of these ever enter the queue through the random pick.
    /// </summary>
    public Dictionary<string, ActionStage> AvailableActions = new Dictionary<string, ActionStage>();

    /// <summary>
    /// Index 0 is the current stage. Stages are removed from the front only after they report
    /// IsFinished.
    /// </summary>
    public List<ActionStage> ActionQueue = new List<ActionStage>();

    public bool IsEnabled = true;

    private ActionStage _previousStage;

    /// <summary>
    /// Accumulates frame time so the condition check runs when it passes one second, then restarts
    /// from zero.
    /// </summary>
    private float _conditionTimer;
    /// <summary>
    /// When true, the loaded actions are a one-shot set that gets replaced by the defaults as soon
    /// as it runs out.
    /// </summary>
    private bool _ClearAfterRun;

    /// <summary>
    /// Gets the current action.
    /// </summary>
    /// <returns>The current action.</returns>
    public ActionStage GetCurrentAction()
    {
        // Returns null on an empty queue, so callers must check before using the result.
        if (ActionQueue.Count == 0)
        {
            return null;
        }

        return ActionQueue[0];
    }

    public void Start()
    {
        if (!IsEnabled)
        {
            return;
        }

        // Only the main character reacts to the previous scene, and only a return from
        // "Match3Scene" chooses a special set; all other cases load nothing here.
        if (MainCharacter)
        {
            switch (MonoSingleton<SceneLoader>.Instance.LastSceneName)
            {
                case "Match3Scene":
                    {
                        LoadAfterMatch3Actions();
                        break;
                    }
            }
        }
    }

    public void RestoreFromCache()
    {
        // Does nothing when the GameController or its pool is missing, so defaults still load
        // without cached files.
        if (MonoSingleton<GameController>.Instance && MonoSingleton<GameController>.Instance.Actions != null)
        {
            MonoSingleton<GameController>.Instance.Actions.ReplayActions(characterName);
        }
    }

    //загрузка дефолтних анімацій в текому чаптері та саме їх місце якщо у чаптері нема окрема анімація
    public bool LoadDefaultActions()
    {
        // Runs ClearActions before loading, so any queued stage is stopped and all templates are
        // dropped. The file name joins the character name, the default suffix and the chapter id:
        // a character "Hero" in chapter "3" loads "HeroDefaultIdle_3". The return value reports
        // only whether that default file loaded, not whether any cached files were replayed.
        ClearActions();

        string chapterId = MonoSingleton<QuestSystem>.Instance.CurrentChaperId;

        string actionStageName = characterName + ACTIONS_DEFAULT +"_" + chapterId;

        var result = AddActionStage(actionStageName);

        // restore triggered actions
        RestoreFromCache();

        // Cleared after loading, so the default set repeats instead of reloading itself.
        _ClearAfterRun = false;

        StartIdle();

        return result;
    }

    public void LoadStartGameActions()
    {
        ClearActions();

        // If the start-game file is missing or unreadable, the chapter defaults are loaded
        // instead, and those do not clear after running.
        bool res = AddActionStage(ACTIONS_START_GAME);
        if (!res)
        {
            LoadDefaultActions();
            return;
        }

        _ClearAfterRun = true;
        StartIdle();
    }

    public void LoadAfterMatch3Actions()
    {
        ClearActions();

        // The result is ignored here: if the file fails to load, AvailableActions stays empty and
        // the next pick from the queue loads the defaults.
        AddActionStage(ACTIONS_AFTER_MATCH3);

        _ClearAfterRun = true;

        StartIdle();
    }
    
    void ClearActions()
    {
        AvailableActions.Clear();
        // Finish also sets AiIsRunning to false, so every loader calls StartIdle afterwards.
        Finish();
    }

    /// <summary>
    /// Forces the AI to start.
    /// </summary>

    public void StartIdle()
    {
        AiIsRunning = true;
    }

    /// <summary>
    /// Forces the AI to stop and wipe data, as well as forcing the current action to end.
    /// </summary>

    public void Finish()
    {
        // Only running stages are stopped; the others are simply dropped along with the queue.
        if (ActionQueue.Count > 0)
        {
            for (int i = 0; i < ActionQueue.Count; i++)
            {
                if (ActionQueue[i].IsRunning)
                {
                    ActionQueue[i].Stop();
                }
            }
            ActionQueue.Clear();
        }

        AiIsRunning = false;
    }

    /// <summary>
    /// Forces the AI to check for new actions.  
    /// This should be added to the controlling UI object, so it will always be processed, even if active GameObject is makred invisible, but still active.
    /// </summary>

    public void Update()
    {
        if (!IsEnabled)
        {
            return;
        }

        if (ActionQueue.Count != 0)
        {
            currentActionName = ActionQueue[0].Name;
        }
        else
        {
            currentActionName = string.Empty;
        }

        _conditionTimer += Time.deltaTime;

        // Every template's UpdateConditions is called on each check, without stopping at the first
        // one that returns true, so all of them are refreshed each time.
        if (_conditionTimer > 1F)
        {
            bool anyActionAvailable = false;

            foreach (KeyValuePair<string, ActionStage> kp in AvailableActions)
            {
                if (kp.Value.UpdateConditions())
                {
                    anyActionAvailable = true;
                }
            }

            // A one-shot set with no template whose conditions pass is replaced by the defaults
            // without waiting for the queue.
            if (_ClearAfterRun && (!anyActionAvailable))
            {
                LoadDefaultActions();
            }

            _conditionTimer = 0F;
        }

        if (AiIsRunning && !IsPaused)
        {
            // An empty queue triggers a weighted random pick; processing resumes on the next
            // frame.
            var action = GetCurrentAction();
            if (action == null)
            {
                GetNextAction();
                return;
            }

            // if it's running, update it
            if (action.IsRunning)
            {
                action.Update();
                return;
            }
            else if (action.IsFinished && ActionQueue.Count > 0)
            {
                // The finished head is dropped. For a one-shot set this also swaps in the
                // defaults, which clears the rest of the queue.
                ActionQueue.RemoveAt(0);
                if (_ClearAfterRun)
                {
                    LoadDefaultActions();
                }
            }

            // if it's not started, start it; else ignore it
            if (!action.IsRunning)
            {
                action.Start();
            }
        }
    }

    public void Pause(bool status)
    {
        // Pausing stops per-frame processing in Update, but the condition check above keeps
        // running.
        IsPaused = status;

        // if paused and running - stop the current action
        if (status && ActionQueue.Count > 0)
        {
            // Every queued stage is forced to finish, whether or not it is running.
            for (int i = 0; i < ActionQueue.Count; i++)
            {
                ActionQueue[i].ForceFinish();


            }

            // clear action states
            ClearActions();

            ActionQueue.Clear();
        }

        if (!IsPaused)
        {
            AiIsRunning = true;
        }
    }

    public void Enable(bool status)
    {
        IsEnabled = status;

        // Disabling empties the queue but keeps the templates and AiIsRunning, so re-enabling
        // resumes with a fresh random pick.
        if (!status && ActionQueue.Count > 0)
        {
            for (int i = 0; i < ActionQueue.Count; i++)
            {
                if (ActionQueue[i].IsRunning)
                {
                    ActionQueue[i].Stop();
                }
            }
            ActionQueue.Clear();
        }
    }

    private void GetNextAction()
    {
        if (ActionQueue.Count == 0)
        {
            AddRandomActionToQueue();
        }

        // Starts the head only if it is not already running, so calling this while a stage is in
        // progress changes nothing.
        if (ActionQueue.Count > 0 && !GetCurrentAction().IsRunning)
        {
            ActionQueue[0].Start();
        }
    }

    private void AddRandomActionToQueue()
    {
        // add "default" action
        if (AvailableActions.Count == 0)
        {
            // return error if default action not found
            if (!LoadDefaultActions())
            {
                return;
            }
        }

        System.Random random = new System.Random();
        var possibleActions = new List<string>();

        // search for actions with weight
        foreach (KeyValuePair<string, ActionStage> val in AvailableActions)
        {
            // Weight 0, which includes a missing weight attribute, means the stage can only run
            // when queued directly, never by random pick.
            if (val.Value.Weight < 1)
            {
                continue;
            }
                        
            // Each key is listed once per point of weight, so the chance of picking it is
            // proportional to its weight: with A at 3 and B at 1 the list holds four entries and A
            // is picked 3 times in 4.
            for (int j = 0; j < val.Value.Weight; j++)
            {
                possibleActions.Add(val.Key);
            }
        }

        if (possibleActions.Count == 0)
        {
            return;
        }

        // get a random action from the queue
        int index = random.Next(possibleActions.Count);

        // add a copy of the current action to the end of the queue
        ActionQueue.Add(AvailableActions[possibleActions[index]].Duplicate());
    }

    /// <summary>
    /// Removes only the template; stages already in the queue stay there.
    /// </summary>
    public void RemoveActionsStage(string name)
    {
        if (AvailableActions.ContainsKey(name))
        {
            AvailableActions.Remove(name);
        }
    }

    public void AddBuildingActionStage(BuildingActionData buildingActionData)
    {

        // Building stages are read from a file named after the building and carry its data. They
        // go straight into the queue rather than into AvailableActions, and the head is started at
        // once.
        List<ActionStage> actions = ReadActionStages(buildingActionData.Name, buildingActionData);

        if (actions == null)
        {
            return;
        }

        foreach (var action in actions)
        {
            ActionQueue.Add(action);
            
        }
        GetNextAction();
    }

    
    
    public bool AddActionStage(string path, bool cache = false)
    {
        // A missing or unreadable file returns false and leaves AvailableActions unchanged.
        List<ActionStage> actions = ReadActionStages(path);
        if (actions == null)
        {
            return false;
        }

        foreach (var action in actions)
        {
            var name = action.Name;
            if (AvailableActions.ContainsKey(name) == false)
            {
                AvailableActions.Add(name, action);
            }
        }

        // Caching records the file path in the GameController pool, so RestoreFromCache can load
        // it again after the defaults reload.
        if (cache)
        {
            MonoSingleton<GameController>.Instance.Actions.AddActionsToPool(characterName, path);
        }

        return true;
    }

    private List<ActionStage> ReadActionStages(string path, BuildingActionData buActData = null)
    {
        // Returns null when no asset is found, which callers treat as a load failure.
        var xmlAsset = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset(CONFIG_PATH, path);

        if (xmlAsset == null)
        {
            Debug.LogFormat("Problem loading XML {0}", path);
            return null;
        }
        MemoryStream stream = new MemoryStream(xmlAsset.bytes);
        XmlReader xmlReader = XmlReader.Create(stream);

        var actions = new List<ActionStage>();
        try
        {
            xmlReader.MoveToContent();

            // Every "stage" element in the document is read, whatever its depth.
            while (xmlReader.ReadToFollowing("stage"))
            {
                string name = xmlReader.GetAttribute("name");
                // A missing attribute converts to 0, while a non-numeric value throws, which makes
                // the whole file fail and return null.
                int weight = Convert.ToInt32(xmlReader.GetAttribute("weight"));

                // normalize weight values
                if (weight < 1)
                {
                    weight = 0;
                }
                if (weight > 10)
                {
                    weight = 10;
                }

                var actionStage = new ActionStage();
                
                actionStage.BaseWeight = weight;
                
                if (buActData != null) 
                {
                    actionStage.BActionData = buActData;
                }

                // The sub-reader is limited to this stage's element, so ReadXML cannot read past
                // it.
                var xmlReaderSub = xmlReader.ReadSubtree();

                // Stages whose ReadXML returns false are dropped silently, and the rest of the
                // file is still read.
                if (actionStage.ReadXML(xmlReaderSub,null,name))
                {
                    // set character as the owner of the stage
                    actionStage.Owner = ActionStage.StageType.Character;
                    actions.Add(actionStage);
                }
            }
        }
        catch (Exception argE)
        {
            Debug.LogError(argE.Message);
            return null;
        }
        finally
        {
            // Runs on both success and failure, so the reader is always closed.
            xmlReader.Close();
        }

        return actions;
    }
}
