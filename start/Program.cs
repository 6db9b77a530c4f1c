/*
 * The start: the host's part, what Unity's player does for this game. It sets the resources and
 * persistent-data folders, registers what each scene holds, loads GameStart and runs the player
 * loop until the game quits or input ends. Each line on standard input is a tap, as Unity's event
 * system would deliver it (see Taps).
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Start
{
    public static class Program
    {
        // Frames the game runs after a tap before the next one is taken.
        private const int SettleFrames = 100;

        public static int Main(string[] args)
        {
            Host.Setup();
            SceneManager.LoadScene("GameStart");

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            int idle = 0;
            while (!Player.HasQuit)
            {
                Player.Step();
                if (Player.HasQuit)
                {
                    break;
                }
                if (WebRequests.Pending > 0)
                {
                    Thread.Sleep(1);
                    idle = 0;
                    continue;
                }
                if (++idle < SettleFrames)
                {
                    continue;
                }
                string tap;
                if (lines.TryTake(out tap))
                {
                    Taps.Apply(tap);
                    idle = 0;
                }
                else if (lines.IsCompleted)
                {
                    Application.Quit();
                }
                else
                {
                    // Waiting for input: the loop runs at the pace of its clock.
                    Thread.Sleep((int)(Player.FrameStep * 1000));
                }
            }
            Host.Stop();
            return 0;
        }
    }
}
