/*
 * Sets up what the player provides before the first scene loads: the Resources folder beside
 * the game, the persistent-data folder and the scenes' contents.
 */
using System;
using System.IO;
using UnityEngine;

namespace Start
{
    public static class Host
    {
        /// <summary>The save folder: GAME_PERSISTENT_DATA, or a folder under the user's local data.</summary>
        public static string DefaultPersistentDataPath()
        {
            string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "garden-match3");
            }
            return path;
        }

        public static void Setup(string persistentDataPath = null)
        {
            Player.Reset();
            Player.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
            Player.PersistentDataPath = persistentDataPath ?? DefaultPersistentDataPath();
            Directory.CreateDirectory(Player.PersistentDataPath);
            Scenes.Register();
        }

        public static void Stop()
        {
        }
    }
}
