// Stand-in for the Unity engine's static services (stubs/): time, log, saved preferences, resources,
// the device (network, keys, screen). Members marked "Host" are the host example's, not the engine's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1f;

        /// <summary>Scaled; the physics step's length during a step.</summary>
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = time = realtimeSinceStartup = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print("log: " + message);
        public static void LogWarning(object message) => Engine.Print("warning: " + message);
        public static void LogError(object message) => Engine.Print("error: " + message);

        /// <summary>Nothing is drawn.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }
    }

    /// <summary>Ints by key for the process; Save writes them to the host's file.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private static string file;

        public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();

        public static void Save()
        {
            if (file != null)
            {
                File.WriteAllLines(file, ints.Select(p => p.Key + "=" + p.Value));
            }
        }

        /// <summary>Host: keeps the preferences in this file and reads what an earlier run saved there.</summary>
        public static void UseFile(string path)
        {
            file = path;
            ints.Clear();
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                int split = line.LastIndexOf('=');
                ints[line.Substring(0, split)] = int.Parse(line.Substring(split + 1));
            }
        }
    }

    public static class Resources
    {
        /// <summary>Every file of Resources/path beside the game, in name order, named without extension.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            return (Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0])
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) })
                .OfType<T>().ToArray();
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>Whether the machine has a network interface up; Host: settable.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkInterface.GetIsNetworkAvailable()
            ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        /// <summary>Quitting saves the preferences.</summary>
        public static void Quit() => PlayerPrefs.Save();
    }

    public enum KeyCode
    {
        Space = 32,
        W = 119
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);

        /// <summary>Space presses the Jump button.</summary>
        public static bool GetButton(string buttonName) => buttonName == "Jump" && held.Contains(KeyCode.Space);

        /// <summary>Host: holds or releases a key.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        internal static void Reset() => held.Clear();
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
