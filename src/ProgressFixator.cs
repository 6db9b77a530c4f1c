/*
 * Applies one-time progress repairs listed in game settings. Each fix id not yet stored in the
 * player's progress has its XML loaded as cutscene action stages. Every stage whose conditions all
 * hold has its actions force-finished, and the id is then recorded so the fix never runs again.
 */
using System;
using Assets.Scripts.Core;
using Cutscene = Assets.Scripts.Cutscene;

public class ProgressFixator
{
    /// <summary>
    /// Returns true when at least one fix was newly processed this call.
    /// </summary>
    public bool ApplyFixes()
    {
        bool chapterIsFixed = false;

        var gameSettings = ResourceManager.GetGameSettings();
        foreach(var fixId in gameSettings.GetProgressFixes())
        {
            if (!IsFixApplied(fixId))
            {
                // A fix whose XML is missing or fails to parse yields null, and the stages are
                // skipped.
                var fixActions = ReadFixActions(fixId);
                if (fixActions != null)
                    fixActions.ForEach(x => ProcessActionStage(x));

                // The id is recorded even when no stages ran, so a fix that failed to load is not
                // tried again.
                ApplyFixToProgress(fixId);
                chapterIsFixed = true;
            }
        }

        return chapterIsFixed;
    }

    private void ProcessActionStage(Cutscene.ActionStage stage)
    {
        // Conditions are updated before they are checked, so the check sees the current game
        // state.
        stage.Conditions.ForEach(x => x.Update());

        // TrueForAll on an empty list gives true, so a stage with no conditions always
        // force-finishes its actions.
        if (stage.Conditions.TrueForAll(x => x.GetState()))
            stage.ActionQueue.ForEach(x => x.ForceFinish());
    }

    private System.Collections.Generic.List<Cutscene.ActionStage> ReadFixActions(string path)
    {
        // Reads the asset from the "ProgressFixes" settings folder under the fix id.
        var textAsset = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset("ProgressFixes", path);

        if (!textAsset)
        {
            UnityEngine.Debug.LogFormat("Problem loading XML {0}", path);
            return null;
        }

        var stream = new System.IO.MemoryStream(textAsset.bytes);
        var reader = System.Xml.XmlReader.Create(stream);
        var queue = new System.Collections.Generic.List<Cutscene.ActionStage>();

        try
        {
            reader.MoveToContent();

            // Each stage element is read through its own subtree with its name attribute; only
            // stages whose ReadXML returns true are kept.
            while (reader.ReadToFollowing("stage"))
            {
                string name = reader.GetAttribute("name");
                Cutscene.ActionStage actionStage = new Cutscene.ActionStage();
                var subTree = reader.ReadSubtree();

                if (actionStage.ReadXML(subTree, null, name))
                    queue.Add(actionStage);
            }
        }
        catch(Exception e)
        {
            UnityEngine.Debug.LogError(e.Message);
            return null;
        }
        finally
        {
            reader.Close();
        }

        return queue;
    }

    private bool IsFixApplied(string fixId)
    {
        return MonoSingleton<StorageController>.Instance.Progress.ProgressFixes.Contains(fixId);
    }

    private void ApplyFixToProgress(string fixId)
    {
        // The guard keeps the list free of duplicate ids.
        if (!MonoSingleton<StorageController>.Instance.Progress.ProgressFixes.Contains(fixId))
            MonoSingleton<StorageController>.Instance.Progress.ProgressFixes.Add(fixId);
    }
}
