/*
 * Decides at start which save the game plays: the local one (LocalStorage's data.json) or the one
 * last posted to the server. The save with the later Progress.SaveTime wins, the local one on a tie
 * or when the server cannot be reached. A winning server save is written over the local one; a
 * local save newer than the server's is posted to it. Either way the winner is left in
 * LocalStorage.CachedUserProgress, which StorageController.ReadAll reads, and the callback runs
 * (with true when the server's save was taken).
 */
using System;
using SimpleJSON;
using UnityEngine;

public class SavesResolverNew
{
    public void ResolveSavesOnStart(Action<bool> onResolved)
    {
        GlobalStorageController storage = GlobalStorageController.Instance;
        JSONClass localSave = storage.LocalStorage.GetLocalSaves();

        storage.ServerStorage.GetSave((reached, serverSave) =>
        {
            bool serverWins = serverSave != null && (localSave == null || GetSaveTime(serverSave) > GetSaveTime(localSave));
            if (serverWins)
            {
                Debug.Log("Saves resolved: the server save is newer");
                storage.LocalStorage.SaveUserProgress(serverSave);
            }
            else
            {
                Debug.LogFormat("Saves resolved: the local save is kept ({0})", localSave == null ? "none" : "time " + GetSaveTime(localSave));
                if (reached && localSave != null && (serverSave == null || GetSaveTime(localSave) > GetSaveTime(serverSave)))
                {
                    JSONObject upload = new JSONObject();
                    foreach (var pair in localSave)
                    {
                        var field = (System.Collections.Generic.KeyValuePair<string, JSONNode>)pair;
                        upload.AddField(field.Key, (object)field.Value);
                    }
                    storage.ServerStorage.PostSave(upload);
                }
            }

            onResolved(serverWins);
        });
    }

    private static int GetSaveTime(JSONClass save)
    {
        return save["Progress"]["SaveTime"].AsInt;
    }
}
