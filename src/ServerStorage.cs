/*
 * The server side of the save storage: posts each save (StorageController's version 2 JSON) to
 * the game server as "saves.post", and fetches the last posted one with "saves.get".
 */
using System;
using Assets.Scripts.Server;
using SimpleJSON;
using UnityEngine;

public class ServerStorage
{
    public void PostSave(JSONObject save)
    {
        if (!Server.HasInstance)
        {
            Debug.LogWarning("No server: the save is kept locally only");
            return;
        }
        Server.Instance.RequestWithAuth("saves.post", save);
    }

    /// <summary>
    /// The callback gets true and the server's save (null when it has none), or false and null when
    /// the server could not be asked.
    /// </summary>
    public void GetSave(Action<bool, JSONClass> callback)
    {
        if (!Server.HasInstance)
        {
            callback(false, null);
            return;
        }
        Server.Instance.RequestWithAuth("saves.get", null, (response, error) =>
        {
            if (!string.IsNullOrEmpty(error))
            {
                Debug.LogWarningFormat("Server save not read: {0}", error);
                callback(false, null);
                return;
            }
            JSONNode save = Server.ParseData(response);
            callback(true, save == null ? null : save.AsObject);
        });
    }
}
