// Stand-in for the Unity engine: time, input, application, screen, logging, saved preferences,
// random numbers, render settings, resources and scene management.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        A,
        R,
        S,
        Space
    }

    /// <summary>
    /// What the host set for the current frame.
    /// </summary>
    public static class Input
    {
        internal static bool mouseDown;
        internal static bool pendingMouse;
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 can report a press, while Unity also reports the other mouse buttons.
            return button == 0 && mouseDown;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }

        /// <summary>
        /// Reads the same set as GetKeyDown, whereas in Unity GetKey stays true on every frame the
        /// key is held and GetKeyDown only on the frame it goes down.
        /// </summary>
        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; } = ".";
        public static int targetFrameRate { get; set; }
        public static string identifier { get; } = "com.example.floorislava";

        public static void OpenURL(string url)
        {
            // Only prints the address, where Unity opens it in the system's browser.
            Console.WriteLine("[open url] " + url);
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    /// <summary>
    /// Integers kept in a file under persistentDataPath, so they survive a restart.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static string loadedFrom;
        private static Dictionary<string, int> values = new Dictionary<string, int>();

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static void Load()
        {
            if (loadedFrom == FilePath)
            {
                return;
            }
            loadedFrom = FilePath;
            values = File.Exists(FilePath)
                ? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                : new Dictionary<string, int>();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            Load();
            return values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Load();
            values[key] = value;
            File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0, so each run gives the same sequence until InitState is called, while
        /// Unity seeds randomly at startup.
        /// </summary>
        private static System.Random generator = new System.Random(0);

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>
        /// max is excluded.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max is never returned, unlike Unity's float Range,
            // which includes max.
            return min + (float)generator.NextDouble() * (max - min);
        }
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; }
    }

    public static class Resources
    {
        /// <summary>
        /// The assets the host registered under this path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Engine.resources.TryGetValue(path, out var list) ? list.OfType<T>().ToArray() : new T[0];
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>
        /// The scene loads at the start of the next frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene };
        }
    }
}
