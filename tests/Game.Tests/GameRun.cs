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
        SceneManager.LoadScene(scene);
        Player.Step();
    }

    public bool RunUntil(Func<bool> condition, int maxFrames = 3000)
    {
        return Player.RunUntil(condition, maxFrames);
    }

    public void Dispose()
    {
        // A request still on its way (a posted save) would reach the next run's server.
        System.Threading.SpinWait.SpinUntil(() => UnityEngine.Networking.WebRequests.Pending == 0, 5000);
        Player.Reset();
    }
}
