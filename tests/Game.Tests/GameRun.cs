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
        /// <summary>
        /// A fresh folder for each test instance, so one test's saves never reach another.
        /// </summary>
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected GameRun()
        {
            // The game's save folder is handed over through this variable.
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
            Host.Reset();
            Scenes.Register();
            // the game's statics as a new process has them (the device rating, the tutorial's unsaved mode, the store
            // delegate that the shop sets once)
            RenderManager.ComputeLevel = 0;
            Pref.DontSave = false;
            Platform.Buy = null;
            // and what the tutorial switches while it runs
            BuildingManager.Limit = null;
            CubeSelector.EnableClick = CubeSelector.EnableHold = true;
            CubeSelector.FixedPosition = false;
        }

        // Loads a scene as the start does and lets it run a while.
        protected static void Start(string scene = "game", int frames = 60)
        {
            Application.LoadLevel(scene);
            Program.Frames(frames);
        }

        // Quits the game as the player does and starts it again on the same saves.
        protected static void Restart(string scene = "game")
        {
            // Quits before the reset; DataPath stays the same, so the saves carry over to the new
            // start.
            Application.Quit();
            Host.Reset();
            Scenes.Register();
            Start(scene);
        }

        // Lines as the player types them into Play: its verbs, or the game's debug console.
        protected static void Play(params string[] lines)
        {
            foreach (var line in lines)
            {
                Program.Run(line);
                // One frame after each line lets its effect show before the next line runs.
                Host.Frame();
            }
        }

        protected static T Get<T>() where T : UnityEngine.Object
        {
            // LINQ's First throws when no object of the type exists.
            return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().First();
        }

        // Whether the player sees the object at that path end (as Play's click finds it).
        protected static bool Shown(string path)
        {
            return Program.Find(path) != null;
        }

        // The text of the active label at that path end ("Parent/Label").
        protected static string Text(string path)
        {
            // Matching "/" + path keeps "Label" from matching "MyLabel"; an object with no parent
            // never matches.
            return Get<UILabel>(l => PathOf(l.transform).EndsWith("/" + path)).text;
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        protected static T Get<T>(Func<T, bool> match) where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().First(match);
        }

        // Moves the dates the game stored in Pref under these keys back by some days, as if saved that long ago.
        protected static void DaysBack(int days, params string[] keys)
        {
            foreach (var key in keys)
            {
                // Reads the stored date, subtracts the days and writes it back under the same key.
                Pref.SetObj(key, Pref.GetObj<DateTime>(key).AddDays(-days));
            }
        }

        public void Dispose()
        {
            Host.Reset();
        }
    }
}
