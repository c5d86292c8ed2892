/*
 * Drives the core framework pieces directly, mostly without a running game: service registration
 * through CoreContext, the dispatcher shared by a GameObject's CoreBehaviours, EventDispatcher
 * delivery, UIManager and UIMenu callbacks, tween transitions, Config lookups, PlayerConfig
 * persistence and ActionQueue flushing. Game.Fresh resets shared state before any test that
 * touches the context, menus or saved values. Host.Step runs a frame so that Unity's deferred
 * Destroy and component start-up take effect. ProbeService, ProbeMenu, AbsentMenu and Ping are
 * minimal types used only as probes.
 */
using System.Collections.Generic;
using System.IO;
using Cydalor.Core;
using Cydalor.Core.Async;
using Cydalor.Core.Event;
using Cydalor.Core.UI;
using Cydalor.Core.Utility;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The framework's rules, called directly: services, per-object data, events, menus, config, saved
/// player values and the action queue.
/// </summary>
public class FrameworkRuleTests
{
    public class ProbeService : Service<ProbeService>
    {
    }

    public class ProbeMenu : UIMenu
    {
        public int Shown;

        /// <summary>
        /// Called by the menu on each show; the count shows how often it ran.
        /// </summary>
        void OnMenuShow()
        {
            Shown++;
        }
    }

    /// <summary>
    /// Never added to a GameObject, so UIManager has no instance of it.
    /// </summary>
    public class AbsentMenu : UIMenu
    {
    }

    class Ping
    {
        public int Value;
    }

    [Fact]
    public void Services_UnknownOrDuplicateThrowsDeactivateUnregistersAndDestroys()
    {
        Game.Fresh();
        CoreContext context = CoreContext.Instance;
        // Looking up an unregistered service throws, with a message starting with the error key.
        ApplicationException missing = Assert.Throws<ApplicationException>(() => context.GetService<ProbeService>());
        Assert.StartsWith("Services.ServiceNotRegistered", missing.Message);

        ProbeService first = ProbeService.Create();
        first.Activate();
        Assert.Same(first, context.GetService<ProbeService>());
        // A second instance of the same service type cannot be activated while the first is
        // registered.
        ApplicationException twice = Assert.Throws<ApplicationException>(() => ProbeService.Create().Activate());
        Assert.StartsWith("Services.ServiceAlreadyRegistered", twice.Message);

        // Deactivate removes the registration at once; the object goes only after a frame, when
        // Unity's == against null reports it destroyed.
        first.Deactivate();
        Assert.Throws<ApplicationException>(() => context.GetService<ProbeService>());
        Host.Step(0f);
        Assert.True(first == null);
    }

    [Fact]
    public void ObjectData_SharedByTheObjectsBehavioursAndDroppedWithTheLastOne()
    {
        Game.Fresh();
        GameObject go = new GameObject("Holder");
        CoreBehaviour first = go.AddComponent<CoreBehaviour>();
        CoreBehaviour second = go.AddComponent<CoreBehaviour>();
        // Both behaviours on one GameObject get the same dispatcher; another GameObject gets its
        // own.
        EventDispatcher dispatcher = first.GetEventDispatcher();
        Assert.Same(dispatcher, second.GetEventDispatcher());
        Assert.NotSame(dispatcher, new GameObject("Other").AddComponent<CoreBehaviour>().GetEventDispatcher());

        // Destroy takes effect at the frame step; while one behaviour remains, the data stays.
        Object.Destroy(first);
        Host.Step(0f);
        Assert.Same(dispatcher, second.GetEventDispatcher());
        Object.Destroy(second);
        Host.Step(0f);
        // Once the last behaviour is gone, a new behaviour on the same GameObject starts with new
        // data.
        Assert.NotSame(dispatcher, go.AddComponent<CoreBehaviour>().GetEventDispatcher());
    }

    [Fact]
    public void EventDispatcher_DeliversByTypeInOrderAndHandlesChangesDuringDelivery()
    {
        EventDispatcher dispatcher = new EventDispatcher();
        List<string> heard = new List<string>();
        EventHandle<Ping> late = null;
        EventHandle<Ping> first = dispatcher.Subscribe<Ping>(p => heard.Add("first " + p.Value));
        dispatcher.Subscribe<Ping>(p =>
        {
            heard.Add("second " + p.Value);
            // A handler subscribed during delivery of Ping 1 is not called for that Ping, only
            // from the next one.
            late = late ?? dispatcher.Subscribe<Ping>(q => heard.Add("late " + q.Value));
        });
        dispatcher.Subscribe<string>(s => heard.Add("text " + s));

        dispatcher.DispatchEvent(new Ping() { Value = 1 });
        // The first handler misses Ping 2, and unsubscribing null is accepted without error.
        dispatcher.Unsubscribe(first);
        dispatcher.Unsubscribe<Ping>(null);
        dispatcher.DispatchEvent(new Ping() { Value = 2 });
        // Delivery is by the event's type, so the string handler never sees a Ping and the Ping
        // handlers never see the string.
        dispatcher.DispatchEvent("hi");
        Assert.Equal(new[] { "first 1", "second 1", "second 2", "late 2", "text hi" }, heard);
    }

    [Fact]
    public void UIManager_ShowAndHideCallBackFirstThenOneShotOpenedAndClosed()
    {
        Game.Fresh();
        ProbeMenu menu = new GameObject("Probe").AddComponent<ProbeMenu>();
        UIManager manager = new GameObject("UI").AddComponent<UIManager>();
        // The frame step runs the manager's start-up, which hides the menu it finds.
        Host.Step(0f);
        Assert.False(menu.gameObject.activeSelf);
        // Showing a menu type with no instance throws ArgumentException.
        Assert.Throws<System.ArgumentException>(() => manager.ShowMenu<AbsentMenu>());

        List<string> calls = new List<string>();
        menu.OnOpened += () => calls.Add("opened");
        menu.OnClosed += () => calls.Add("closed");
        // The show callback runs before OnOpened.
        manager.ShowMenu<ProbeMenu>(() => calls.Add("shown"));
        Assert.True(menu.IsVisible() && menu.gameObject.activeSelf);
        // Showing a menu that is already visible still runs the callback but fires no second
        // OnOpened.
        manager.ShowMenu<ProbeMenu>(() => calls.Add("shown again"));
        manager.HideMenu<ProbeMenu>(() => calls.Add("hidden"));
        Assert.False(menu.gameObject.activeSelf);
        // OnOpened and OnClosed fire only for the first show and hide; later calls run only their
        // callbacks.
        manager.ShowMenu<ProbeMenu>(() => calls.Add("shown"));
        manager.HideMenu<ProbeMenu>(() => calls.Add("hidden"));
        Assert.Equal(new[] { "shown", "opened", "shown again", "hidden", "closed", "shown", "hidden" }, calls);
    }

    [Fact]
    public void UIMenu_StartingHiddenShowsOnFirstShow()
    {
        Game.Fresh();
        ProbeMenu menu = new GameObject("Probe").AddComponent<ProbeMenu>();
        // A menu not yet shown starts hidden; the first Show makes it visible and calls OnMenuShow
        // once.
        Assert.False(menu.IsVisible());
        menu.Show();
        Assert.True(menu.IsVisible());
        Assert.Equal(1, menu.Shown);
    }

    [Fact]
    public void TweenTransition_StopCancelsTheRunningTween()
    {
        Game.Fresh();
        GameObject panel = new GameObject("Panel");
        TweenTransitionEffect effect = new TweenTransitionEffect() { tween = new Tween() { Duration = 1f, MovePosition = true, LocalPosition = new Vector3(10f, 0f, 0f) } };
        effect.Play(panel, UITransitionDirection.In);
        // Halfway through the one-second move the tween is stopped; another second leaves the
        // panel where Stop left it.
        Host.Step(0.5f);
        effect.Stop(panel);
        Vector3 stopped = panel.transform.localPosition;
        Host.Step(1f);
        Assert.Equal(stopped, panel.transform.localPosition);
    }

    [Fact]
    public void Config_DottedKeysNestedObjectsArraysAndDefaults()
    {
        Config config = new Config(JObject.Parse("{ \"A\": { \"B\": { \"C\": 3 }, \"N\": null, \"List\": [ { \"Id\": \"x\" }, { \"Id\": \"y\" } ], \"Names\": [\"p\", \"q\"] }, \"Flag\": true }"));
        // Dotted keys walk nested objects, so "A.B.C" reaches 3.
        Assert.Equal(3, config.Get<int>("A.B.C"));
        // A nested object can be read as a Config and queried again, with the number converting to
        // float.
        Assert.Equal(3f, config.Get<Config>("A.B").Get<float>("C"));
        Assert.Equal("y", config.Get<Config[]>("A.List")[1].Get<string>("Id"));
        Assert.Equal(new[] { "p", "q" }, config.Get<string[]>("A.Names"));
        Assert.True(config.Get<bool>("Flag"));
        // The default comes back for a missing key, for a null value, and for a path that runs
        // through a non-object such as the boolean "Flag".
        Assert.Equal(7, config.Get("A.Missing", 7));
        Assert.Equal("d", config.Get("A.N", "d"));
        Assert.Equal(5, config.Get("Flag.Deeper", 5));
        Assert.Null(config.Get<Config[]>("A.Nothing", null));
    }

    [Fact]
    public void PlayerConfig_SavedToThePlayersFileAndReadBackOnLoad()
    {
        Game.Fresh();
        string file = Path.Combine(Game.DataPath, "PlayerConfig.json");
        int loads = 0;
        System.Action counted = () => loads++;
        PlayerConfig.LoadComplete += counted;
        PlayerConfig.Set("Score", 42);
        // Set writes the player's file at once.
        Assert.Contains("\"Score\": 42", File.ReadAllText(file));

        Host.PersistentDataPath = Path.Combine(Game.DataPath, "other");
        Directory.CreateDirectory(Host.PersistentDataPath);
        // Loading from another persistent data path finds no saved Score, so the default 0 comes
        // back.
        PlayerConfig.Load();
        Assert.Equal(0, PlayerConfig.Get("Score", 0));
        Host.PersistentDataPath = Game.DataPath;
        PlayerConfig.Load();
        PlayerConfig.LoadComplete -= counted;
        Assert.Equal(42, PlayerConfig.Get<int>("Score"));
        // LoadComplete fired once for each of the two loads.
        Assert.Equal(2, loads);
    }

    [Fact]
    public void ActionQueue_RunsInOrderOnFlushAndWorkQueuedByAnActionWaitsForTheNext()
    {
        IActionQueue queue = new Cydalor.Core.Async.ActionQueue();
        List<int> ran = new List<int>();
        queue.QueueAction(() => ran.Add(1));
        // The second action queues a third while the queue is being flushed.
        queue.QueueAction(() => { ran.Add(2); queue.QueueAction(() => ran.Add(3)); });
        Assert.Empty(ran);
        queue.Flush();
        // The first flush runs only what was queued before it started.
        Assert.Equal(new[] { 1, 2 }, ran);
        queue.Flush();
        // The third action runs on the next flush, and only once across the two.
        queue.Flush();
        Assert.Equal(new[] { 1, 2, 3 }, ran);
    }
}
