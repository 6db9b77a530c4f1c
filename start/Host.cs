/*
 * Sets up what the player provides before the first scene loads: the Resources folder beside
 * the game, the persistent-data folder, the scenes' contents, the loopback server stand-in
 * (on the port of GeneralSettings.serverBaseUrl, or GAME_SERVER_PORT when several runs share the
 * machine) to which the host map sends the hosts the scripts name, and the Facebook friends: the
 * server data's friends.json unless GAME_FB_FRIENDS names a file.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Start
{
    public static class Host
    {
        private static readonly string[] MappedHosts = { "m.facebook.com", "www.google.com", "analytics.example" };

        public static LoopbackServer Server { get; private set; }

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

        /// <summary>The server's data folder: GAME_SERVER_DATA, or ServerData beside the start.</summary>
        public static string DefaultServerDataPath()
        {
            string path = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
            return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "ServerData") : path;
        }

        public static void Setup(string persistentDataPath = null, string serverDataPath = null)
        {
            Player.Reset();
            Player.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
            Player.PersistentDataPath = persistentDataPath ?? DefaultPersistentDataPath();
            Directory.CreateDirectory(Player.PersistentDataPath);
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_FB_FRIENDS")))
            {
                Environment.SetEnvironmentVariable("GAME_FB_FRIENDS", Path.Combine(DefaultServerDataPath(), "friends.json"));
            }
            var serverUrl = new Uri(ResourceManager.GetGeneralSettings().serverBaseUrl);
            string portSetting = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            int port = string.IsNullOrEmpty(portSetting) ? serverUrl.Port : int.Parse(portSetting);
            string dataFolder = serverDataPath ?? DefaultServerDataPath();
            if (Server == null)
            {
                Server = new LoopbackServer(port, dataFolder);
            }
            Server.DataFolder = dataFolder;
            Server.Clear();
            WebRequests.HostMap[serverUrl.Host + ":" + serverUrl.Port] = "127.0.0.1:" + port;
            foreach (string host in MappedHosts)
            {
                WebRequests.HostMap[host] = "127.0.0.1:" + port;
            }
            Scenes.Register();
        }

        public static void Stop()
        {
            if (Server != null)
            {
                Server.Dispose();
                Server = null;
            }
        }
    }
}
