// Part of the stand-in for the Unity engine: Time, Input (fed by the host), Screen, Application, SystemInfo, Debug and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>Scaled time (time, deltaTime, fixed steps) stops at timeScale 0; realtimeSinceStartup advances by the unscaled step.</summary>
    public static class Time
    {
        public static float time { get { return (float)(Engine.inFixed ? Engine.fixedTime : Engine.time); } }
        public static float deltaTime { get { return Engine.inFixed ? Engine.fixedDeltaTime : Engine.deltaTime; } }
        public static float fixedDeltaTime { get { return Engine.fixedDeltaTime; } }
        public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
        public static float realtimeSinceStartup { get { return (float)Engine.unscaledTime; } }
        public static int frameCount { get { return Engine.frameCount; } }
    }

    /// <summary>
    /// Only Ended and Canceled are named. Unity's Began, Moved and Stationary take the values 0 to
    /// 2.
    /// </summary>
    public enum TouchPhase { Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        /// <summary>
        /// Both have no setter and read 0. Unity reports 1 for each when the device does not
        /// measure pressure.
        /// </summary>
        public float pressure { get; }
        public float maximumPossiblePressure { get; }
    }

    /// <summary>The host's input, taken at the start of each frame. As on a phone, the first touch also drives the mouse.</summary>
    public static class Input
    {
        internal static Touch[] pendingTouches = new Touch[0];
        internal static Vector3 pendingMouse;
        internal static bool pendingMouseDown;
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static Touch[] sTouches = new Touch[0];
        static Vector3 sMouse;
        static bool sLeft, sLeftBefore;
        static HashSet<KeyCode> sKeys = new HashSet<KeyCode>(), sKeysBefore = new HashSet<KeyCode>();

        internal static void BeginFrame()
        {
            List<Touch> touches = new List<Touch>(pendingTouches);
            foreach (Touch p in sTouches)
            {
                if (p.phase != TouchPhase.Ended && !touches.Exists(t => t.fingerId == p.fingerId))
                {
                    Touch lifted = p;
                    lifted.phase = TouchPhase.Ended;
                    touches.Add(lifted);
                }
            }
            sTouches = touches.ToArray();

            sLeftBefore = sLeft;
            bool fingerDown = sTouches.Length > 0 && sTouches[0].phase != TouchPhase.Ended;
            sLeft = pendingMouseDown || fingerDown;
            sMouse = sTouches.Length > 0 ? (Vector3)sTouches[0].position : pendingMouse;
            sKeysBefore = sKeys;
            sKeys = new HashSet<KeyCode>(pendingKeys);
        }

        internal static void Reset()
        {
            pendingTouches = sTouches = new Touch[0];
            pendingMouse = sMouse = Vector3.zero;
            pendingMouseDown = sLeft = sLeftBefore = false;
            pendingKeys.Clear();
            sKeys = new HashSet<KeyCode>();
            sKeysBefore = new HashSet<KeyCode>();
        }

        public static int touchCount { get { return sTouches.Length; } }
        public static Touch[] touches { get { return (Touch[])sTouches.Clone(); } }
        public static Touch GetTouch(int index) { return sTouches[index]; }

        public static Vector3 mousePosition { get { return sMouse; } }
        /// <summary>
        /// Only button 0 is ever down. Unity also reports the right and middle buttons as 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && sLeft; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && sLeft && !sLeftBefore; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !sLeft && sLeftBefore; }

        public static bool GetKey(KeyCode key) { return sKeys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return sKeys.Contains(key) && !sKeysBefore.Contains(key); }

        public static bool anyKeyDown
        {
            get
            {
                foreach (KeyCode key in sKeys)
                {
                    if (!sKeysBefore.Contains(key)) return true;
                }
                return GetMouseButtonDown(0);
            }
        }

        /// <summary>The host has no scroll wheel: every axis rests at 0.</summary>
        public static float GetAxis(string axisName) { return 0f; }
    }

    public static class Screen
    {
        public static int width { get { return Engine.screenWidth; } }
        public static int height { get { return Engine.screenHeight; } }
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public static class Application
    {
        /// <summary>The game's target.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static string loadedLevelName { get { return Engine.levelName; } }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Host.PersistentDataPath);
                return Host.PersistentDataPath;
            }
        }

        /// <summary>Loads the level at the end of the frame.</summary>
        public static void LoadLevel(string name) { Engine.RequestLevel(name); }

        public static void Quit()
        {
            // The program keeps running: this only logs and sets a flag for the host, while
            // Unity's Quit shuts the player down.
            Debug.Log("Application.Quit");
            Host.QuitRequested = true;
        }
    }

    public static class SystemInfo
    {
        /// <summary>A hash of this machine's and user's names.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    /// <summary>The engine's log: standard error.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    public enum TextAnchor { MiddleLeft = 3, MiddleCenter = 4, LowerLeft = 6 }

    public enum KeyCode
    {
        Escape = 27, Comma = 44, Period = 46, C = 99, D = 100, I = 105, T = 116,
        RightArrow = 275, LeftArrow = 276, RightShift = 303, LeftShift = 304
    }
}
