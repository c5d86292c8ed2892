/*
 * Covers the game's rules by calling them directly, with saved values seeded through Game.Fresh or
 * a live scene reached through Game.ToPlayScreen or Game.ToRun. Level progress is driven by
 * dispatching events on CoreContext's dispatcher and listening for the events it raises back. The
 * level tests build LevelGroups from block paths under Prefabs.BlockRoot and load the same blocks
 * through Resources to compare identity. The panner and Player tests act on the running scene and
 * observe its objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cydalor.Core;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's own rules, called directly: powerup stock, player levels, the goal ladder, the
/// inventory, when a view ad is due, how muting adds up, level groups and panning, and the tilt.
/// </summary>
public class GameRuleTests
{
    [Fact]
    public void PowerupService_StockPerTypeKeptInTheSavedValues()
    {
        Game.Fresh();
        PowerupService service = PowerupService.Create();
        // 3 added and 1 removed leaves 2; a type never touched reads 0.
        service.AddPowerups(PowerupType.HighJump, 3);
        service.RemovePowerups(PowerupType.HighJump, 1);
        service.AddPowerups(PowerupType.HeadStart, 1);
        Assert.Equal(2, service.GetPowerupQuantity(PowerupType.HighJump));
        Assert.Equal(0, service.GetPowerupQuantity(PowerupType.Multiplier));
        // Reloading the saved values keeps both counts, so the stock lives in PlayerConfig.
        PlayerConfig.Load();
        Assert.Equal(2, service.GetPowerupQuantity(PowerupType.HighJump));
        Assert.Equal(1, service.GetPowerupQuantity(PowerupType.HeadStart));
    }

    [Fact]
    public void PlayerLevels_BrainsPastTheRequirementCarryOverAndEventsFollow()
    {
        // The player starts with 20 brains saved toward the next level.
        Game.Fresh(Game.Values("PlayerLevel-Brains", 20));
        UnlockablesService.Create().Activate();
        PlayerLevelService levels = PlayerLevelService.Create();
        List<string> heard = new List<string>();
        Cydalor.Core.Event.EventDispatcher events = CoreContext.Instance.GetEventDispatcher();
        var leveled = events.Subscribe<LeveledUpEvent>(e => heard.Add("level " + e.NewLevel));
        var counted = events.Subscribe<BrainsLevelIncremented>(e => heard.Add("brains " + e.Delta + " " + e.Total));
        // 20 + 4 = 24 stays below the requirement; 24 + 3 = 27 passes it, so the leveled-up event
        // comes first and 2 brains carry over, which puts the first requirement at 25.
        events.DispatchEvent(new CollectedBrainsEvent() { Amount = 4 });
        events.DispatchEvent(new CollectedBrainsEvent() { Amount = 3 });
        events.Unsubscribe(leveled);
        events.Unsubscribe(counted);
        Assert.Equal(new[] { "brains 4 24", "level 1", "brains 3 2" }, heard);
        Assert.Equal(2, levels.GetCurrentBrainsAmount());
        // The next level needs 50, and level 1 rewards two of a powerup.
        Assert.Equal(50, levels.GetNextLevelRequirements().BrainsRequired);
        PlayerReward reward = levels.GetRewardForCurrentLevel();
        Assert.Equal(PlayerReward.RewardType.Powerup, reward.type);
        Assert.Equal(2, reward.amount);
        Assert.IsType<UnlockablePowerup>(reward.unlockable);

        // Two more levels reach level 3, whose reward is 150 brains.
        levels.IncrementLevel();
        levels.IncrementLevel();
        Assert.Equal(PlayerReward.RewardType.Brains, levels.GetRewardForCurrentLevel().type);
        Assert.Equal(150, levels.GetRewardForCurrentLevel().amount);
        // Ten more levels reach level 13, where the requirement is 250; IncrementLevel leaves the
        // carried-over brains untouched.
        for (int i = 0; i < 10; i++)
        {
            levels.IncrementLevel();
        }
        Assert.Equal(250, levels.GetNextLevelRequirements().BrainsRequired);
        Assert.Equal(2, levels.GetCurrentBrainsAmount());
    }

    [Fact]
    public void PlayerLevels_ItemRewardWithNothingLeftToUnlockGivesBrains()
    {
        Game.Fresh(Game.Values("PlayerLevel", 2));
        UnlockablesService unlockables = UnlockablesService.Create();
        unlockables.Activate();
        PlayerLevelService levels = PlayerLevelService.Create();
        // Level 2's reward is an item.
        Assert.Equal(PlayerReward.RewardType.Item, levels.GetRewardForCurrentLevel().type);
        // Unlocking every Player, Pogo and Accessory unlockable leaves no item to give, so the
        // reward turns into 100 brains.
        foreach (UnlockableType type in new[] { UnlockableType.Player, UnlockableType.Pogo, UnlockableType.Accessory })
        {
            foreach (IUnlockable item in unlockables.GetUnlockables(type))
            {
                unlockables.Unlock(item);
            }
        }
        PlayerReward reward = levels.GetRewardForCurrentLevel();
        Assert.Equal(PlayerReward.RewardType.Brains, reward.type);
        Assert.Equal(100, reward.amount);
    }

    [Fact]
    public void GoalLadder_EachGoalAddsItsStepAndIsReachedOnlyAboveIt()
    {
        Game.Fresh();
        GoalManager goals = new GoalManager();
        Assert.False(goals.HasPassedAnyGoals());
        Assert.Null(goals.GetLastGoal());
        // A goal is reached only strictly above its target: 25 is not, 25.5 is.
        Assert.False(goals.DidReachNewGoal(25f));
        Assert.True(goals.DidReachNewGoal(25.5f));
        Assert.Equal(25f, goals.GetCurrentGoal().targetScore);
        Assert.Equal(5, goals.GetCurrentGoal().reward);

        // After two advances the last passed goal is 50 with reward 10 and the current one is 75
        // with 15, so each step adds 25 to the target and 5 to the reward.
        goals.AdvanceToNextGoal();
        goals.AdvanceToNextGoal();
        Assert.True(goals.HasPassedAnyGoals());
        Assert.Equal(50f, goals.GetLastGoal().targetScore);
        Assert.Equal(10, goals.GetLastGoal().reward);
        // A new GoalManager starts at the same goal, so progress is kept outside the instance.
        Assert.Equal(75f, new GoalManager().GetCurrentGoal().targetScore);
        Assert.Equal(15, goals.GetCurrentGoal().reward);
        // Exactly 75 does not reach the current goal.
        Assert.False(goals.DidReachNewGoal(75f));
    }

    [Fact]
    public void Inventory_CrystalsSeededOnceLivesResetEachRunChangesNotified()
    {
        Game.Fresh();
        int notified = 0;
        Inventory.CrystalsChangedDelegate count = () => notified++;
        Inventory.Initialize();
        Inventory.Crystals = 40;
        Inventory.Lives = 1;
        Inventory.onCrystalsChangedDelegate += count;
        // Setting the same value notifies no one; changing it to 45 notifies once.
        Inventory.Crystals = 40;
        Inventory.Crystals = 45;
        // A second Initialize keeps the 45 crystals but resets lives to 5, and the crystals are
        // saved under "Crystals".
        Inventory.Initialize();
        Inventory.onCrystalsChangedDelegate -= count;
        Assert.Equal(45, Inventory.Crystals);
        Assert.Equal(5, Inventory.Lives);
        Assert.Equal(1, notified);
        Assert.Equal(45, PlayerConfig.Get<int>("Crystals"));
    }

    [Theory]
    [InlineData(10, 0f, false)]
    [InlineData(10, 150f, true)]
    [InlineData(200, 0f, true)]
    public void ViewAd_DueAfterTheDistanceOrTheTimeSinceTheLastAd(int secondsSinceAd, float distance, bool expected)
    {
        Game.ToPlayScreen();
        // LastAdTime is stored as whole Unix seconds, so now minus secondsSinceAd backdates the
        // last ad.
        int now = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        PlayerConfig.Set("LastAdTime", now - secondsSinceAd);
        GameManager.Main.distanceTravelled = distance;
        // 10 s with no distance is too soon; a distance of 150 or 200 s since the last ad makes
        // the ad due.
        Assert.Equal(expected, GameManager.Main.ShouldShowAd());
    }

    [Fact]
    public void Mute_AudioReturnsWhenEveryMuteIsUndoneUnlessThePlayerMutedIt()
    {
        Game.ToPlayScreen();
        GameManager game = GameManager.Main;
        // Music from the device is reported as active, and after about a second the game has muted
        // itself.
        PlayServices.Device.IsMusicActive = true;
        Game.Do("wait 1.1");
        Assert.True(game.IsMuted());
        // The game adds its own mute; after the device music stops, the mixer stays muted because
        // that mute is still on.
        game.Mute();
        PlayServices.Device.IsMusicActive = false;
        Game.Do("wait 1.1");
        Assert.True(MasterAudio.MixerMuted);
        // Undoing the last mute unmutes both the game and the mixer.
        game.Unmute();
        Assert.False(game.IsMuted());
        Assert.False(MasterAudio.MixerMuted);

        game.Mute();
        // With the player's own mute saved, Unmute leaves the game muted.
        PlayerConfig.Set("AudioMutedByPlayer", 1);
        game.Unmute();
        Assert.True(game.IsMuted());
    }

    /// <summary>
    /// Paths are stored with Prefabs.BlockRoot in front, the same form Block loads through
    /// Resources.
    /// </summary>
    static LevelGroup Group(params string[] names)
    {
        LevelGroup group = new LevelGroup();
        group.blockPaths.AddRange(names.Select(name => Prefabs.BlockRoot + name));
        return group;
    }

    static LevelBlock Block(string path)
    {
        return Resources.Load<LevelBlock>(Prefabs.BlockRoot + path);
    }

    [Fact]
    public void LevelGroup_ThemeReplacesTheSegmentAfterLevelBlocksOrFallsBackForTheWholeGroup()
    {
        Game.Fresh();
        Prefabs.Register();
        LevelGroup group = Group("Base/Flat", "Base/Brains");
        group.SetTheme("Night");
        // The theme replaces the folder after the block root, so ".../Base/Brains" becomes
        // ".../Night/Brains"; a second argument names the folder in place of the theme.
        Assert.Equal("Prefabs/LevelBlocks/Night/Brains", group.GetThemedPath(group.blockPaths[1]));
        Assert.Equal("Prefabs/LevelBlocks/Base/Brains", group.GetThemedPath(group.blockPaths[1], "Base"));
        // "A/B/C" becomes "Night/B/C", while the two-segment "A/B" stays as it is.
        Assert.Equal("Night/B/C", group.GetThemedPath("A/B/C"));
        Assert.Equal("A/B", group.GetThemedPath("A/B"));
        // GetBlock returns the themed prefab, and an index past the end returns null.
        Assert.Same(Block("Night/Brains"), group.GetBlock(1));
        Assert.Null(group.GetBlock(2));

        // The headstart block has no themed copy, so the whole group stays unthemed.
        group = Group("Headstart", "Base/Brains");
        group.SetTheme("Night");
        Assert.Same(Block("Base/Brains"), group.GetBlock(1));

        // An empty group serves no template.
        group = Group();
        group.Init("Night");
        Assert.Null(group.GetRandomBlockTemplate());
    }

    [Fact]
    public void LevelGroup_EachRefillServesEveryLoadableBlockOnceAndNeverStartsWithTheLast()
    {
        Game.Fresh();
        Prefabs.Register();
        string[] names = { "Flat", "Brains", "BigBrain", "Crystals" };
        // The missing path is skipped, so each refill holds the four loadable blocks.
        LevelGroup group = Group(names.Select(name => "Base/" + name).Append("Base/Missing").ToArray());
        group.SetTheme("Night");
        LevelBlock[] night = names.Select(name => Block("Night/" + name)).ToArray();
        LevelBlock last = null;
        // Over 20 refills of four draws, each refill serves every Night block exactly once and
        // never opens with the block that ended the previous refill.
        for (int refill = 0; refill < 20; refill++)
        {
            LevelBlock[] served = Enumerable.Range(0, 4).Select(i => group.GetRandomBlockTemplate()).ToArray();
            Assert.NotSame(last, served[0]);
            Assert.Equal(night.OrderBy(b => b.name), served.OrderBy(b => b.name));
            last = served[3];
        }
        // A group of one block keeps serving it.
        Assert.Same(Block("Base/Flat"), Group("Base/Flat").GetRandomBlockTemplate());

        // The only loadable block comes again once the refill has nothing else.
        group = Group("Base/Flat", "Base/Missing");
        // With one loadable block, the next refill has nothing else and repeats it.
        group.GetRandomBlockTemplate();
        Assert.Same(Block("Base/Flat"), group.GetRandomBlockTemplate());
    }

    [Fact]
    public void LevelPanner_PanningDropsBlocksOffScreenAndReplaysTheVisitedOnesBothWays()
    {
        Game.ToPlayScreen();
        LevelPanner panner = LevelPanner.MainPanner;
        // Only the main panner is kept, so the spawn counts and checkpoint list come from it
        // alone.
        UnityEngine.Object.Destroy(LevelPanner.AllPanners.Single(p => p != panner).gameObject);
        Game.Do("wait 0.1");
        Assert.Same(panner, LevelPanner.MainPanner);
        Assert.NotEmpty(LevelPanner.AllCheckpoints);
        // Maps each index seen so far to its template; the handler checks that a revisited index
        // gets the same template back.
        Dictionary<int, LevelBlock> visited = panner.spawnedBlocks.ToDictionary(b => b.index, b => b.template);
        int spawned = 0;
        panner.onBlockSpawned += block =>
        {
            spawned++;
            if (visited.ContainsKey(block.index))
            {
                Assert.Same(visited[block.index], block.template);
            }
            visited[block.index] = block.template;
        };

        // Panning 150 right drops blocks that left the screen: the first index is above 0, indices
        // run without gaps, the blocks cover the screen, and the global checkpoint list holds
        // exactly the live blocks' checkpoints.
        panner.Pan(150f);
        int last = panner.spawnedBlocks.Last.Value.index;
        Assert.True(panner.spawnedBlocks.First.Value.index > 0);
        Assert.Equal(Enumerable.Range(panner.spawnedBlocks.First.Value.index, panner.spawnedBlocks.Count), panner.spawnedBlocks.Select(b => b.index));
        Assert.True(panner.GetLevelBounds().min.x <= panner.GetScreenBounds().min.x && panner.GetLevelBounds().max.x >= panner.GetScreenBounds().max.x);
        Assert.Equal(panner.spawnedBlocks.SelectMany(b => b.checkpoints).OrderBy(c => c.GetInstanceID()), LevelPanner.AllCheckpoints.OrderBy(c => c.GetInstanceID()));

        spawned = 0;
        // Panning back 150 brings block 0 back.
        panner.Pan(-150f);
        Assert.Equal(0, panner.spawnedBlocks.First.Value.index);
        // Past the first visited block, an unvisited one on the left gets an index of its own.
        panner.Pan(-5f);
        Assert.Equal(panner.spawnedBlocks.Count, panner.spawnedBlocks.Select(b => b.index).Distinct().Count());
        // After a reset, panning 150 right again spawns more blocks than the old last index, yet
        // the highest index seen is still that one, so the blocks are replayed and no new indices
        // are added.
        panner.ResetCurrentBlocks();
        panner.Pan(150f);
        Assert.True(spawned > last);
        Assert.Equal(last, visited.Keys.Max());
    }

    [Fact]
    public void Player_TiltWrapsIntoOneTurnLeaningBackIsNegativeAndPastMaxIsOverleaning()
    {
        Game.ToRun();
        Player player = Player.Main;
        List<float> overleaned = new List<float>();
        player.onOverleanedDelegate += (p, amount) => overleaned.Add(amount);
        // Brings the tilt back to zero first.
        player.Tilt(-player.GetTilt());
        // The tilt is kept in turns, so one step is maxTilt degrees as a fraction of a full turn.
        float step = player.maxTilt / 360f;

        // Half a step back wraps to 1 - step/2, gives a blend of -0.5 and turns the body by
        // maxTilt/2 degrees.
        player.Tilt(-step / 2f);
        Assert.Equal(1f - step / 2f, player.GetTilt(), 4);
        Assert.Equal(-0.5f, player.GetTiltBlend(), 3);
        Assert.Equal(player.maxTilt / 2f, player.transform.rotation.eulerAngles.z, 1);
        // Half a step forward from zero gives a blend of 0.5, with no overleaning.
        player.Tilt(step);
        Assert.Equal(0.5f, player.GetTiltBlend(), 3);
        Assert.Empty(overleaned);

        // Past the maximum, the game takes the step back.
        player.Tilt(step);
        // The handler hears the full step that went past the maximum, the blend stays 0.5, the
        // body sits at 360 - maxTilt/2 degrees, and the head plays an over-tilt animation.
        Assert.Equal(new[] { step }, overleaned);
        Assert.Equal(0.5f, player.GetTiltBlend(), 3);
        Assert.Equal(360f - player.maxTilt / 2f, player.transform.rotation.eulerAngles.z, 1);
        Assert.True(player.playerHead.IsPlaying(player.overTiltHeadAnimations));
    }

    [Fact]
    public void Player_WithoutAHeadStillCrashesDropsThePogoAndTellsTheGame()
    {
        Game.ToRun();
        Player player = Player.Main;
        // The head is removed before the crash.
        player.playerHead = null;
        player.Crash(CrashReason.FallDownHole);
        // The pogo stick is detached from the player and the game stops playing.
        Assert.Null(player.pogoStick.transform.parent);
        Assert.False(GameManager.Main.IsPlaying());
    }
}
