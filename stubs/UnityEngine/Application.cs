// Stand-in for Unity's Application: an Android player whose persistent folder the host sets;
// OpenURL logs what it was given, Quit ends the player loop.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string persistentDataPath
        {
            get
            {
                System.IO.Directory.CreateDirectory(Player.PersistentDataPath);
                return Player.PersistentDataPath;
            }
        }

        public static RuntimePlatform platform
        {
            // Always Android in this stub, unlike Unity, which reports the platform it really runs
            // on.
            get { return RuntimePlatform.Android; }
        }

        /// <summary>
        /// This is settable and defaults to English, unlike Unity's read-only device language.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Player.RequestQuit();
        }

        internal static void Write(string message, string stackTrace, LogType type)
        {
            Console.WriteLine("[" + type + "] " + message);
            LogCallback handlers = logMessageReceived;
            if (handlers != null)
            {
                handlers(message, stackTrace, type);
            }
        }

        internal static void ClearLogHandlers()
        {
            logMessageReceived = null;
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public enum SystemLanguage
    {
        English = 10
    }
}
