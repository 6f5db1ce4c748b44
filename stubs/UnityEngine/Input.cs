// Stand-in for the Unity engine: the input device, which the host sets each frame, and the
// player preferences, kept in a small file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public enum KeyCode {
        Return, Escape, Space, P, A, D, W, UpArrow, LeftArrow, RightArrow, Menu, Mouse0
    }

    public static class Input {
        private static HashSet<KeyCode> _held = new HashSet<KeyCode>(), _last = new HashSet<KeyCode>();

        public static int touchCount { get; private set; }
        public static Vector3 acceleration { get; private set; }

        /// <summary>What the device holds from now on (stand-in only); Mouse0 is the left button.</summary>
        public static void Set(IEnumerable<KeyCode> held, int touches, Vector3 tilt) {
            _held = new HashSet<KeyCode>(held);
            touchCount = touches;
            acceleration = tilt;
        }

        internal static void EndFrame() => _last = new HashSet<KeyCode>(_held);

        public static bool GetKey(KeyCode key) => _held.Contains(key);

        /// <summary>Down this frame and not the last.</summary>
        public static bool GetKeyDown(KeyCode key) => _held.Contains(key) && !_last.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    }

    public static class PlayerPrefs {
        /// <summary>The file that keeps the values: PLAYERPREFS_FILE, or playerprefs.txt in the working folder.</summary>
        public static string FilePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";

        private static Dictionary<string, int> Read() => !File.Exists(FilePath) ? new Dictionary<string, int>() :
            File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));

        public static bool HasKey(string key) => Read().ContainsKey(key);

        public static int GetInt(string key) => Read().TryGetValue(key, out int v) ? v : 0;

        public static void SetInt(string key, int value) {
            Dictionary<string, int> values = Read();
            values[key] = value;
            File.WriteAllLines(FilePath, values.Select(p => $"{p.Key}={p.Value}"));
        }
    }
}
