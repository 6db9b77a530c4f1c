using System;
using System.IO;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Runs the game as the start program joins it, in a fresh save folder.</summary>
public sealed class GameRun : IDisposable
{
    public readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    public GameRun(string scene = "GameStart", string serverData = null)
    {
        Host.Setup(SaveFolder, serverData);
        // The game keeps the loaded save in a static for the life of the process: each run is a new process.
        typeof(GlobalStorageController).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        SceneManager.LoadScene(scene);
        Player.Step();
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
