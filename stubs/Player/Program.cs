// The engine's player (stand-in): starts the game-server stand-in on 127.0.0.1, boots the game and
// runs the frame loop in real time, reading commands from standard input (see the README).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;

static class Program
{
    static int Main(string[] args)
    {
        // Unlike Unity's player, whose persistent data path is fixed for each app, saves go to the
        // first argument or to a new temporary folder.
        var dataPath = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        using (var server = GameServer.Start(0))
        {
            var lines = new BlockingCollection<string>();
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
            var clock = Stopwatch.StartNew();
            var frames = 0L;
            Action frame = () =>
            {
                UnityEngine.EngineLoop.Step(Session.FrameSeconds);
                frames++;
                var ahead = frames * Session.FrameSeconds - clock.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            };
            var session = new Session(server.BaseAddress, dataPath, seconds => { for (var t = 0f; t < seconds; t += Session.FrameSeconds) frame(); });
            while (!UnityEngine.Application.QuitRequested)
            {
                if (lines.TryTake(out var line, 0)) { if (!session.Run(line)) break; }
                else if (lines.IsCompleted) break;
                else frame();
            }
        }
        return 0;
    }
}
