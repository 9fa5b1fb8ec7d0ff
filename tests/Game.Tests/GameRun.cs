using System;
using System.IO;
using System.Linq;
using Play;
using UnityEngine;

namespace Game.Tests
{
    // Each test runs the game as Play joins it, in a fresh engine and its own persistentDataPath.
    public abstract class GameRun : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected GameRun()
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
            Host.Reset();
            Scenes.Register();
        }

        // Loads a scene as the start does and lets it run a while.
        protected static void Start(string scene = "game", int frames = 60)
        {
            Application.LoadLevel(scene);
            Program.Frames(frames);
        }

        // Lines as the player types them into Play: its verbs, or the game's debug console.
        protected static void Play(params string[] lines)
        {
            foreach (var line in lines)
            {
                Program.Run(line);
                Host.Frame();
            }
        }

        protected static T Get<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().First();
        }

        public void Dispose()
        {
            Host.Reset();
        }
    }
}
