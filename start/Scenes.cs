/*
 * What each scene holds: the components Unity's scenes would carry, made when the scene loads,
 * and each scene's UI root (UIMainController) with its windows, read from the window prefabs in
 * Resources/UI/Windows.
 */
using UnityEngine;

namespace Start
{
    public static class Scenes
    {
        private static readonly string[] GameStartWindows =
        {
            "StartScreen", "SceneLoadingScreen", "BundlesLoadingScreen", "BackForFb", "QuitGame"
        };

        public static void Register()
        {
            Player.RegisterScene("GameStart", BuildGameStart);
        }

        private static void BuildGameStart()
        {
            Add<Assets.Scripts.Server.Server>("Server");
            Add<SceneLoader>("SceneLoader");
            Add<Entry>("Entry");
            Add<LogsReporter>("LogsReporter");
            Add<AnalyticsController>("AnalyticsController");
            Add<AppsFlyerAnalytics>("AppsFlyerAnalytics");
            Add<RemoteNotifications>("RemoteNotifications");
            Add<CheatTool>("CheatTool");
            BuildUIRoot(GameStartWindows);
        }

        private static T Add<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        /// <summary>The scene's UI root: every listed window is a child object named after it.</summary>
        private static UIMainController BuildUIRoot(string[] windows)
        {
            var root = new GameObject("UIRoot");
            root.AddComponent<RectTransform>();
            root.AddComponent<Canvas>();
            var controller = root.AddComponent<UIMainController>();
            controller.windowsRoot = root.transform;
            foreach (string window in windows)
            {
                var prefab = Resources.Load<GameObject>("UI/Windows/" + window);
                GameObject copy = Object.Instantiate(prefab, root.transform, false);
                copy.name = window;
            }
            return controller;
        }
    }
}
