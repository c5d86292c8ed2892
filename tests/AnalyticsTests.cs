/*
 * Checks that Analytics fans each event, timed event and error out to every registered provider,
 * both in a real game run and with providers registered on a bare Analytics component.
 * RecordingProvider flattens each call to a string, so tests can compare content and order
 * directly. Its Init answers synchronously, so the aggregate result of InitProviders can be
 * checked right after the call.
 */
using System;
using System.Collections.Generic;
using Cydalor.Core.Analytics;
using UnityEngine;
using Xunit;

/// <summary>
/// Analytics: the game's events reach every provider, and the providers' init results aggregate.
/// </summary>
public class AnalyticsTests
{
    /// <summary>
    /// A provider that records each call and answers init as the test says.
    /// </summary>
    class RecordingProvider : AnalyticsProvider
    {
        /// <summary>
        /// Read by Init, so it must be set before InitProviders runs.
        /// </summary>
        public bool InitSucceeds = true;
        public List<string> Calls = new List<string>();

        public override void Init()
        {
            if (InitSucceeds)
            {
                initSucceededCallback(this);
            }
            else
            {
                initFailedCallback(this);
            }
        }

        public override void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            Calls.Add("event " + eventName + Format(parameters));
        }

        public override void StartTimedEvent(string eventName, Dictionary<string, string> parameters)
        {
            Calls.Add("start " + eventName + Format(parameters));
        }

        public override void EndTimedEvent(string eventName, Dictionary<string, string> parameters)
        {
            Calls.Add("end " + eventName + Format(parameters));
        }

        public override void LogError(string errorText, Exception e)
        {
            Calls.Add("error " + errorText + " " + e.Message);
        }

        /// <summary>
        /// KeyValuePair prints as "[key, value]", so a dictionary becomes " [a, 1],[b, 2]"; null
        /// parameters add nothing.
        /// </summary>
        static string Format(Dictionary<string, string> parameters)
        {
            return parameters == null ? "" : " " + string.Join(",", parameters);
        }
    }

    [Fact]
    public void Analytics_EventsTimedEventsAndErrorsReachEveryProvider()
    {
        // The tutorial text is disabled so starting the game goes straight into the run.
        Game.ToPlayScreen(Game.Values("DisableTutorialText", true));
        RecordingProvider recording = new RecordingProvider();
        // Registered after boot; the expected calls show it still gets the first-launch event as
        // its first call.
        Analytics.Main.RegisterProvider(recording);

        Game.Do("click PlayScreenMenu.StartGame");
        Game.WaitFor(() => Player.Main != null, 3f);
        Game.Do("wait 1");
        Analytics.Main.LogError("Broken", new InvalidOperationException("why"));
        Player.Main.Crash(CrashReason.ForcedCrash);

        Assert.Equal("event GameFirstLaunch", recording.Calls[0]);
        // The start parameters describe a fresh run: from the beginning, no crystals, no previous
        // attempts.
        Assert.Contains("start FromStartToCrashSession [StartingFromBeginning, True],[CrystalCount, 0],[NumOfPlayAttempts, 0]", recording.Calls);
        Assert.Contains("error Broken why", recording.Calls);
        Assert.Contains(recording.Calls, call => call.StartsWith("end FromStartToCrashSession"));
        Assert.Contains(recording.Calls, call => call.StartsWith("event Crashed [Reason, ForcedCrash]"));
        // The game also echoes each analytics call to its log, checked here one call at a time.
        string log = Game.Log.ToString();
        Assert.Contains("Analytics: event GameFirstLaunch", log);
        Assert.Contains("Analytics: timed event started FromStartToCrashSession", log);
        Assert.Contains("Analytics: error Broken (why)", log);
        Assert.Contains("Analytics: timed event ended FromStartToCrashSession", log);
    }

    [Theory]
    [InlineData(new bool[0], "initialized")]
    [InlineData(new[] { true, true }, "initialized")]
    [InlineData(new[] { false, true }, "initialized")]
    [InlineData(new[] { false, false }, "failed")]
    public void Analytics_InitSucceedsWhenAnyProviderDoes(bool[] results, string expected)
    {
        // A bare Analytics component without the boot flow, so only the providers registered below
        // exist.
        Game.Fresh();
        Analytics analytics = new GameObject("Analytics").AddComponent<Analytics>();
        foreach (bool succeeds in results)
        {
            analytics.RegisterProvider(new RecordingProvider() { InitSucceeds = succeeds });
        }
        List<string> calls = new List<string>();
        // Unlike AdManager, zero providers count as initialized; otherwise one success is enough.
        analytics.InitProviders(() => calls.Add("initialized"), () => calls.Add("failed"));
        Assert.Equal(new[] { expected }, calls);
    }

    [Fact]
    public void Analytics_MakeParamsPairsKeysAndValuesAndPadsTheLastKey()
    {
        // Arguments pair up as key and value; an odd count leaves the last key with an empty
        // value.
        Assert.Equal(new Dictionary<string, string>() { { "a", "1" }, { "b", "" } }, Analytics.MakeParams("a", "1", "b"));
        // A repeated key throws ArgumentException instead of overwriting.
        Assert.Throws<ArgumentException>(() => Analytics.MakeParams("a", "1", "a", "2"));
    }
}
