// Part of the stand-in for the Unity engine: the host API (scenes, prefabs, resources, frames, input, app pause).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>What Application.persistentDataPath answers (the folder is created when read).</summary>
        public static string PersistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");

        /// <summary>The builder creates the scene's objects; Awake/OnEnable wait until it returns.</summary>
        public static void RegisterScene(string name, Action build) { Engine.RegisterScene(name, build); }

        /// <summary>A root that belongs to no scene: it and its children are never woken, updated or found; its clones are.</summary>
        public static GameObject NewPrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isPrefab = true;
            return go;
        }

        /// <summary>What Resources.Load(path) returns.</summary>
        public static void RegisterResource(string path, Object asset) { Engine.resources[path] = asset; }

        /// <summary>A silent clip of that name and length (Unity's clips are assets with a read-only length).</summary>
        public static AudioClip NewAudioClip(string name, float length) { return new AudioClip { name = name, length = length }; }

        /// <summary>Loads the level now, as Application.LoadLevel does at the end of a frame.</summary>
        public static void LoadLevel(string name) { Engine.LoadLevelNow(name); }

        /// <summary>Runs one frame of the given length in unscaled seconds.</summary>
        public static void Step(float deltaTime) { Engine.Step(deltaTime); }

        /// <summary>The fingers down from the next frame on; a lifted finger is reported once as Ended.</summary>
        public static void SetTouches(params Touch[] touches) { Input.pendingTouches = (Touch[])(touches ?? new Touch[0]).Clone(); }

        public static void SetMouse(Vector3 position, bool leftButtonDown)
        {
            Input.pendingMouse = position;
            Input.pendingMouseDown = leftButtonDown;
        }

        /// <summary>Input.GetKeyDown is true on the first frame after the key goes down.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) Input.pendingKeys.Add(key);
            else Input.pendingKeys.Remove(key);
        }

        /// <summary>The app goes to the background (true) or comes back: OnApplicationFocus and OnApplicationPause to every live behaviour.</summary>
        public static void SetApplicationPaused(bool paused)
        {
            Engine.SendToAll("OnApplicationFocus", !paused);
            Engine.SendToAll("OnApplicationPause", paused);
        }

        /// <summary>Drops every object, prefab, scene and resource registration and zeroes time and input.</summary>
        public static void Reset()
        {
            Engine.Reset();
            QuitRequested = false;
        }
    }
}
