/*
 * Keeps the player's progress JSON in memory and mirrors it to an encrypted "data.json" in the
 * app's persistent data folder. The file is read once and cached; every save replaces the cache
 * and rewrites the whole file.
 */
using SimpleJSON;
using System.IO;
using System.Text;
using System;
using UnityEngine;
using EncryptStringSample;

public class LocalStorage
{
    public bool DontEncryptLocalSaves
    {
        get
        {
            return MonoSingleton<Assets.Scripts.Server.Server>.Instance.DontEncryptLocalSaves;
        }
    }

    public JSONClass CachedUserProgress { get; private set; }

    public JSONClass GetLocalSaves()
    {
        // A null result is not kept as a value, so a missing or unreadable file is read again on
        // the next call.
        if (CachedUserProgress == null)
            CachedUserProgress = ReadLocalSaves();

        return CachedUserProgress;
    }

    public void SaveUserProgress(JSONClass userProgress)
    {
        CachedUserProgress = userProgress;
        WriteLocalSaves(CachedUserProgress.ToString());
    }

    /// <summary>
    /// Converts by printing the object and parsing the text back as SimpleJSON, then saves it like
    /// any JSONClass.
    /// </summary>
    public void SaveUserProgress(JSONObject obj)
    {
        JSONClass data = JSONNode.Parse(obj.ToString()).AsObject;
        SaveUserProgress(data);
    }

    private JSONClass ReadLocalSaves()
    {
        // A JSONArray is not a JSONClass, so its AsObject gives null when the file is missing or
        // cannot be decrypted or parsed.
        JSONNode node = new JSONArray();

        if (File.Exists(Application.persistentDataPath + "/" + "data.json"))
        {
            string data = Encoding.UTF8.GetString(File.ReadAllBytes(Application.persistentDataPath + "/" + "data.json"));
            // Decryption and parsing share one try, so either failure only logs and leaves the
            // default node.
            try
            {
                data = StringCipher.Decrypt(data, "LOCAL_SAVES_KEY_PLACEHOLDER");
                node = JSONNode.Parse(data);
            }
            catch (Exception)
            {
                UnityEngine.Debug.LogError("Cant decrypt saves!");
            }
        }

        return node.AsObject;
    }

    public void WriteLocalSaves(string data)
    {
        // The text is encrypted with the same key used in ReadLocalSaves, then stored as UTF-8
        // bytes.
        data = StringCipher.Encrypt(data, "LOCAL_SAVES_KEY_PLACEHOLDER");
        WriteLocalSaves(Encoding.UTF8.GetBytes(data));
    }

    private void WriteLocalSaves(byte[] bytes)
    {
        // Empty data never reaches disk, so the previous file stays.
        if (bytes.Length < 1)
        {
            return;
        }

        if (string.IsNullOrEmpty(Application.persistentDataPath))
        {
            Debug.LogError("APP PERS DATAPATH IS NULL OR EMPTY");
        }
        // File.Create truncates any existing file, so each save replaces the whole contents.
        using (var file = File.Create(Application.persistentDataPath + "/" + "data.json"))
        {
            file.Write(bytes, 0, bytes.Length);
            file.Flush();
            file.Close();
        }
    }
}
