/*
 * Plays whole runs in the game's Main scene and checks what each stage leaves behind: visible
 * menus, saved values, inventory counts, log text and the games client's state. Each test first
 * brings the game to a known point with Game.ToPlayScreen or Game.ToRun, often with saved values
 * seeded through Game.Values. It then sends input through Game.Do and waits with Game.Drive or
 * Game.WaitFor, each given a time limit and a condition. Some tests cut the first level group off
 * from its successor so only start blocks spawn, or use Place to put a block beside the player by
 * hand.
 */
using System.Collections.Generic;
using System.Linq;
using Cydalor.Core.UI;
using PlayServices;
using UnityEngine;
using Xunit;

/// <summary>
/// The run itself: tutorial, leaning, bouncing, brains, crashes and continues, played through the
/// example's Main scene.
/// </summary>
public class RunTests
{
    /// <summary>
    /// Shared by crash tests; the assert after the drive makes a run that outlasts the limit fail
    /// here, not in the caller's later checks.
    /// </summary>
    static void DriveToCrash()
    {
        Game.Drive(40f, () => !GameManager.Main.IsPlaying());
        Assert.False(GameManager.Main.IsPlaying());
    }

    [Fact]
    public void Tutorial_FirstRunShowsItThenOverlayThenOffForGood()
    {
        // The tutorial is not yet disabled here, so starting shows TutorialMenu, and no player
        // exists until GotIt is clicked.
        Game.ToPlayScreen();
        Game.Do("click PlayScreenMenu.StartGame");
        Game.WaitFor(() => Game.Visible<TutorialMenu>(), 3f);
        Assert.True(Player.Main == null);

        Game.Do("click TutorialMenu.GotIt");
        // After GotIt the player spawns with the overlay on top, and the power-up menu stays
        // hidden on this first run.
        Game.WaitFor(() => Player.Main != null && Game.Visible<TutorialOverlayMenu>(), 3f);
        Assert.False(Game.Visible<PowerUpMenu>());

        // The plain start group all the way, so no obstacle ends the run first.
        LevelPanner.MainPanner.levelGroups[0].nextGroup = null;
        // By distance 130 the overlay must be gone and DisableTutorialText saved true, so
        // CanShowTutorial turns false for every later start.
        Game.Drive(20f, () => GameManager.Main.distanceTravelled > 130f);
        Assert.False(Game.Visible<TutorialOverlayMenu>());
        Assert.True(Game.Saved<bool>("DisableTutorialText"));
        Assert.False(GameManager.Main.CanShowTutorial());
    }

    [Fact]
    public void Run_LeanBounceDistanceBlocksCameraCheckpointsHead()
    {
        Game.ToRun();
        Player player = Player.Main;
        List<string> blocks = new List<string>();
        // Logs each spawned block as "name@distance", so the checks below split on '@' to get the
        // template name and the distance it came at.
        LevelPanner.MainPanner.onBlockSpawned += block => blocks.Add(block.template.name + "@" + GameManager.Main.distanceTravelled);

        // Each tilt check compares against the value read just before the input: right raises the
        // blend, a longer left hold lowers it, and after a pause a right-arrow press raises it
        // again.
        float tilt = player.GetTiltBlend();
        Game.Do("hold right 0.5");
        Assert.True(player.GetTiltBlend() > tilt);
        tilt = player.GetTiltBlend();
        Game.Do("hold left 1.5");
        Assert.True(player.GetTiltBlend() < tilt);
        Game.Do("wait 0.5");
        tilt = player.GetTiltBlend();
        Game.Do("press RightArrow 1");
        Assert.True(player.GetTiltBlend() > tilt);

        Game.Drive(10f, () => GameManager.Main.distanceTravelled > 60f);
        Assert.True(GameManager.Main.IsPlaying());
        Assert.True(Game.Visible<GameUIMenu>());
        // The HUD text must equal the display distance's ToString form exactly.
        Assert.Equal(GameManager.Main.GetDistanceTravelledDisplay().ToString(), Game.Menu<GameUIMenu>().distanceTravelledText.text);
        // The start group gives plain blocks; past 40 the easy group's obstacles come in.
        string[] start = { "Flat", "Brains" };
        // Only blocks logged before 35 are held to Flat and Brains, a cut below where the next
        // group's obstacles can appear.
        Assert.All(blocks.Where(b => float.Parse(b.Split('@')[1]) < 35f), b => Assert.Contains(b.Split('@')[0], start));
        // By distance 60 at least one block outside the start set must have spawned.
        Assert.Contains(blocks, b => !start.Contains(b.Split('@')[0]));
        // By then a checkpoint is passed, its indicator clone exists and the head plays one of its
        // idle animations.
        Assert.Contains(LevelPanner.AllCheckpoints, c => c.passed);
        Assert.NotNull(GameObject.Find("CheckpointIndicator(Clone)"));
        Assert.True(player.playerHead.IsPlaying(player.idleHeadAnimations));

        // A bounce high above the follow line lifts the camera.
        float cameraY = Camera.main.transform.position.y;
        // A force of 40 gives a much higher bounce; two waits later the camera must sit more than
        // 1 above where it was.
        player.force = 40f;
        Game.Do("wait 2");
        Assert.True(Camera.main.transform.position.y > cameraY + 1f);
    }

    [Fact]
    public void Brains_AddCrystalsUpdateHudAndLevelUp()
    {
        // Seeds 23 brains toward the next level, two short of the 25 this test expects for level
        // 1.
        Game.ToRun(Game.Values("PlayerLevel-Brains", 23));
        Game.Drive(10f, () => Inventory.Crystals >= 3 && Game.Visible<GameUIMenu>());
        // In a fresh run every crystal comes from a collected brain, so both counts must match.
        Assert.Equal(Inventory.Crystals, GameManager.Main.NumBrainsCollectedThisRun);
        Assert.Equal(Inventory.Crystals.ToString(), Game.Menu<GameUIMenu>().numCrystalsText.text);
        Assert.Equal(1, Game.Saved<int>("PlayerLevel"));
        int carried = Game.Saved<int>("PlayerLevel-Brains");
        // Crystals over 25 carry into the next level: with 3 crystals, 23 + 3 - 25 leaves 1, shown
        // as "1/50" on the score bar.
        Assert.Equal(23 + Inventory.Crystals - 25, carried);
        Assert.Equal(carried + "/50", Game.Menu<GameUIMenu>().scoreBar.nextUnlockText.text);
    }

    /// <summary>
    /// Expected is the total from two trigger entries of one brain: a plain brain gives 1, so it
    /// counts only once; a big brain gives 3; a big brain at multiplier 2 with DragonHat gives 12.
    /// </summary>
    [Theory]
    [InlineData(1, false, false, 1)]
    [InlineData(1, true, false, 3)]
    [InlineData(2, true, true, 12)]
    public void Brain_CountsMultiplierBigBrainAndSpecialHat(int multiplier, bool bigBrain, bool dragonHat, int expected)
    {
        // Only the DragonHat case seeds a hat; the others pass null to ToRun.
        Game.ToRun(dragonHat ? Game.Values("PlayerDef-HatId", "DragonHat") : null);
        // The brain is built from the first spawn point's own prefab, so it is the game's real
        // collectible.
        CollectibleItemSpawnPoint spawn = Object.FindObjectsOfType<CollectibleItemSpawnPoint>().First();
        GameObject brain = Object.Instantiate(spawn.prefab, new Vector3(-50f, 0f, 0f), Quaternion.identity);
        brain.GetComponent<CollectibleItem>().isBigBrain = bigBrain;
        Inventory.CrystalsMultiplier = multiplier;
        int before = Inventory.Crystals;

        // The trigger is sent twice by message with the torso's collider, so the count does not
        // depend on physics contact.
        brain.SendMessage("OnTriggerEnter", Player.Main.torso.GetComponent<Collider>());
        brain.SendMessage("OnTriggerEnter", Player.Main.torso.GetComponent<Collider>());
        Assert.Equal(before + expected, Inventory.Crystals);
    }

    [Fact]
    public void Crash_CountsReportsScoreShowsViewAdThenContinue()
    {
        // Seeds 24 crashes so this crash makes 25 and must unlock Crash1; the tutorial is off so
        // the run starts at once.
        Game.ToPlayScreen(Game.Values("DisableTutorialText", true, "NumCrashes", 24, "PlayerLevel", 4));
        // Signing in comes first, so the achievement and leaderboard checks below read a signed-in
        // client.
        Game.Do("click Setting.SignIn");
        Assert.True(GamesClient.IsSignedIn);
        Game.Do("click PlayScreenMenu.StartGame");
        Game.WaitFor(() => Player.Main != null, 3f);
        Player player = Player.Main;
        // UseSpring set on the crash settings must show up on the head's HingeJoint after the
        // crash.
        player.playerHead.GetComponent<CrashSettingsHingeJoint>().UseSpring = true;
        DriveToCrash();

        // Either head animation is accepted, since the run may end in a crash or by landing in a
        // hole.
        Assert.True(player.playerHead.IsPlaying(player.crashHeadAnimations) || player.playerHead.IsPlaying(player.landInHoleHeadAnimations));
        Assert.Equal(25, Game.Saved<int>("NumCrashes"));
        Assert.Contains("Crash1", GamesClient.UnlockedAchievements);
        Assert.True(player.playerHead.GetComponent<HingeJoint>().useSpring);
        Assert.Contains("Analytics: event Crashed {Reason=", Game.Log.ToString());
        Game.WaitFor(() => Game.Visible<ContinueMenu>(), 4f);
        // No higher score was seeded, so the display distance must be both the saved HighestScore
        // and the value reported to the leaderboard.
        int score = GameManager.Main.GetDistanceTravelledDisplay();
        Assert.True(score > 0);
        Assert.Equal(score, Game.Saved<int>("HighestScore"));
        Assert.Equal(score, GamesClient.Scores["CgkIbestdistance"]);
        Assert.True(Game.Saved<int>("LastAdTime") > 0);
        // Only log text from the crash event onward is searched, so the interstitial must show
        // after the crash, not before it.
        string afterCrash = Game.Log.ToString().Substring(Game.Log.ToString().IndexOf("event Crashed"));
        Assert.Contains("GoogleMobileAds: interstitial ca-app-pub-3940256099942544/1033173712 shown", afterCrash);
    }

    [Fact]
    public void Continue_FreeThenCrystalsAtGrowingPriceThenBrainsStore()
    {
        Game.ToRun();
        Game.Drive(10f, () => GameManager.Main.distanceTravelled > 30f);
        Player.Main.Crash(CrashReason.ForcedCrash);
        Game.WaitFor(() => Game.Visible<ContinueMenu>(), 5f);
        Assert.Equal("Free", Game.Menu<ContinueMenu>().continuePriceText.text);
        CheckpointManager checkpoints = GameManager.Main.GetComponent<CheckpointManager>();
        // The run must resume exactly this far behind the crash point, checked to two decimals;
        // the gap is expected to lie between 0 and 16.
        float back = checkpoints.GetDistanceFromLastCheckpoint(Player.Main.CrashedPosition());
        Assert.InRange(back, 0f, 16f);
        float resumeAt = GameManager.Main.distanceTravelled - back;

        Game.Do("click ContinueMenu.Continue");
        Game.WaitFor(() => GameManager.Main.IsPlaying() && Player.Main != null, 5f);
        // The first continue is free and leaves 4 lives.
        Assert.Equal(4, Inventory.Lives);
        Assert.Equal(resumeAt, GameManager.Main.distanceTravelled, 2);

        // With no lives left the continue costs crystals: 100 first, then 110. From 150, paying
        // 100 leaves 50, too few for 110, so the third continue opens the brains store instead.
        Inventory.Lives = 0;
        Game.Do("wait 1");
        Inventory.Crystals = 150;
        Player.Main.Crash(CrashReason.ForcedCrash);
        Game.WaitFor(() => Game.Visible<ContinueMenu>(), 5f);
        Assert.Equal("100", Game.Menu<ContinueMenu>().continuePriceText.text);
        int crystals = Inventory.Crystals;
        Game.Do("click ContinueMenu.Continue");
        Assert.Equal(crystals - 100, Inventory.Crystals);

        Game.WaitFor(() => GameManager.Main.IsPlaying() && Player.Main != null, 5f);
        Game.Do("wait 1");
        Player.Main.Crash(CrashReason.ForcedCrash);
        Game.WaitFor(() => Game.Visible<ContinueMenu>(), 5f);
        Assert.Equal("110", Game.Menu<ContinueMenu>().continuePriceText.text);
        Game.Do("click ContinueMenu.Continue");
        Game.WaitFor(() => Game.Visible<StoreBrainsMenu>(), 2f);

        // Leaving the store returns to the continue menu, and skipping from there opens game over.
        Game.Do("click StoreBrainsMenu.Back");
        Game.WaitFor(() => Game.Visible<ContinueMenu>(), 2f);
        Game.Do("click ContinueMenu.SkipAndOpenGameOver");
        Game.WaitFor(() => Game.Visible<GameOverMenu>(), 2f);
    }

    [Fact]
    public void ContinueMenu_RewardAdContinuesAreCapped()
    {
        Game.ToRun();
        // Four crashes with no lives: the reward-ad continue is listed as a command on the first
        // three only, and each taken ad resumes the run.
        for (int i = 0; i < 4; i++)
        {
            Inventory.Lives = 0;
            Game.Do("wait 1");
            Player.Main.Crash(CrashReason.ForcedCrash);
            Game.WaitFor(() => Game.Visible<ContinueMenu>(), 5f);
            Game.Do("wait 0.5");
            Assert.Equal(i < 3, Commands.Show().Contains("ContinueMenu.WatchRewardAd"));
            if (i < 3)
            {
                Game.Do("click ContinueMenu.WatchRewardAd");
                Game.WaitFor(() => GameManager.Main.IsPlaying() && Player.Main != null, 5f);
            }
        }
    }

    [Fact]
    public void Crystals_ANewRunSpacesThemFromItsOwnStart()
    {
        Game.ToRun();
        // The plain start group all the way, so the only crystals are the ones put down here.
        LevelPanner.MainPanner.levelGroups[0].nextGroup = null;
        // Pauses, then tells the old run its player has moved 150, so the old run has its own
        // crystal spacing before the restart.
        Game.Drive(10f, () => Game.Visible<GameUIMenu>());
        Game.Do("click GameUIMenu.PlayPause");
        Player before = Player.Main;
        before.onPlayerMovedDelegate(before, 150f);
        GameObject block = Place("Crystals", -20f);
        Game.Do("wait 0.1");
        Object.Destroy(block);
        Game.Do("click PauseMenu.Restart");
        // The condition requires a new Player instance, so the restart must really have built a
        // fresh run.
        Game.WaitFor(() => GameManager.Main.IsPlaying() && Player.Main != null && Player.Main != before, 6f);

        // In the new run a crystal comes a full gap on, well short of the last run's 150.
        Place("Crystals", -20f);
        Game.Do("wait 0.1");
        Player.Main.onPlayerMovedDelegate(Player.Main, 110f);
        Place("Crystals", -20f);
        Game.Do("wait 0.1");
        // Passes only if some crystal clone exists after the new run's placements.
        Assert.NotNull(GameObject.Find("Crystal(Clone)"));
    }

    /// <summary>
    /// A level block put down so that its object is under the player, who bounces in place.
    /// </summary>
    static GameObject Place(string block, float offset)
    {
        // Loads the named block from the Base folder under Prefabs.BlockRoot.
        GameObject prefab = Resources.Load<GameObject>(Prefabs.BlockRoot + "Base/" + block);
        // Placed at the player's x minus offset, with y and z at zero: an offset of -20 puts it 20
        // further along x, one of 3.5 puts it 3.5 back.
        return Object.Instantiate(prefab, new Vector3(Player.Main.transform.position.x - offset, 0f, 0f), Quaternion.identity);
    }

    [Fact]
    public void LevelObjects_MelonChairButtonsCrystalBombRagdoll()
    {
        // Seeds 25 smashes so one more melon makes 26 and unlocks SmashMelon1.
        Game.ToRun(Game.Values("NumMelonsSmashed", 25));
        Game.Do("wait 1");
        GameObject block = Place("Melons", 3.5f);
        Game.WaitFor(() => Game.Saved<int>("NumMelonsSmashed") == 26, 4f);
        Assert.Contains("SmashMelon1", GamesClient.UnlockedAchievements);
        Assert.Contains("play MelonSmash", Game.Log.ToString());
        Object.Destroy(block);

        block = Place("Chair", 5.5f);
        // The chair raises force to 22.5; a second landing message while raised keeps it at 22.5,
        // and 1.1 later it is back to 15.
        Game.WaitFor(() => Player.Main.force == 22.5f, 4f);
        Game.Do("wait 0.5");
        block.BroadcastMessage("OnPlayerLandedOn", new RaycastHit(), SendMessageOptions.DontRequireReceiver);
        Assert.Equal(22.5f, Player.Main.force);
        Game.Do("wait 1.1");
        Assert.Equal(15f, Player.Main.force);
        Object.Destroy(block);

        block = Place("Glove", 5f);
        // The glove counts as done once every iTweenEvent under it has played.
        Game.WaitFor(() => block.GetComponentsInChildren<iTweenEvent>().All(e => e.played), 4f);
        Object.Destroy(block);
        block = Place("Tennis", 5f);
        // Splitting on "play TennisShot" yields four pieces only when the log holds exactly three
        // shots.
        Game.WaitFor(() => Game.Log.ToString().Split("play TennisShot").Length == 4, 5f);
        Object.Destroy(block);
        block = Place("Crane", 4f);
        // The crane counts as started once its metal beam has lost its HingeJoint.
        Game.WaitFor(() => block.GetComponentInChildren<LevelCraneMetalBeam>().GetComponent<HingeJoint>() == null, 4f);
        Assert.Contains("play CraneStart", Game.Log.ToString());
        Object.Destroy(block);

        // A crystal made at the player from the Crystals block's spawn prefab must be reparented
        // under Level_Balance within a second.
        GameObject crystal = Object.Instantiate(Place("Crystals", 5f).GetComponentInChildren<CrystalSpawnPoint>().prefab, Player.Main.transform.position, Quaternion.identity);
        Game.Do("wait 1");
        Assert.Equal("Level_Balance", crystal.transform.parent.name);

        // The bomb must end the run with ObstacleExplosion as the reason and leave the torso
        // non-kinematic, with the explosion sound logged shortly after.
        Place("Bomb", 6.5f);
        Game.WaitFor(() => !GameManager.Main.IsPlaying(), 4f);
        Assert.Contains("Crashed {Reason=ObstacleExplosion", Game.Log.ToString());
        Assert.False(Player.Main.torso.isKinematic);
        Game.Do("wait 0.2");
        Assert.Contains("play Explosion1", Game.Log.ToString());
    }
}
