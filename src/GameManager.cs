/*
 * Runs each play session from boot to crash and restart, and connects the menus to the gameplay
 * code. Start loads tuning values, picks a theme and, after a delay, shows either a boot ad or the
 * play menu; StartGame then shows the tutorial or spawns the player. The spawned Player reports
 * movement, crashes and despawns through delegates hooked in OnPlayerSpawned, and OnPlayerMoved
 * turns each movement into distance, achievement progress, panner scrolling and the trial cutoff.
 * A crash ends the run through a timed coroutine that leads to the continue menu. Continue,
 * restart and return-to-menu all pass through the Reset coroutine, which rewinds the world,
 * destroys the player and respawns it when needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cydalor.Core;
using Cydalor.Core.Analytics;
using Cydalor.Core.Ads;
using Cydalor.Core.Event;
using Cydalor.Core.UI;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityToolbag;

using Random = UnityEngine.Random;

//----------------------------------------------------//
// Purpose:
// This class is the global game manager. It holds the state of the game and controls the initialization, spawning, respawning, pause, and restarting of the game. It also acts as the middle-ware between the ui and the internal game code.
//----------------------------------------------------//
public class GameManager : CoreBehaviour
{
    //-- Action Delegates --//
    public delegate void OnGameStarted();
    public delegate void OnGoalPassed(Goal passedGoal, float actualScore);
    public delegate void OnNewHighScore(float oldHighScore, float newHighScore);
    
    //-- Static Action Callbacks --// 
    public static OnGameStarted onGameStartedDelegate =  () => {};
    public static OnGoalPassed onGoalPassedDelegate = (a, b) => {};
    public static OnNewHighScore onNewHighScoreDelegate = (a, b) => {};
    /// <summary>
    /// Raised when the build leaves trial mode, either from CheckForTrialPurchase or from the debug
    /// T key in LateUpdate.
    /// </summary>
    public static Action onLicenseUpdated = () => {};

    /// <summary>
    /// Assigned in Awake. GetDistanceTravelledDisplay reads distanceTravelled through this
    /// reference rather than through this, so the game expects a single GameManager in the scene.
    /// </summary>
    public static GameManager Main; /// The singleton instance

    public PlayerController playerController; /// The player controller instance
    public SpawnPoint playerSpawnPoint; /// The spawn point to spawn the player from
    
    /// <summary>
    /// Raw world distance. OnPlayerMoved adds to it, and Reset lowers it by feeding negative moves
    /// through the same callback; RestartGame rewinds by -distanceTravelled, which brings it back
    /// to about zero.
    /// </summary>
    [HideInInspector] public float distanceTravelled = 0f; /// The calculated distance the player has travelled in the level
	/// <summary>
	/// While true, OnLevelBlockSpawned strips obstacles from every newly spawned block, so the
	/// head-start run meets nothing to crash into.
	/// </summary>
	public bool				headStartInProgress = false;

    [SerializeField] private bool randomizeTheme = false; /// If true, the theme of the level will be randomized out of the choices in levelThemes.  

    /// <summary>
    /// Per-run power-up flags, cleared in RestartGame. Once all three are set, OnPowerupUsed hides
    /// the power-up menu at once instead of on a timer.
    /// </summary>
    private bool headStartUsed = false;
    private bool multiplierUsed = false;
    private bool highJumpUsed = false;
    private CheckpointManager checkpointManager;
    private bool disableTutorialText;
    private bool isMuted = false;
    private bool gameStarted = false;
    private bool didLevelUp;
    /// <summary>
    /// Counts every continue in the current run. OnPlayerSpawned reads it to offer the power-up
    /// menu only before the first continue.
    /// </summary>
    private int numTimesContinuedThisGame = 0;
    /// <summary>
    /// Counts paid continues only. It is the exponent in GetContinuePrice, so each paid continue
    /// raises the next price.
    /// </summary>
    private int numContinuesPurchasedThisGame = 0;
    /// <summary>
    /// Reference count shared by Mute and Unmute. Audio comes back only when the count falls to
    /// zero or below, so separate mute sources do not cancel each other early.
    /// </summary>
    private int numMuteRequests = 0;
    /// <summary>
    /// Handle to the pending power-up-menu hide, kept so the timer can be restarted or cancelled by
    /// crash and Reset.
    /// </summary>
    private Coroutine hidePowerupMenuCoroutine;
    int numBrainsAtStartOfRun = 0;
    public int NumBrainsCollectedThisRun { get; set; }

    /// <summary>
    /// The handles returned by Subscribe are kept so that OnDisable can remove exactly these
    /// subscriptions.
    /// </summary>
    private EventHandle<PowerupUsedEvent> _powerupUsedEventHandle;
    private EventHandle<LeveledUpEvent> _levelUpEventHandle;

    // Analytics
    public int numOfPlayAttempts = 0;
    /// <summary>
    /// These counters are overwritten from PlayerConfig on each use, so after a use they hold the
    /// count from before that use.
    /// </summary>
    public int timesUsedPowerups = 0;
    public int timesUsedMultiplierPowerup = 0;
    public int timesUsedHighJumpPowerup = 0;
    public int timesUsedHeadStartPowerup = 0;

	#region Themes Settings
    /// <summary>
    /// RandomizeTheme picks one entry at random; each entry supplies a main-level theme and a
    /// background theme.
    /// </summary>
    [SortableArray] public LevelTheme[] levelThemes; /// An array of level theme choices. 

    [SerializeField] private LevelPanner pannerMain; /// The main panner in the level that displays most things the player sees
    [SerializeField] private LevelPanner pannerBackground; /// The background panner in the level that pans at a slower rate behind the main panner
	#endregion

	#region Constants
    /// <summary>
    /// These two defaults are replaced in Start by AppConfig values when those keys exist.
    /// </summary>
    private float distanceToDisableTutorialText = 125f; /// The distance the player must travel before the tutorial text disappears for good
    private float maxTrialDistance = 250f; /// The max trial distance 
    /// <summary>
    /// World units between the top edge of the viewport and the spawn point, applied in
    /// _SpawnPlayer.
    /// </summary>
    private const float kSpawnDistanceAboveScreen = 2f; /// The spawn distance that the spawn point needs to be above the screen before spawning the player
    #endregion

    //-- Components --//
    private Player _player; /// The component in scene

	#region Protected Inherited Behaviour
    /// <summary>
    /// Awake runs before any Start of objects in the loaded scene, so setting the singleton here
    /// lets other components reach Main from their own Start.
    /// </summary>
    protected override void Awake()
    {
        GameManager.Main = this; /// Set the singleton
    }

    /// <summary>
    /// The inventory is initialized first, because later steps and coroutines read lives and
    /// crystals. Player input stays disabled until a player is spawned.
    /// </summary>
    protected override void Start()
    {
        Inventory.Initialize(); /// Initialize the game's inventory
        PlayerController.Main.DisableInput();
        // The CheckpointManager has to be on the same GameObject; ContinueGame, Reset, RestartGame
        // and the debug drawing all call it.
        this.checkpointManager = this.GetComponent<CheckpointManager>();
        
        this.distanceToDisableTutorialText = AppConfig.Get<float>("Gameplay.DistanceToDisableTutorialText", this.distanceToDisableTutorialText);
        this.maxTrialDistance = AppConfig.Get<float>("Trial.MaxTrialDistance", this.maxTrialDistance);
        // Persisted; once true, the tutorial, its overlay and the tutorial menu are skipped on
        // every later run.
        this.disableTutorialText = PlayerConfig.Get<bool>("DisableTutorialText", false);

        Debug.Log("GameManager.Start");

        // RandomizeTheme returns without changes when randomizeTheme is off or the theme array is
        // empty.
        this.RandomizeTheme(); /// Force a randomized theme
        // Invoke looks the method up by its name string, so renaming ShowPlayButton would quietly
        // stop the play menu from appearing.
        this.Invoke("ShowPlayButton", 1.5f); /// Show the play button ui after 1.5s.
        // Both coroutines poll platform state for as long as they run; they are independent of
        // game state.
        StartCoroutine(CheckForTrialPurchase());
        StartCoroutine(CheckForBackgroundMusic());
    }

    /// <summary>
    /// Each branch ends on PlayScreenMenu: at once on the first boot or with ads off, or after the
    /// boot ad closes, turns out unavailable, or fails to preload.
    /// </summary>
    private void ShowPlayButton()
    {
        Debug.Log("Showing Play Button");
        UIManager.Main.HideMenu<LoadingMenu>(); /// Hide the loading screen

        // AppBootCount defaults to 0, so a missing value also counts as a first boot and skips the
        // boot ad.
        if (PlayerConfig.Get<int>("AppBootCount", 0) <= 1)
        {
        /// If the user hasn't seen the tutorial, show it.
        	Debug.Log("Entered first conditional");
            UIManager.Main.ShowMenu<PlayScreenMenu>();
        }
        else if (PlayerConfig.Get<bool>("AdsEnabled", true))
        {
            Debug.Log("Game entry, ad enabled. Try to preload house ad");
            // Showing is attempted only inside the preload success callback; a failed preload goes
            // straight to the play menu through the second delegate.
            AdManager.Main.PreloadAd(AdType.Boot,
                               () => {
                                   AdManager.Main.ShowAd(AdType.Boot,
                       delegate () {
                           Logger.Log("Showing house ad");
                       },
                       delegate (bool adRewarded, Dictionary<string, object> rewardParams) {
                           Debug.Log("House ad closed, show play menu");
                           UIManager.Main.ShowMenu<PlayScreenMenu>();
                       },
                       delegate () {
                           Debug.Log("House ad unavailable in GameManager, show play menu");
                           UIManager.Main.ShowMenu<PlayScreenMenu>();
                       });
                               },
                               delegate() {
                                   Debug.Log("GameManager couldn't preload and show house ad, show play menu");
                                   UIManager.Main.ShowMenu<PlayScreenMenu>();
                               });
            
        }
        else
        {
        	Debug.Log("Ads off, show play menu");
            UIManager.Main.ShowMenu<PlayScreenMenu>();
        }
    }

    /// <summary>
    /// The gameStarted guard drops repeated calls until ReturnToMainMenu clears the flag.
    /// </summary>
    public void StartGame()
    {
        if (!this.gameStarted)
        {
            this.gameStarted = true;
            if (onGameStartedDelegate != null)
            {
                onGameStartedDelegate();
            }
            // Starts the in-game music loop; RestartGame restarts the same playlist controller.
            MasterAudio.StartPlaylist("PlaylistGameLoopsController", "GameMusicLoops");

            // Forces a full, blocking garbage collection on the main thread at the switch from
            // menus to gameplay.
            System.GC.Collect();

            // The callback runs once the loading menu is up. It swaps out the play screen and
            // starts either the tutorial or a spawn behind the loading screen, then hides it.
            UIManager.Main.ShowMenu<LoadingMenu>(delegate () {
                UIManager.Main.HideMenu<PlayScreenMenu>();
                if (this.CanShowTutorial())
                {
                    UIManager.Main.ShowMenu<TutorialMenu>();
                }
                else
                {
                    TutorialMenuComplete();
                }
                UIManager.Main.HideMenu<LoadingMenu>();
            });
    	}
    }
    
    /// <summary>
    /// Spawns with startingFromBeginning true, so an extra-life pogo grants its bonus life.
    /// StartGame also calls it directly when the tutorial is skipped.
    /// </summary>
    public void TutorialMenuComplete() {

            UIManager.Main.HideMenu<DimmerMenu>();
            this.SpawnPlayer(true);
    }
    
    /// <summary>
    /// True until the player has moved past distanceToDisableTutorialText at least once; the value
    /// is persisted across sessions.
    /// </summary>
    public bool CanShowTutorial()
    {
    	return !disableTutorialText;
    }

    /// <summary>
    /// The block-spawned hook is attached only if LevelPanner.MainPanner exists at the moment this
    /// component is enabled.
    /// </summary>
    protected override void OnEnable()
    {
        _powerupUsedEventHandle = GetContext().GetEventDispatcher().Subscribe<PowerupUsedEvent>(OnPowerupUsed);
        _levelUpEventHandle = GetContext().GetEventDispatcher().Subscribe<LeveledUpEvent>(OnLevelUp);

        if (LevelPanner.MainPanner != null)
		{
		    LevelPanner.MainPanner.onBlockSpawned += OnLevelBlockSpawned;
		}
    }

    /// <summary>
    /// Removes the same subscriptions OnEnable added, so a disabled manager gets no more power-up,
    /// level-up or block events.
    /// </summary>
    protected override void OnDisable()
    {
        GetContext().GetEventDispatcher().Unsubscribe<PowerupUsedEvent>(_powerupUsedEventHandle);
        GetContext().GetEventDispatcher().Unsubscribe<LeveledUpEvent>(_levelUpEventHandle);

        if (LevelPanner.MainPanner != null)
		{
            LevelPanner.MainPanner.onBlockSpawned -= OnLevelBlockSpawned;
        }
    }
	#endregion
	
	#region PauseGame On Focus.
	/// <summary>
	/// Forwards the focus flag to the pause handler, which ignores that flag and checks only game
	/// state.
	/// </summary>
	void OnApplicationFocus(bool hasFocus) {
		OnApplicationPause(hasFocus);
	}

	/// <summary>
	/// Calls the in-game menu's PlayPause only during a live, unpaused run that isn't on the
	/// game-over screen, so focus changes on menus have no effect.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if (this.IsPlaying() && !this.IsPaused()
			&& !UIManager.Main.GetMenu<GameOverMenu>().IsVisible())
		{
			UIManager.Main.GetMenu<GameUIMenu>().PlayPause();
		}
	}
	#endregion

	#region Player Spawnings
    /// <summary>
    /// Only records the level-up; _DoPlayerCrashed consumes and clears the flag to run the reward
    /// flow after the run ends.
    /// </summary>
    private void OnLevelUp(LeveledUpEvent evt)
    {
        didLevelUp = true;
    }
    
    /// <summary>
    /// Two paths. With none of that power-up left, it opens the store over a dimmer and pauses, and
    /// the cancel callback later unpauses and brings the power-up menu back. Otherwise it spends
    /// one unit and applies the effect.
    /// </summary>
    private void OnPowerupUsed(PowerupUsedEvent evt)
    {
        PowerupService service = GetContext().GetService<PowerupService>();
        if (service.GetPowerupQuantity(evt.type) <= 0)
        {
            UIManager.Main.HideMenu<PowerUpMenu>();
            Action cancelCallback = delegate ()
            {
                UnPauseGame();
                    
                /// Display the powerups
                UIManager.Main.HideMenu<DimmerMenu>();
                UIManager.Main.ShowMenu<PowerUpMenu>();
                HidePowerupMenuAfterDelay();
            };

            // Back and Close share one callback, so leaving the store either way resumes play and
            // restarts the hide timer.
            UIManager.Main.ShowMenu<StorePowerUpsMenu>(null, new Dictionary<string, object>() {
                { "BackScreen", null },
                { "CloseScreen", null },
                { "CloseCallback", cancelCallback },
                { "BackCallback", cancelCallback },
                { "PowerupType", evt.type }
            });
            UIManager.Main.ShowMenu<DimmerMenu>();

            // Pauses after the store is shown, so gameplay stays frozen while the player browses.
            PauseGame();
        }
        else
        {
            /// Remove the powerup from the inventory
            service.RemovePowerups(evt.type, 1);

            /// Perform the powerup action
            if (evt.type == PowerupType.Multiplier)
            {
                // Crystal pickups are multiplied for the rest of the run; RestartGame sets the
                // multiplier back to 1.
                Inventory.CrystalsMultiplier = AppConfig.Get<int>("Powerups.BigBrainMultiplier", 2);
                multiplierUsed = true;

                // timesUsedPowerups: Used to keep track of how many powerups of any kind are used
                timesUsedPowerups = PlayerConfig.Get<int>("TimesUsedPowerup",0);
                PlayerConfig.Set("TimesUsedPowerup", timesUsedPowerups+1);

                // timesUsedMultiplierPowerup: Used to keep track of how many times multiplier used
                timesUsedMultiplierPowerup = PlayerConfig.Get<int>("UsedMultiplier",0);
                PlayerConfig.Set("UsedMultiplier", timesUsedMultiplierPowerup+1);

                Analytics.Main.LogEvent("UsedPowerupMultiplier", Analytics.MakeParams("NumOfPlayAttempts", numOfPlayAttempts.ToString(), "TimesUsedPowerup", timesUsedPowerups.ToString(), "TimesUsedMultiplierPowerup", timesUsedMultiplierPowerup.ToString()));
            }
            if (evt.type == PowerupType.HighJump)
            {
                // Scales the current player's jump force. Each respawn creates a new Player, so
                // OnPlayerSpawned applies the same scaling again while highJumpUsed stays set.
                float newForce = _player.force * AppConfig.Get<float>("Powerups.HighJumpJumpForceMultiplier", _player.force);
                _player.force = newForce;
                highJumpUsed = true;

                // timesUsedPowerups: Used to keep track of how many powerups of any kind are used
                timesUsedPowerups = PlayerConfig.Get<int>("TimesUsedPowerup",0);
                PlayerConfig.Set("TimesUsedPowerup", timesUsedPowerups+1);

                // timesUsedHighJumpPowerup: Used to keep track of how many times High Jump Powerup used
                timesUsedHighJumpPowerup = PlayerConfig.Get<int>("UsedHighJump",0);
                PlayerConfig.Set("UsedHighJump", timesUsedHighJumpPowerup+1);

                Analytics.Main.LogEvent("UsedPowerupHighJump", Analytics.MakeParams("NumOfPlayAttempts", numOfPlayAttempts.ToString(), "TimesUsedPowerup", timesUsedPowerups.ToString(), "TimesUsedHighJumpPowerup", timesUsedHighJumpPowerup.ToString()));
            }
            if (evt.type == PowerupType.HeadStart)
            {
                // The coroutine moves the player forward on its own; headStartUsed prevents a
                // second head start from counting toward the all-used check below.
                StartCoroutine(HeadStart());
                headStartUsed = true;

                // timesUsedPowerups: Used to keep track of how many powerups of any kind are used
                timesUsedPowerups = PlayerConfig.Get<int>("TimesUsedPowerup",0);
                PlayerConfig.Set("TimesUsedPowerup", timesUsedPowerups+1);

                // timesUsedHeadStartPowerup: Used to keep track of how many times Head Start Powerup used
                timesUsedHeadStartPowerup = PlayerConfig.Get<int>("UsedHeadStart",0);
                PlayerConfig.Set("UsedHeadStart", timesUsedHeadStartPowerup+1);

                Analytics.Main.LogEvent("UsedPowerupHeadStart", Analytics.MakeParams("NumOfPlayAttempts", numOfPlayAttempts.ToString(), "TimesUsedPowerup", timesUsedPowerups.ToString(), "TimesUsedHeadStartPowerup", timesUsedHeadStartPowerup.ToString()));
            }
        }
        
        // Runs after both branches. WaitForSeconds uses scaled time, so a hide timer started while
        // the store has the game paused does not advance until UnPauseGame.
        if (multiplierUsed && highJumpUsed && headStartUsed)
        {
        	UIManager.Main.ShowMenu<GameUIMenu>();
            UIManager.Main.HideMenu<PowerUpMenu>();
        }
        else
        {
           HidePowerupMenuAfterDelay();   
        }   
    }

    /// <summary>
    /// The head start covers the configured distance minus what the player has already travelled.
    /// For example, a setting of 250 with 30 travelled moves the player 220 more at speed 3.
    /// </summary>
    private IEnumerator HeadStart()
    {
    	headStartInProgress = true;
        float headStartSpeed = 3;
        float headStartDistance = AppConfig.Get<float>("Powerups.HeadstartDistance", 250) - distanceTravelled;
        // Obstacles are cleared from blocks that already exist here; blocks spawned during the
        // move are cleared by OnLevelBlockSpawned.
        foreach (LevelBlock block in LevelPanner.MainPanner.spawnedBlocks) 
        {
        	block.DeleteObstacles();
    	}
        // Passing OnPlayerMoved as the callback keeps distance, panners, achievements and the
        // trial check updating during the skip.
        yield return StartCoroutine(Player.MoveAbsoluteDistance(headStartDistance, headStartSpeed, OnPlayerMoved));
        headStartInProgress = false;
    }

    private void OnLevelBlockSpawned(LevelBlock block) {
    	if( headStartInProgress ) block.DeleteObstacles();
    }

    /// <summary>
    /// Checks the license up to 10 times, 2 scaled seconds apart. A missing platform counts as
    /// trial. When a check finds full mode, the build is marked non-trial and onLicenseUpdated
    /// fires once.
    /// </summary>
    private IEnumerator CheckForTrialPurchase()
    {
        int checks = 0;
        while (BuildConfig.IsTrial() && checks < 10)
        {
            bool trialMode = Platform.Main == null || Platform.Main.IsTrialMode();
            if (!trialMode)
            {
                BuildConfig.SetIsTrial(trialMode);
                onLicenseUpdated();
                break;
            }
            checks++;
            yield return new WaitForSeconds(2);
        }
    }

    /// <summary>
    /// Polls the system audio state once per scaled second for as long as the coroutine runs.
    /// </summary>
    private IEnumerator CheckForBackgroundMusic()
    {
        while (true)
        {
            MuteAudioIfMusicPlaying();
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Remembers the previous poll result so that Mute and Unmute are each called only on a change
    /// of state, keeping numMuteRequests balanced.
    /// </summary>
    private bool wasPlayingSystemAudioLastCheck = false;
    private void MuteAudioIfMusicPlaying()
    {
        if (Platform.Main == null)
            return;
        bool systemIsPlayingAudio = Platform.Main.IsSystemPlayingAudio();
        if (systemIsPlayingAudio && !wasPlayingSystemAudioLastCheck)
        {
            wasPlayingSystemAudioLastCheck = true;
            Logger.Log("[GameManager] System is playing audio. Mute game.");
            Mute();
        }
        else if (!systemIsPlayingAudio && wasPlayingSystemAudioLastCheck)
        {
            wasPlayingSystemAudioLastCheck = false;
            Logger.Log("[GameManager] System is not playing audio. Do not mute game.");
            Unmute();
        }
    }

    /// <summary>
    /// During the spawn, hook callbacks from the spawned player.
    /// </summary>
    /// <param name="player"></param>
    private void OnPlayerSpawned(Player player)
    {
        // Stores the player so that debug controls, continues and Reset can reach it after
        // spawning.
        this._player = player;
        this._player.onCrashedDelegate += this.OnPlayerCrashed;
        this._player.onPlayerMovedDelegate += this.OnPlayerMoved;
        this._player.onOverleanedDelegate += this.OnPlayerOverleaned;
        // OnPlayerDespawned removes exactly these four handlers.
        this._player.onDespawnedDelegate += this.OnPlayerDespawned;
        
        this.playerController.ControlPlayer(this._player); /// Have the player controller have control
        
        // Reapplies the high-jump scaling to the new player, because a continue or respawn starts
        // from the base force again.
        if (this.highJumpUsed)
        {
            float newForce = _player.force * AppConfig.Get<float>("Powerups.HighJumpJumpForceMultiplier", this._player.force);
            this._player.force = newForce;
        }
        
        // Shows the power-up menu on the first life only, the plain game UI after a continue, and
        // the tutorial overlay while the tutorial is still active.
        UIManager.Main.HideMenu<GameUIMenu>();
        PlayerController.Main.EnableInput();
        if (!CanShowTutorial())
        {
			if(this.numTimesContinuedThisGame <= 0)
			{
	            UIManager.Main.ShowMenu<PowerUpMenu>();
			}
			else
			{
	            UIManager.Main.ShowMenu<GameUIMenu>();
			}
        }
        else
        {
            UIManager.Main.ShowMenu<TutorialOverlayMenu>();
        }
    }

    /// <summary>
    /// When the player despawns, it will call this method.
    /// </summary>
    /// <param name="player"></param>
    private void OnPlayerDespawned(Player player)
    {
        // Control is released before unhooking, so the controller stops driving a player that is
        // about to go away.
        this.playerController.ReleasePlayer(); /// Release control from the player controller

        player.onCrashedDelegate -= this.OnPlayerCrashed;
        player.onPlayerMovedDelegate -= this.OnPlayerMoved;
        player.onOverleanedDelegate -= this.OnPlayerOverleaned;
        player.onDespawnedDelegate -= this.OnPlayerDespawned;
    }

    private void OnPlayerOverleaned(Player player, float tiltAmount)
    {
        // Cancels the current input and tilts back by the same amount; for example, an over-lean
        // of 15 becomes Tilt(-15).
        PlayerController.Main.CancelInput();
        player.Tilt(-tiltAmount);
    }

    /// <summary>
    /// This runs after the update method.
    /// </summary>
    private void LateUpdate()
    {
        // Debug builds only: pressing T clears trial mode and raises the same license callback as
        // a real purchase.
        if (BuildConfig.Profile == GameBuildProfile.DEBUG && Input.GetKeyDown(KeyCode.T))
        {
            BuildConfig.SetIsTrial(false);
            onLicenseUpdated();
        }

        DoDebugControls();

        if (BuildConfig.DebugDrawEnabled)
        {
            // Checkpoint overlays and statistics are drawn every frame while the debug-draw toggle
            // (D key) is on.
            this.checkpointManager.DebugDrawCheckpoints();
            this.DrawDebugStatistics();
        }
    }

    private void DoDebugControls()
    {
        /// **Debug Controls**
        if (BuildConfig.Profile == GameBuildProfile.DEBUG)
        {
            if (Input.GetKeyDown(KeyCode.D))
            {
                BuildConfig.DebugDrawEnabled = !BuildConfig.DebugDrawEnabled;
            }
            /// Disable Crashes
            if (Input.GetKeyDown(KeyCode.I))
            {
                this._player.crashingEnabled = !this._player.crashingEnabled;
            }
            /// Force Crash (Debug)
            if (Input.GetKey(KeyCode.C))
            {
                this._player.Crash(CrashReason.ForcedCrash);
            }

            float moveAmount = 0;
            if (Input.GetKey(KeyCode.Period)) /// Move Forward Quickly
            {
                // The amount is scaled by frame time, so the speed is about 1000 units per second;
                // at 60 fps that is about 16.7 units per frame.
                moveAmount = 1000 * Time.deltaTime;
            }
            else if (Input.GetKey(KeyCode.Comma)) /// Move Backward Quickly
            {
                moveAmount = -1000 * Time.deltaTime;
            }

            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) /// Move Super Quickly
            {
                // With Shift held the speed becomes 12,500 units per second in either direction.
                moveAmount *= 12.5f;
            }

            // Unity's bool check on an Object is false for a destroyed player as well as null, so
            // debug movement is skipped between a despawn and the next spawn.
            if (moveAmount != 0 && this._player)
            {
                this._player.Move(moveAmount);
            }
        }
    }


    /* Debug functionality  */
    private void DrawDebugStatistics()
    {
        // Reports the frame rate of the last frame only (1 / deltaTime), so the number jumps from
        // frame to frame.
        Color customGreen = new Color(0f/255f, 158f/255f, 64f/255f); /// Custom green color

        float fps = 1.0f / Time.deltaTime;
        // Bytes are converted to megabytes; for example, 52,428,800 bytes shows as 50 MB.
        float totalMemory = System.GC.GetTotalMemory(false) / 1024f / 1024f; /// Find the total memory usage

        // Draw the Framerate
        DebugDraw.DrawText("Framerate: " + fps,
            new Vector3(10, Screen.height - 10, 1),
            new Vector2(Screen.width, 50),
            customGreen, 7, TextAnchor.MiddleLeft, 1f, 0f);

        // Draw the memory
        DebugDraw.DrawText("Memory: " + totalMemory + " MB",
            new Vector3(10, Screen.height - 20, 1),
            new Vector2(Screen.width, 50),
            customGreen, 7, TextAnchor.MiddleLeft, 1f, 0f);

        
        // Draw the Raw Distance Traveled
        DebugDraw.DrawText("Raw Distance Traveled: " + this.distanceTravelled,
            new Vector3(10, Screen.height - 30, 1),
            new Vector2(Screen.width, 50),
            customGreen, 7, TextAnchor.MiddleLeft, 1f, 0f);
            
        // The build id goes near the bottom-left corner at a fixed size, apart from the green
        // statistics at the top.
        DebugDraw.DrawText("BuildVersion: " + BuildVersion.BuildId(),
            Vector2.one * 10,
            new Vector2(100,50),
            Color.white, 10, TextAnchor.MiddleLeft, 1f, 0f);
    }

    /// <summary>
    /// Called when the player moves. Updates the distance travelled, the distance achievements
    /// and pans all level panners by the moved distance.
    /// </summary>
    /// <param name="player">Player.</param>
    /// <param name="distance">Distance.</param>
    private void OnPlayerMoved(Player player, float distance)
    {
        // Tutorial handling comes first: the first movement replaces the overlay with the game UI,
        // and passing the threshold turns the tutorial off for good.
        if (CanShowTutorial())
        {
            if (UIManager.Main.GetMenu<TutorialOverlayMenu>().IsVisible())
            {
                UIManager.Main.HideMenu<TutorialOverlayMenu>();
                UIManager.Main.ShowMenu<GameUIMenu>();
            }
            // This is the only place disableTutorialText becomes true; the value is persisted so
            // later sessions skip the tutorial as well.
            if (Main.GetDistanceTravelledRaw() > this.distanceToDisableTutorialText)
            {
                this.disableTutorialText = true;
                PlayerConfig.Set("DisableTutorialText", true);
            }
        }
            
        // Each call restarts the hide timer, so while the player is still inside the first 5 units
        // the power-up menu stays up until it has been still for the full delay.
        if (this.distanceTravelled < 5f) {
        	// Handles case where user quickly died before the GameOverMenu popped.
	        HidePowerupMenuAfterDelay();
        }
        /// Determine the Distance the Player has travelled
        var oldDistanceDisplay = this.GetDistanceTravelledDisplay();
        // The display value is compared before and after the move, so the achievement counters
        // grow in whole display units.
        this.distanceTravelled += distance;
        var newDistanceDisplay = this.GetDistanceTravelledDisplay();
        
        // Rounding means small moves often give 0; for example, 10.4 to 10.6 with multiplier 1
        // rounds from 10 to 11 and gives 1.
        var deltaDistance = newDistanceDisplay - oldDistanceDisplay;

        // Only forward display gains count; the negative moves from Reset and rewinds never lower
        // the achievement totals.
        if(deltaDistance > 0)
        {
	        // Distance Achievements
	        this.tenKmDistanceStepCtr = PlayerConfig.Get<float>("tenKmDistanceStepCtr", 0);
	        this.tenKmDistanceTotalCtr = PlayerConfig.Get<float>("tenKmDistanceTotalCtr", 0);
	        this.fiftyKmDistanceStepCtr = PlayerConfig.Get<float>("fiftyKmDistanceStepCtr", 0);
	        this.fiftyKmDistanceTotalCtr = PlayerConfig.Get<float>("fiftyKmDistanceTotalCtr", 0);

	        this.tenKmDistanceStepCtr += deltaDistance;
	        this.tenKmDistanceTotalCtr += deltaDistance;
	        this.fiftyKmDistanceStepCtr += deltaDistance;
	        this.fiftyKmDistanceTotalCtr += deltaDistance;
	
	        Debug.Log("UPDATE TRAVELLED TICK: " + deltaDistance);
	        Debug.Log("tenKmDistanceStepCtr: " + this.tenKmDistanceStepCtr);
	        Debug.Log("tenKmDistanceTotalCtr: " + this.tenKmDistanceTotalCtr);
	        Debug.Log("fiftyKmDistanceStepCtr: " + this.fiftyKmDistanceStepCtr);
	        Debug.Log("fiftyKmDistanceTotalCtr: " + this.fiftyKmDistanceTotalCtr);
	
	        // Progress is sent every 400 display units as a fraction of 10,000; for example, a
	        // total of 5,000 reports 0.5.
	        if(this.tenKmDistanceStepCtr >= 400f) {
	            SocialGameServices.Main.LogAchievementProgress("Distance5", tenKmDistanceTotalCtr/10000f);
	            this.tenKmDistanceStepCtr = 0;
	        }
	
	        // Progress is sent every 2,000 display units with the running total divided by 50,000.
	        if(this.fiftyKmDistanceStepCtr >= 2000f) {
	            SocialGameServices.Main.LogAchievementProgress("Distance6", tenKmDistanceTotalCtr/50000f);
	            this.fiftyKmDistanceStepCtr = 0;
	        }
	
	        // The updated counters are written back on every tick that had a gain;
	        // PlayerConfig.Save is called later, on crash.
	        PlayerConfig.Set<float>("tenKmDistanceStepCtr", tenKmDistanceStepCtr);
	        PlayerConfig.Set<float>("tenKmDistanceTotalCtr", tenKmDistanceTotalCtr);
	        PlayerConfig.Set<float>("fiftyKmDistanceStepCtr", fiftyKmDistanceStepCtr);
	        PlayerConfig.Set<float>("fiftyKmDistanceTotalCtr", fiftyKmDistanceTotalCtr);       
        }

        // Checks the distance from before this move, so each milestone fires on the first move
        // after it is passed. The flags are never reset, so each fires at most once per manager
        // lifetime.
        if (oldDistanceDisplay > 25 && !distance1Logged)
        {
            distance1Logged = true;
            SocialGameServices.Main.LogAchievement("Distance1");
        }
        if (oldDistanceDisplay > 50 && !distance2Logged)
        {
            distance2Logged = true;
            SocialGameServices.Main.LogAchievement("Distance2");
        }

        if (oldDistanceDisplay > 100 && !distance3Logged)
        {
            distance3Logged = true;
            SocialGameServices.Main.LogAchievement("Distance3");
        }

        if (oldDistanceDisplay > 200 && !distance4Logged)
        {
            distance4Logged = true;
            SocialGameServices.Main.LogAchievement("Distance4");
        }


		// Each panner is first given the absolute distance and then panned by the step, so panners
		// stay in line even after resets.
		foreach (var panner in LevelPanner.AllPanners)
		{
			panner.SetDistanceTravelled(this.distanceTravelled); /// Have the pan know how far the distance has been traveled after resets
			panner.Pan(distance); /// pan the panner the specified distance
		}

        // Only forward moves can trigger the gate, so the rewind in Reset never reopens the
        // full-game menu.
        if (BuildConfig.IsTrial() && distance > 0 && this.HasPassedTrialDistance())
        {
            this.PauseGame();
            UIManager.Main.ShowMenu<GetFullGameMenu>();
        }
    }
    /// <summary>
    /// Per-instance milestone flags for Distance1 to Distance4; RestartGame does not clear them.
    /// </summary>
    private bool distance1Logged;
    private bool distance2Logged;
    private bool distance3Logged;
    private bool distance4Logged;
    
    /// <summary>
    /// Working copies of the persisted distance counters, reloaded and saved on each tick with a
    /// gain.
    /// </summary>
    private float tenKmDistanceStepCtr;
    private float tenKmDistanceTotalCtr;
    private float fiftyKmDistanceStepCtr;
    private float fiftyKmDistanceTotalCtr;
    
    /// <summary>
    /// Replaces any pending hide with a new one, so repeated calls push the hide back instead of
    /// stacking. The default delay is 3 seconds.
    /// </summary>
    private void HidePowerupMenuAfterDelay() {
        if (hidePowerupMenuCoroutine != null)
            StopCoroutine(hidePowerupMenuCoroutine);
        hidePowerupMenuCoroutine = StartCoroutine(HidePowerupMenuAfterDelayCoroutine(AppConfig.Get<float>("Powerups.HidePowerupMenuAfterTime", 3)));
        
    }
    
    /// <summary>
    /// Clears the handle when it finishes, so later checks see no pending hide.
    /// </summary>
    private IEnumerator HidePowerupMenuAfterDelayCoroutine(float delay) {
        yield return new WaitForSeconds(delay);
        UIManager.Main.ShowMenu<GameUIMenu>();
        UIManager.Main.HideMenu<PowerUpMenu>();
        hidePowerupMenuCoroutine = null;
    }

    /// <summary>
    /// True from SpawnPlayer until a crash or ReturnToMainMenu; OnApplicationPause reads it through
    /// IsPlaying.
    /// </summary>
    private bool _isPlaying;
    private void OnPlayerCrashed(Player player, CrashReason reason)
    {
        // The pending power-up hide is cancelled and both in-run menus are hidden at once, so
        // nothing shows a menu over the crash sequence.
        this._isPlaying = false;
        if (hidePowerupMenuCoroutine != null) {
            StopCoroutine(hidePowerupMenuCoroutine);
        }
        UIManager.Main.HideMenu<PowerUpMenu>();
        UIManager.Main.HideMenu<GameUIMenu>();

        // Persistent lifetime crash count. The equality checks award Crash1 on exactly the 25th
        // crash and Crash2 on exactly the 100th.
        int numberOfCrashes = PlayerConfig.Get<int>("NumCrashes", 0);
        numberOfCrashes++;
        PlayerConfig.Set("NumCrashes", numberOfCrashes);

        if (numberOfCrashes == 25)
        {
            SocialGameServices.Main.LogAchievement("Crash1");
        }
        else if (numberOfCrashes == 100)
        {
            SocialGameServices.Main.LogAchievement("Crash2");
        }

        // Closes the timed event that SpawnPlayer opened, adding the final crystals and display
        // distance.
        Analytics.Main.EndTimedEvent("FromStartToCrashSession",
            Analytics.MakeParams(
                "CrystalCount", Inventory.Crystals.ToString(), 
                "DistanceTravelled", GetDistanceTravelledDisplay().ToString())
            );
        Analytics.Main.LogEvent("Crashed",
                Analytics.MakeParams(
                    "Reason", reason.ToString(),
                    "CurrentBlock", LevelPanner.MainPanner.GetCurrentBlockID(), 
                    "DistanceTravelled", GetDistanceTravelledDisplay().ToString(),
                    "NumOfPlayAttempts", numOfPlayAttempts.ToString()
                    )
            );

        Analytics.Main.LogEvent("NumberOfPlayAttemptsSoFar",
            Analytics.MakeParams(
                "NumOfPlayAttempts", numOfPlayAttempts.ToString()
            )
        );

        // Writes the persisted counters to storage before the delayed crash sequence starts.
        PlayerConfig.Save();
        StartCoroutine(_DoPlayerCrashed());
    }

    /// <summary>
    /// Waits 1.5 scaled seconds in total before input is disabled and the end-of-run screens
    /// appear.
    /// </summary>
    private IEnumerator _DoPlayerCrashed()
    {
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(1f); //gives time for powerups to animate in
        PlayerController.Main.DisableInput();
        var currentScore = this.GetDistanceTravelledDisplay();
        float currentBestScore = GetBestScore();
        // Only a strictly higher display score counts. The old best is passed to listeners before
        // SetNewBestScore overwrites it.
        if (currentScore > currentBestScore)
        {
            Analytics.Main.LogEvent("NewHighScore",
                Analytics.MakeParams(
                    "Score", currentScore.ToString(),
                    "PreviousHighScore", currentBestScore.ToString()
                ));

            //Report Leaderboard Score
            string mainLeaderboardId = AppConfig.Get<string>("App.MainLeaderboardIDAndroid");
            // The score is reported only when a leaderboard id is configured and the social
            // service says it is available.
            if (mainLeaderboardId != null && SocialGameServices.Main.IsAvailable()) {
                SocialGameServices.Main.ReportScore(mainLeaderboardId, currentScore);
            }
            
            if (onNewHighScoreDelegate != null)
            {
                onNewHighScoreDelegate(currentBestScore, currentScore);
            }
            SetNewBestScore(currentScore);
        }
        
        // Dispatched on every crash, whether or not a continue follows.
        this.GetContext().GetEventDispatcher().DispatchEvent<GameEndedEvent>(new GameEndedEvent());
        
        // The level-up path counts the reward, shows the reward menu and waits for it to close. It
        // may show a second reward after a reward ad, may ask for a rating, then opens the
        // continue menu.
        if (this.didLevelUp)
        {
            this.didLevelUp = false;
            var gotRewardbefore = PlayerConfig.Get<int>("Rewarded", 0);
            var newRewardValue = gotRewardbefore + 1;
			PlayerConfig.Set<int>("Rewarded", newRewardValue);
			Analytics.Main.LogEvent("GotReward", Analytics.MakeParams("TimesHaveBeenRewarded", newRewardValue.ToString(), "NumOfPlayAttempts", numOfPlayAttempts.ToString()));
            
            yield return new WaitForSeconds(1f);
            
            UIManager.Main.ShowMenu<RewardMenu>();
            // Polls once per frame until the menu is hidden, so the following steps wait for the
            // player.
            while (UIManager.Main.GetMenu<RewardMenu>().IsVisible())
            {
                yield return null;
            }

            //Give player the option to double their level up reward via an unskippable ad.
	        if (UIManager.Main.GetMenu<RewardMenu>().WatchedRewardAd)
	        {
	            // A watched reward ad adds one more level, and the reward menu is shown again for
	            // it.
	            GetContext().GetService<PlayerLevelService>().IncrementLevel();
	            yield return new WaitForSeconds(0.5f);
                UIManager.Main.ShowMenu<RewardMenu>();
	            while (UIManager.Main.GetMenu<RewardMenu>().IsVisible())
	            {
	                yield return null;
	            }
	        }
	        // Cleared so the next level-up starts without an earlier ad counting.
	        UIManager.Main.GetMenu<RewardMenu>().WatchedRewardAd = false;

            yield return new WaitForSeconds(1f);

            bool hasRatedApp = PlayerConfig.Get<bool>("HasRatedApp", false);
            int numRewardsReceived = PlayerConfig.Get<int>("NumRewardsReceived", 0);
            numRewardsReceived ++;
            PlayerConfig.Set<int>("NumRewardsReceived", numRewardsReceived);
            // The count includes this reward, so the prompt appears on the 2nd, 5th and 11th
            // reward until the player accepts once.
            HashSet<int> ratingRewardLevels = new HashSet<int>() {2, 5, 11};
            if (!hasRatedApp && ratingRewardLevels.Contains(numRewardsReceived))
            {
                string ratingMessageTitle = AppConfig.Get<string>("General.Rating.PromptTitle", "Rating Prompt Title");
                string ratingMessageMessage = AppConfig.Get<string>("General.Rating.PromptMessage", "Rating Prompt Message");
                string ratingButtonYes = AppConfig.Get<string>("General.Rating.ButtonConfirm", "Yes");
                string ratingButtonNo = AppConfig.Get<string>("General.Rating.ButtonReject", "No");
                Analytics.Main.LogEvent("SawRatingPrompt");
                MessageMenu.Main.ShowMessage(ratingMessageTitle, ratingMessageMessage, ratingButtonNo, ratingButtonYes,
                    delegate () {
                        Analytics.Main.LogEvent("RejectedRatingPrompt");
                        MessageMenu.Main.HideMessage();
                    },
                    delegate () {
                        Analytics.Main.LogEvent("AcceptedRatingPrompt");
                        Platform.Main.ShowReviewUI();
                        PlayerConfig.Set<bool>("HasRatedApp", true);
                        MessageMenu.Main.HideMessage();
                    });
            }
            // Returns at once when no prompt was shown; otherwise it waits until either button
            // hides the message.
            while(MessageMenu.Main.IsVisible())
            {
                yield return null;
            }
            UIManager.Main.ShowMenu<DimmerMenu>();
            UIManager.Main.ShowMenu<ContinueMenu>();
        }
        else if (PlayerConfig.Get<bool>("AdsEnabled", true) && ShouldShowAd())
        {
            // LastAdTime is recorded only when the ad closes, not when it is unavailable. Both
            // callbacks preload the next view ad and end on the continue menu.
            AdManager.Main.ShowAd(AdType.View, null,
                delegate (bool adRewarded, Dictionary<string,object> rewardParams){
                    PlayerConfig.Set<int>("LastAdTime", GetCurrentTime());
                    UIManager.Main.ShowMenu<DimmerMenu>();
                    UIManager.Main.ShowMenu<ContinueMenu>();
                    AdManager.Main.PreloadAd(AdType.View);
                },
                delegate () {
                    UIManager.Main.ShowMenu<DimmerMenu>();
                    UIManager.Main.ShowMenu<ContinueMenu>();
                    AdManager.Main.PreloadAd(AdType.View);
                });
        }
        else
        {
            UIManager.Main.ShowMenu<DimmerMenu>();
            UIManager.Main.ShowMenu<ContinueMenu>();
        }

    }

    /// <summary>
    /// Whole seconds since the Unix epoch, taken from UTC and truncated to an int.
    /// </summary>
    private int GetCurrentTime() {
        return (int)(System.DateTime.UtcNow - new System.DateTime(1970,1,1)).TotalSeconds;
    }

    /// <summary>
    /// Requires both thresholds or either one, depending on config. For example, with a minimum
    /// distance of 100, a minimum interval of 300 s, 40 travelled and 400 s elapsed, the result is
    /// true with either-rule and false with both-rule.
    /// </summary>
    public bool ShouldShowAd() { // should show View Ad
        int minElapsedTime = AppConfig.Get<int>("Ads.TimePassedFromLastAdBeforeShowing");
        float minDistance = AppConfig.Get<float>("Ads.MinDistanceBeforeShowing");
        bool requireBothSettingsMet = AppConfig.Get<bool>("Ads.RequireBothSettingsMet");

        int lastAdTime = PlayerConfig.Get<int>("LastAdTime", 0);
        // With no stored LastAdTime the elapsed value is the full epoch seconds, so the time
        // condition counts as met before the first recorded ad.
        int timeElapsedSinceLastAd = GetCurrentTime() - lastAdTime;
        float currentDistanceTraveled = GetDistanceTravelledRaw();

        Logger.Log(string.Format("Last Ad Time: {0} Time Elapsed Since Last Ad: {1} Distance Travelled: {2} Min Elapsed Time: {3} Min Distance: {4}",
            lastAdTime,
            timeElapsedSinceLastAd,
			currentDistanceTraveled,
 			minElapsedTime,
            minDistance
        ));

        if( (requireBothSettingsMet && currentDistanceTraveled >= minDistance && timeElapsedSinceLastAd >= minElapsedTime) ||
        	(!requireBothSettingsMet && (currentDistanceTraveled >= minDistance || timeElapsedSinceLastAd >= minElapsedTime)) )
        	return true;
        else 
        	return false;
    }

    /// <summary>
    /// Compared on raw distance, including equality; with the default 250 the gate trips when
    /// distanceTravelled reaches 250.0.
    /// </summary>
    public bool HasPassedTrialDistance()
    {
        return (this.GetDistanceTravelledRaw() >= this.maxTrialDistance);
    }

    /// <summary>
    /// Go back to the main menu after death/exit.
    /// </summary>
    public void ReturnToMainMenu()
    {
        // Despite what you'd assume from the name, this following line is still necessary to interrupt a solid number of post-death coroutines.
        StopCoroutine("_SpawnPlayer");

        // Clearing gameStarted lets StartGame run again from the play screen; clearing _isPlaying
        // turns off focus-driven pausing.
        this.gameStarted = false;
        this._isPlaying = false;

        // Passes the GoToMainMenu reason with speed 0, so Reset rewinds the world but never
        // respawns the player.
        UIManager.Main.ShowMenu<LoadingMenu>(delegate () {
            UIManager.Main.ShowMenu<PlayScreenMenu>();
            this.RestartGame(ResetReason.GoToMainMenu, 0);
            UIManager.Main.HideMenu<LoadingMenu>();
        });
    }

    public void RestartGame()
    {
        // The public no-argument form used for a full restart; the rewind speed comes from config
        // with a default of 1.
        RestartGame(ResetReason.Restarted, AppConfig.Get<float>("Gameplay.RestartGamePanSpeed", 1f));
    }

    /// <summary>
    /// Performs all the necessary actions to ensure a fresh game instance
    /// </summary>
    public void RestartGame(ResetReason reason, float speed)
    {
        // Logged before the counters are reset, so the event carries the values of the run that is
        // ending.
        Analytics.Main.LogEvent("Restarted",
            Analytics.MakeParams(
                "CrystalCount", Inventory.Crystals.ToString(),
                "CurrentBlock", LevelPanner.MainPanner.GetCurrentBlockID(), 
                "DistanceTravelled", GetDistanceTravelledDisplay().ToString(),
                "NumOfFreeLivesLeft", Inventory.Lives.ToString()
            )
        );
        this.numTimesContinuedThisGame = 0;
        this.numContinuesPurchasedThisGame = 0;
        this.NumBrainsCollectedThisRun = 0;
        // Clears the game-over menu's stored promotional item so the next run starts without it.
        UIManager.Main.GetMenu<GameOverMenu>()._promotionalItem = null;
        // Refills lives over time in the background while Reset rewinds the world.
        StartCoroutine(RefreshLives());

        // All power-up effects are undone: crystals return to a multiplier of 1, and high jump is
        // no longer reapplied on the next spawn.
        Inventory.CrystalsMultiplier = 1;
        this.highJumpUsed = false;
        this.multiplierUsed = this.headStartUsed = false;
        // Rewinding by the negative of the full distance takes the world back to the start before
        // the player is respawned.
        StartCoroutine(this.Reset(-this.distanceTravelled, reason, speed));
        this.checkpointManager.Reset();
        MasterAudio.RestartPlaylist("PlaylistGameLoopsController");
    }

    public void ContinueGame(ContinueSource source)
    {
    	// Input is turned on at once, even though the new player appears only after Reset
    	// finishes.
    	PlayerController.Main.EnableInput();
        if (source == ContinueSource.Paid)
        {
            this.numContinuesPurchasedThisGame++;
        }
        this.numTimesContinuedThisGame++;
        Analytics.Main.LogEvent("Continued", Analytics.MakeParams(
                "Source_Free_Or_Payd", source.ToString(), 
                "CurrentBlock", LevelPanner.MainPanner.GetCurrentBlockID(), 
                "DistanceTravelled", GetDistanceTravelledDisplay().ToString(),
                "CrystalCount", Inventory.Crystals.ToString(),
                "ContinueCost", GetContinuePrice().ToString(),
                "NumContinuesThisRound", this.numTimesContinuedThisGame.ToString(), 
                "NumContinuesPurchasedThisRound", this.numContinuesPurchasedThisGame.ToString(),
                "NumOfFreeLivesLeft", Inventory.Lives.ToString()
            )
        );
        // Uses the position saved when the player crashed, so _player must still be the crashed
        // instance; the result is negated to rewind back to that checkpoint.
        var resetDistance = this.checkpointManager.GetDistanceFromLastCheckpoint(this._player.CrashedPosition()); /// Find the x distance to the last checkpoint
        var resetSpeed = AppConfig.Get<float>("Gameplay.ContinueGamePanSpeed", 1f);
        StartCoroutine(this.Reset(-resetDistance, ResetReason.Continued, resetSpeed));
    }

    /// <summary>
    /// Mutes SFX and pans the camera, hides and removes the old player and pogos while rewinding
    /// the world, then resets panners and decides whether to respawn.
    /// </summary>
    private IEnumerator Reset(float resetDistance, ResetReason resetReason, float resetSpeed)
    {
        MasterAudio.MuteBus("SFX");
        
        // A continue pans the camera to the checkpoint's height; restart and return-to-menu pan it
        // to height 0.
        if (resetReason == ResetReason.Continued) {
            CameraFollow.Main.PanTo(this.checkpointManager.GetLastCheckpointPosition().y, resetSpeed);
        } else {
            CameraFollow.Main.PanTo(0, resetSpeed);
        }

        if (this._player != null)
        {
            this._player.gameObject.SetActive(false);
            // FindObjectsOfType returns only active objects, so the pogos are collected before
            // they are deactivated and destroyed after the rewind.
            var pogos = FindObjectsOfType<Pogo>();
            foreach (var pogo in pogos)
            {
                pogo.gameObject.SetActive(false);
            }

            // Routes every rewind step through the player's own moved delegate, so OnPlayerMoved
            // and any other subscribers see the negative distance.
            yield return StartCoroutine(Player.MoveAbsoluteDistance(resetDistance, resetSpeed, delegate(Player player, float dist) {
                this._player.onPlayerMovedDelegate(player, dist);
            }));
            
            Destroy(this._player.gameObject);
            // Clears the static player reference together with the destroyed object; _SpawnPlayer
            // clears it again before spawning.
            Player.Main = null;

            foreach (var pogo in pogos)
            {
                Destroy(pogo.gameObject);
            }
        }
        
        MasterAudio.UnmuteBus("SFX");

        // A restart picks a new theme and fully resets the panners flagged for it. Continue and
        // return-to-menu only reset the main panner's current blocks.
        if (resetReason == ResetReason.Restarted)
        {
            this.RandomizeTheme();
            foreach (var panner in LevelPanner.AllPanners)
            {
                if (!panner.shouldResetOnRestart)
                    continue;
                panner.Reset();
            }
        } else {
        	LevelPanner.MainPanner.ResetCurrentBlocks() ;
		}

        // Cancels a pending power-up-menu hide so it cannot fire while the next player is being
        // set up.
        if (hidePowerupMenuCoroutine != null) {
            StopCoroutine(hidePowerupMenuCoroutine);
            hidePowerupMenuCoroutine = null;
        }

        // A restart with the tutorial still active shows the tutorial menu, which later spawns the
        // player through TutorialMenuComplete. Continue spawns directly, and return-to-menu spawns
        // nothing.
        if (resetReason == ResetReason.Restarted &&
            this.CanShowTutorial())
        {
            UIManager.Main.ShowMenu<TutorialMenu>();
        } else if (resetReason != ResetReason.GoToMainMenu)
        {
            this.SpawnPlayer(resetReason == ResetReason.Restarted);
        }
    }

    /// <summary>
    /// Adds one life every half second until the configured maximum (default 5). For example, 2
    /// lives gain one each at 0, 0.5 and 1.0 seconds to reach 5; at or above the maximum nothing
    /// changes.
    /// </summary>
    private IEnumerator RefreshLives() {
		int maxLives = AppConfig.Get<int>("Gameplay.NumLives", 5);
        while (Inventory.Lives < maxLives)
        {
	        Inventory.Lives++;
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Quits the game.
    /// </summary>
    public void QuitGame()
    {
        UnityEngine.Application.Quit();
    }

    /// <summary>
    /// Determines whether this instance is playing.
    /// </summary>
    /// <returns><c>true</c> if this instance is playing; otherwise, <c>false</c>.</returns>
    public bool IsPlaying()
    {
        return this._isPlaying;
    }

    /// <summary>
    /// Determines whether this instance is paused.
    /// </summary>
    /// <returns><c>true</c> if this instance is paused; otherwise, <c>false</c>.</returns>
    public bool IsPaused()
    {
        // Paused means a time scale of exactly 0, which only PauseGame sets here.
        return Time.timeScale == 0;
    }

    /// <summary>
    /// Pauses the game.
    /// </summary>
    public void PauseGame()
    {
        // Freezes scaled time, which also stops every WaitForSeconds coroutine in this class;
        // audio is not muted here.
        Time.timeScale = 0;
    }

    /// <summary>
    /// Uns the pause game.
    /// </summary>
    public void UnPauseGame()
    {
        // Restores normal time, then calls Unmute, which brings audio back only if no other mute
        // requests remain and the player hasn't muted audio.
        Time.timeScale = 1;
        Unmute();
    }

    /// <summary>
    /// Holds the spawn argument for _SpawnPlayer, because that coroutine is started by name with no
    /// parameters.
    /// </summary>
    private bool _startingFromBeginning; /// Is the player beginning the run at the beginning of the game
    /// <summary>
    /// Spawn the player in the game
    /// </summary>
    private void SpawnPlayer(bool startingFromBeginning)
    {
        this._isPlaying = true;

        // Persistent count of runs started. The value before the increment becomes this run's
        // attempt number.
        numOfPlayAttempts = PlayerConfig.Get<int>("SessionFromBeginningToCrash", 0);
        PlayerConfig.Set("SessionFromBeginningToCrash", numOfPlayAttempts+1);

        // Opened for every spawn and closed in OnPlayerCrashed, so each life, continues included,
        // is timed on its own.
        Analytics.Main.StartTimedEvent("FromStartToCrashSession",
            Analytics.MakeParams(
                "StartingFromBeginning", startingFromBeginning.ToString(), 
                "CrystalCount", Inventory.Crystals.ToString(),
                "NumOfPlayAttempts", numOfPlayAttempts.ToString()
        ));

        this._startingFromBeginning = startingFromBeginning;
        // Started by its name string so ReturnToMainMenu can stop a spawn in progress with
        // StopCoroutine using the same name.
        StartCoroutine("_SpawnPlayer"); /// Spawn the player in
    }
    
    private IEnumerator _SpawnPlayer()
    {
		// Preloads the next view ad and reward ad at each spawn, ready for the crash flow.
		AdManager.Main.PreloadAd(AdType.View);
        AdManager.Main.PreloadAd(AdType.Reward);

        yield return new WaitForSeconds(0.25f);
        
        Player.Main = null;

        // The world position of the viewport's top edge; only its y value is used.
        var screenMax = Camera.main.ViewportToWorldPoint(new Vector3(0f, 1f, 0f));
        
        var pos = this.playerSpawnPoint.transform.position;
        // Moves the spawn point itself 2 units above the visible top edge, and the player is
        // spawned there.
        pos.y = screenMax.y + GameManager.kSpawnDistanceAboveScreen;
        this.playerSpawnPoint.transform.position = pos;
        
        var playerDef = GetContext().GetService<UnlockablesService>().GetPlayerDefinition();
        var spawnedPlayer = Player.Spawn(playerDef, this.playerSpawnPoint);
        // Delegates and UI are wired before PlayerSpawnedEvent is dispatched, so subscribers get a
        // fully hooked player.
        OnPlayerSpawned(spawnedPlayer);
        GetContext().GetEventDispatcher().DispatchEvent<PlayerSpawnedEvent>(new PlayerSpawnedEvent(){player = spawnedPlayer});
        
        // The player stays inactive for 0.25 seconds after spawning, then is activated.
        spawnedPlayer.SetInactive();
        
        yield return new WaitForSeconds(0.25f);
        
        spawnedPlayer.SetActive();

        // The cast throws if the definition's pogo is not an UnlockablePogo. The bonus life is
        // given only on fresh runs, never on continues.
        UnlockablePogo pogo = (UnlockablePogo) playerDef.pogo;
        if (this._startingFromBeginning && pogo.GivesExtraLife) {
            Inventory.Lives ++;
        }

        // Dispatched once the player is active, at the end of every spawn.
        GetContext().GetEventDispatcher().DispatchEvent<GameStartedEvent>(new GameStartedEvent());
    }
    
    /// <summary>
    /// a function to calculate the price to continue the game
    /// </summary>
    /// <returns></returns>
    public int GetContinuePrice()
    {
        // The price is base × multiplier^paid continues, rounded. With the defaults 100 and 1.1
        // the prices are 100, 110, 121, then 133.
        float multiplier = AppConfig.Get<float>("Gameplay.ContinueCostMultiplier", 1.1f);
        int baseCost = AppConfig.Get<int>("Gameplay.ContinueCost", 100);
        return Mathf.RoundToInt(baseCost * Mathf.Pow(multiplier, numContinuesPurchasedThisGame));
    }
    
    /// <summary>
    /// a gettter for the current distance travelled. Multiplies the distanceTravelled
    /// by a configurable multiplier.
    /// </summary>
    /// <returns></returns>
    public int GetDistanceTravelledDisplay()
    {
        // Scales the raw distance and rounds to a whole number; for example, 10.3 raw with a
        // multiplier of 1.5 gives 15.45, shown as 15.
        var distanceMultiplier = AppConfig.Get<float>("Gameplay.DistanceTravelledDisplayMultiplier", 1f);
        return Mathf.RoundToInt(GameManager.Main.distanceTravelled * distanceMultiplier);
    }

    /// <summary>
    /// a getter for the raw distance travelled
    /// </summary>
    /// <returns></returns>
    public float GetDistanceTravelledRaw()
    {
        return this.distanceTravelled;
    }

    /// <summary>
    /// a getter for the best score
    /// </summary>
    /// <returns></returns>
    public int GetBestScore()
    {
        // Stored as a whole display score, in the same units as GetDistanceTravelledDisplay.
        return PlayerConfig.Get<int>("HighestScore", 0);
    }

    /// <summary>
    /// a setter for the best score
    /// </summary>
    /// <param name="bestScore"></param>
    public void SetNewBestScore(int bestScore)
    {
        PlayerConfig.Set<int>("HighestScore", bestScore);
    }

    /// <summary>
    /// determines if the game is muted.
    /// </summary>
    /// <returns></returns>
    public bool IsMuted()
    {
        return this.isMuted;
    }

    /// <summary>
    /// mutes the game and all audio playlists.
    /// </summary>
    public void Mute()
    {
        // Each call adds one mute request and silences all audio at once.
        numMuteRequests ++;
        MasterAudio.MuteEverything();
        isMuted = true;
    }

    /// <summary>
    /// unmutes the game and all audio playlists.
    /// </summary>
    public void Unmute()
    {
        // Takes one request off, and unmutes only when none remain and the player setting is below
        // 1. For example, two Mute calls need two Unmute calls. The count is set back to 0 on
        // unmute, and the playlists fade to full volume over 0.3 seconds.
        numMuteRequests --;
        bool audioMutedByPlayer = (PlayerConfig.Get<int>("AudioMutedByPlayer", 0) >= 1);
        if (numMuteRequests <= 0 && !audioMutedByPlayer)
        {
            numMuteRequests = 0;
            MasterAudio.UnmuteEverything();
            MasterAudio.ResumeAllPlaylists();
            MasterAudio.FadeAllPlaylistsToVolume(1, 0.3f);
            this.isMuted = false;
        }
    }

    /// <summary>
    /// Randomize the theme of the level.
    /// </summary>
    public void RandomizeTheme()
    {
        // Random.Range with int arguments leaves out the upper bound, so with 3 themes the index
        // is 0, 1 or 2.
        if (this.levelThemes.Length < 1 || !this.randomizeTheme)
            return;
        var nextThemeIndex = Random.Range(0, this.levelThemes.Length);
        var nextTheme = this.levelThemes[nextThemeIndex];
        Logger.Log("Randomized Theme: " + nextTheme.level);

        // Each panner is optional; a missing panner is skipped while the other still gets its part
        // of the theme.
        if (this.pannerMain != null)
        {
            this.pannerMain.SetTheme(nextTheme.level, true);
        }
        if (this.pannerBackground != null)
        {
            this.pannerBackground.SetTheme(nextTheme.background, true);
        }
    }
	#endregion

}
