using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Cydalor.Core;
using Cydalor.Core.UI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's game anew in this process and plays it through the example's commands.
/// </summary>
public static class Game
{
    /// <summary>
    /// The engine's log (standard error) since the last Start.
    /// </summary>
    public static StringWriter Log = new StringWriter();

    public static string DataPath;

    /// <summary>
    /// A fresh engine, a fresh saved-data folder holding the given player values, then Boot.
    /// </summary>
    public static void Start(Dictionary<string, object> saved = null, string dataPath = null)
    {
        Fresh(saved, dataPath);
        Scenes.Register();
        Prefabs.Register();
        Host.LoadLevel("Boot");
    }

    /// <summary>
    /// A fresh engine with no scene, and a fresh saved-data folder holding the given player values.
    /// </summary>
    public static void Fresh(Dictionary<string, object> saved = null, string dataPath = null)
    {
        // Host.Reset drops the objects without OnDisable/OnDestroy, which would leave the last
        // game's handlers on the global events: destroy them the engine's way first.
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            if (go.transform.parent == null)
            {
                UnityEngine.Object.Destroy(go);
            }
        }
        Host.Step(0f);
        Host.Reset();
        // The boot's services, as a fresh process has none.
        CoreContext.Instance.UnregisterService<UnlockablesService>();
        CoreContext.Instance.UnregisterService<PowerupService>();
        CoreContext.Instance.UnregisterService<PlayerLevelService>();
        AppFlow.initializedApp = false;
        CollectibleItem.CollectedItems.Clear();
        PlayServices.GamesClient.SignOut();
        PlayServices.GamesClient.UnlockedAchievements.Clear();
        PlayServices.GamesClient.Scores.Clear();
        PlayServices.Billing.SetAnswerForTests(false);
        PlayServices.Device.IsMusicActive = false;
        Prime31.EtceteraAndroid.AnswerAlert("Cancel");
        DarkTonic.MasterAudio.MasterAudio.UnmuteEverything();
        // The rewarded-video singleton of a fresh process, without the last game's handlers.
        typeof(GoogleMobileAds.Api.RewardBasedVideoAd).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(CrystalSpawnPoint).GetField("lastSpawnDistance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);

        if (dataPath == null && DataPath != null && Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Host.PersistentDataPath = DataPath;
        PlayerConfig.Load();
        if (saved != null)
        {
            foreach (KeyValuePair<string, object> pair in saved)
            {
                PlayerConfig.Set(pair.Key, pair.Value);
            }
        }

        Log = new StringWriter();
        Console.SetError(Log);
    }

    public static Dictionary<string, object> Values(params object[] pairs)
    {
        Dictionary<string, object> saved = new Dictionary<string, object>();
        for (int i = 0; i < pairs.Length; i += 2)
        {
            saved[(string)pairs[i]] = pairs[i + 1];
        }
        return saved;
    }

    /// <summary>
    /// Start, then wait for the play menu.
    /// </summary>
    public static void ToPlayScreen(Dictionary<string, object> saved = null)
    {
        Start(saved);
        WaitFor(() => Visible<PlayScreenMenu>(), 10f);
    }

    /// <summary>
    /// The play menu's Play button, without the tutorial, up to a live player with input on.
    /// </summary>
    public static void ToRun(Dictionary<string, object> saved = null)
    {
        saved = saved ?? new Dictionary<string, object>();
        saved["DisableTutorialText"] = true;
        ToPlayScreen(saved);
        Do("click PlayScreenMenu.StartGame");
        WaitFor(() => Player.Main != null && PlayerController.Main.IsInputEnabled() && Player.Main.GetVelocity() != Vector3.zero, 5f);
    }

    /// <summary>
    /// Runs a typed command; a game exception thrown during its frames, or a command that cannot
    /// act (no such active button, no alert open), fails the test.
    /// </summary>
    public static string Do(string command)
    {
        string reply = Commands.Execute(command);
        CheckLog();
        Assert.False(reply.StartsWith("No ") || reply.EndsWith("is disabled."), command + ": " + reply);
        return reply;
    }

    static void CheckLog()
    {
        // The engine logs an exception thrown by a message, a coroutine or a frame and goes on.
        string log = "\n" + Log.ToString();
        int error = log.IndexOf("\nException");
        Assert.True(error < 0, error < 0 ? null : log.Substring(error, Math.Min(1500, log.Length - error)));
    }

    /// <summary>
    /// Frames of 1/60 s until the condition holds; fails after maxSeconds.
    /// </summary>
    public static void WaitFor(Func<bool> condition, float maxSeconds)
    {
        for (float t = 0f; t < maxSeconds && !condition(); t += Commands.FrameTime)
        {
            Commands.Frame();
            CheckLog();
        }
        Assert.True(condition(), "Still waiting after " + maxSeconds + " s.\n" + Commands.Show());
    }

    /// <summary>
    /// Holds right in short taps, leaning forward without overleaning, for the time given.
    /// </summary>
    public static void Drive(float seconds, Func<bool> until = null)
    {
        for (float t = 0f; t < seconds && (until == null || !until()); t += 0.25f)
        {
            Player player = Player.Main;
            bool lean = player != null && player.GetTiltBlend() < 0.4f;
            Do(lean ? "hold right 0.2" : "wait 0.25");
        }
    }

    public static T Menu<T>() where T : UIMenu
    {
        return UIManager.Main.GetMenu<T>();
    }

    public static bool Visible<T>() where T : UIMenu
    {
        // A menu is registered once the UIManager has started.
        T menu = UnityEngine.Object.FindObjectOfType<T>();
        try
        {
            return menu != null && menu.IsVisible() && Menu<T>() == menu;
        }
        catch (KeyNotFoundException)
        {
            return false;
        }
    }

    public static T Saved<T>(string key)
    {
        return PlayerConfig.Get<T>(key, default(T));
    }
}
