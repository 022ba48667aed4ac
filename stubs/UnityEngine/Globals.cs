// Stand-in for the Unity engine: time, screen, application, input and PlayerPrefs.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, with a fixed default; in Unity the screen width is read-only and reports
        /// the real window.
        /// </summary>
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;
    }

    public static class Application
    {
        public static bool isEditor { get; set; }

        public static string loadedLevelName { get; internal set; }

        // Loads the scene at the end of the frame.
        public static void LoadLevel(string name)
        {
            Engine._pendingLoad = name;
        }
    }

    public enum KeyCode
    {
        Return, Escape, Space, Delete, Insert, Home, End, PageUp, PageDown,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public enum TouchPhase
    {
        Began, Moved, Stationary, Ended, Canceled
    }

    public struct Touch
    {
        public int fingerId { get; internal set; }

        public Vector2 position { get; internal set; }

        public TouchPhase phase { get; internal set; }
    }

    public struct AccelerationEvent
    {
        public Vector3 acceleration { get; internal set; }
    }

    // A key pressed by the host is down and up for one frame; a lifted finger ends after one frame.
    public static class Input
    {
        static HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        static List<Touch> _touches = new List<Touch>();
        static List<AccelerationEvent> _accelerations = new List<AccelerationEvent>();

        public static int touchCount { get { return _touches.Count; } }

        public static int accelerationEventCount { get { return _accelerations.Count; } }

        public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key); }

        /// <summary>
        /// Here this is true in the same frame as GetKeyDown; Unity reports it only in the frame
        /// the key is released.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return _keys.Contains(key); }

        public static Touch GetTouch(int index) { return _touches[index]; }

        public static AccelerationEvent GetAccelerationEvent(int index) { return _accelerations[index]; }

        public static void PressKey(KeyCode key)
        {
            _keys.Add(key);
        }

        public static void PutFinger(int fingerId, Vector2 position)
        {
            int index = _touches.FindIndex(t => t.fingerId == fingerId);
            var touch = new Touch { fingerId = fingerId, position = position, phase = index < 0 ? TouchPhase.Began : TouchPhase.Moved };
            if (index < 0)
            {
                _touches.Add(touch);
            }
            else
            {
                _touches[index] = touch;
            }
        }

        public static void LiftFinger(int fingerId)
        {
            int index = _touches.FindIndex(t => t.fingerId == fingerId);
            if (index >= 0)
            {
                _touches[index] = new Touch { fingerId = fingerId, position = _touches[index].position, phase = TouchPhase.Ended };
            }
        }

        public static void AddAccelerationEvent(Vector3 acceleration)
        {
            _accelerations.Add(new AccelerationEvent { acceleration = acceleration });
        }

        internal static void EndFrame()
        {
            _keys.Clear();
            _accelerations.Clear();
            _touches = _touches.Where(t => t.phase != TouchPhase.Ended)
                .Select(t => new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary }).ToList();
        }
    }

    // Kept as "key=value" lines in the file that FilePath names.
    public static class PlayerPrefs
    {
        static Dictionary<string, int> _values;
        static string _loadedFrom;

        public static string FilePath { get; set; } = "PlayerPrefs.txt";

        static Dictionary<string, int> Values
        {
            get
            {
                if (_values == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _values = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
                        : new Dictionary<string, int>();
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(pair => pair.Key + "=" + pair.Value));
        }
    }
}
