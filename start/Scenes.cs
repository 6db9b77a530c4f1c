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

        private static readonly string[] GardenWindows =
        {
            "GameUI", "SceneLoadingScreen", "BundlesLoadingScreen", "GetMoreLives", "BankPopup", "BuyBooster",
            "RewardedVideo", "Journal", "MagicBox", "CustomizeBuilding", "GameFUE", "RateUs", "FollowUs",
            "LivesPopup", "CharacterDialogue", "PetRewardPopup", "ChallengeProgressPopup", "SpecialOfferPopup",
            "Match3/UI/TasksForLevel", "Match3Start", "QuitGame", "BackForFb", "GameInfo", "WaitBackground",
            "BoosterUnlocked"
        };

        private static readonly string[] Match3Windows =
        {
            "Match3UI", "SceneLoadingScreen", "Match3/UI/TaskPanel", "Match3/UI/SeqLevelTasks", "Match3Alice",
            "Match3PopupsRoot", "BuyBooster", "BankPopup", "GetMoreLives", "QuitGame", "GameInfo", "BoosterUnlocked"
        };

        public static void Register()
        {
            Player.RegisterScene("GameStart", BuildGameStart);
            Player.RegisterScene("GardenScene", BuildGardenScene);
            Player.RegisterScene("Match3Scene", BuildMatch3Scene);
        }

        private static void BuildGameStart()
        {
            Add<Assets.Scripts.Server.Server>("Server");
            Add<SceneLoader>("SceneLoader");
            Add<Entry>("Entry");
            Add<LogsReporter>("LogsReporter");
            Add<AnalyticsController>("AnalyticsController").gameObject.AddComponent<AppsFlyerAnalytics>();
            Add<RemoteNotifications>("RemoteNotifications");
            Add<CheatTool>("CheatTool");
            BuildUIRoot(GameStartWindows);
        }

        /// <summary>The garden: its camera, the game's controllers, and the UI with the loading screen still up.</summary>
        private static void BuildGardenScene()
        {
            Camera camera = Add<Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.orthographic = true;
            camera.gameObject.AddComponent<CameraController>();
            Add<Assets.Scripts.Quests.QuestSystem>("QuestSystem");
            Add<Assets.Scripts.Cutscene.ActionManager>("ActionManager");
            Add<GameController>("GameController");
            BuildUIRoot(GardenWindows).transform.Find("SceneLoadingScreen").gameObject.SetActive(true);
        }

        /// <summary>The match-3 board (its prefab carries the board's assistants) and the match-3 UI.</summary>
        private static void BuildMatch3Scene()
        {
            Camera camera = Add<Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.orthographic = true;
            GameObject board = Object.Instantiate(Resources.Load<GameObject>("Match3/Match3Board"));
            board.name = "Match3";
            BuildUIRoot(Match3Windows);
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
                string path = window.Contains("/") ? window : "UI/Windows/" + window;
                GameObject copy = Object.Instantiate(Resources.Load<GameObject>(path), root.transform, false);
                copy.name = path.Substring(path.LastIndexOf('/') + 1);
            }
            return controller;
        }
    }
}
