using System;
using System.IO;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Runs the game as the start program joins it, in a fresh save folder.</summary>
public sealed class GameRun : IDisposable
{
    public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    public GameRun(string scene = "GameStart", string serverData = null)
    {
        Launch(scene, serverData);
    }

    /// <summary>The next start of the game on the same save folder, as a new process.</summary>
    public void Restart()
    {
        Launch("GameStart", null);
    }

    private void Launch(string scene, string serverData)
    {
        NewProcess();
        Host.Setup(SaveFolder, serverData);
        SceneManager.LoadScene(scene);
        Player.Step();
    }

    /// <summary>
    /// What a new process of the start has: the game's statics (the cached local save, the asset
    /// cache, the login handlers of earlier runs' objects, the Facebook sign-in, a run of levels
    /// that an earlier run set but never loaded) start empty, and a
    /// save still on its way to the server has landed. The random sequence starts from one seed, so
    /// that a run's boards repeat.
    /// </summary>
    private static void NewProcess()
    {
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
        System.Threading.SpinWait.SpinUntil(() => UnityEngine.Networking.WebRequests.Pending == 0, 5000);
        typeof(GlobalStorageController).GetField("_instance", flags).SetValue(null, null);
        ((System.Collections.IDictionary)typeof(ResourceManager).GetField("_cache", flags).GetValue(null)).Clear();
        typeof(FacebookActions).GetField("OnFbLogin", flags).SetValue(null, null);
        Facebook.Unity.FB.LogOut();
        Match3Engine.LevelLoadController.SetLevelSequence(Match3Engine.LevelSequenceMod.None, new int[0], 0);
        UnityEngine.Random.InitState(1);
    }

    /// <summary>Presses Play on the start screen (or the start button this tap names) and runs until the game has started.</summary>
    public void StartGame(string tap = "SceneLoader StartGame")
    {
        Taps.Apply(tap);
        Assert.True(RunUntil(() => GameController.Instance != null && GameController.Instance.GameStarted, 5000));
    }

    /// <summary>The garden is up once its loading screen (which waits on the loopback server) is gone.</summary>
    public static bool GardenReady()
    {
        return SceneManager.GetActiveScene().name == "GardenScene" && GameController.HasInstance && GameController.Instance.GameStarted
            && !UIMainController.Instance.GetWindow("SceneLoadingScreen").IsWindowVisible();
    }

    public bool RunUntil(Func<bool> condition, int maxFrames = 3000)
    {
        return Player.RunUntil(condition, maxFrames);
    }

    public void Dispose()
    {
        // A request still on its way (a save posted at quit) must land before the next run clears the server.
        System.Threading.SpinWait.SpinUntil(() => UnityEngine.Networking.WebRequests.Pending == 0, 5000);
        Player.Reset();
    }
}
