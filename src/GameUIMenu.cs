/*
 * Drives the in-run HUD: the crystal count, the distance travelled, a row of heart icons for
 * stored lives, and a score bar toward the next player level. OnEnable hooks the crystal delegate,
 * the current player's move delegate and two dispatcher subscriptions, and OnDisable undoes each
 * of them. Hearts are rebuilt in Update only when the life count changes, and Escape pauses while
 * a run is playing.
 */
using UnityEngine;
using Cydalor.Core.UI;
using Cydalor.Core.Ads;
using Cydalor.Core.Event;
using Cydalor.Core.Analytics;
using DarkTonic.MasterAudio;

public class GameUIMenu : UIMenu
{
    public Transform heartContainer;
    public GameObject heartPrefab;
    public GameObject pauseButtonsGameObject;
    public tk2dTextMesh numCrystalsText;
    public tk2dTextMesh distanceTravelledText;
    public ScoreBar scoreBar;

    /// <summary>
    /// The life count last drawn; it starts at 0, so hearts are first built on the first Update in
    /// which Lives is above 0.
    /// </summary>
    private int previousLives;

    private EventHandle<PlayerSpawnedEvent> playerSpawnedEventHandle;
    private EventHandle<BrainsLevelIncremented> brainsLevelIncrementedEventHandle;

    protected override void Start()
    {
        base.Start();
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        Inventory.onCrystalsChangedDelegate += CrystalsUpdated;

        // subscribe to the various events
        if (Player.Main != null) {
            // Hooks a player that spawned before this menu was enabled, because the spawn event
            // will not fire again for that player.
            OnPlayerSpawned(Player.Main);
        }
        // The returned handles are kept so that OnDisable removes exactly these subscriptions.
        playerSpawnedEventHandle = GetContext().GetEventDispatcher().Subscribe<PlayerSpawnedEvent>(OnPlayerSpawned);
        brainsLevelIncrementedEventHandle = GetContext().GetEventDispatcher().Subscribe<BrainsLevelIncremented>(OnBrainsCollected);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Inventory.onCrystalsChangedDelegate -= CrystalsUpdated;

        // unsubscribe
        GetContext().GetEventDispatcher().Unsubscribe<PlayerSpawnedEvent>(playerSpawnedEventHandle);
        GetContext().GetEventDispatcher().Unsubscribe<BrainsLevelIncremented>(brainsLevelIncrementedEventHandle);
        // Only the most recently spawned player is tracked, and it stays null until a player has
        // been hooked.
        if (player != null) {
           player.onPlayerMovedDelegate -= PlayerMoved;
        }
    }

    private void OnBrainsCollected(BrainsLevelIncremented evt) {
        var playerLevelService = GetContext().GetService<PlayerLevelService>();
        // Each brains-level increment refreshes the score bar with the next level's requirement
        // and the current amount from PlayerLevelService.
        scoreBar.SetBrainsRequirements(playerLevelService.GetNextLevelRequirements().BrainsRequired, playerLevelService.GetCurrentBrainsAmount());
    }


    private void OnPlayerSpawned(PlayerSpawnedEvent evt) {
        OnPlayerSpawned(evt.player);
    }

    private Player player;
    /// <summary>
    /// Remembers the player so that OnDisable can detach the move delegate, which is attached to
    /// each newly spawned player.
    /// </summary>
    private void OnPlayerSpawned(Player player) {
        this.player = player;
        player.onPlayerMovedDelegate += PlayerMoved;
    }

    protected override void Update()
    {
        base.Update();

        // Pressing escape on editor or on a PC pauses
        if (!GameManager.Main.IsPaused() && GameManager.Main.IsPlaying())
        {
            // Escape pauses only while a run is playing and not already paused.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                PlayPause();
            }
        }
        // Rebuilds the row by destroying every child heart and instantiating one per life, spaced
        // one local unit apart: for example, 3 lives place hearts at x = 0, 1 and 2.
        if (previousLives != Inventory.Lives)
        {
            previousLives = Inventory.Lives;
            
            // Destroy current ones
            foreach (Transform child in heartContainer)
            {
                Destroy(child.gameObject);
            }

            for (int i = 0; i < Inventory.Lives; i++)
            {
                GameObject heart = Instantiate(heartPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                heart.transform.parent = heartContainer;
                heart.transform.localPosition = new Vector3(i, 0, 0);
            }
        }
    }

    public void OnMenuShow()
    {
        // Crystal text and score bar are refreshed on show rather than waiting for the next change
        // event.
        numCrystalsText.text = Inventory.Crystals.ToString();
        var playerLevelService = GetContext().GetService<PlayerLevelService>();
        scoreBar.SetBrainsRequirements(playerLevelService.GetNextLevelRequirements().BrainsRequired, playerLevelService.GetCurrentBrainsAmount());
    }

    public void EnterShowingBoardsState()
    {
        EnterState("BoardsShowing");
    }

    public void ExitShowingBoardsState()
    {
        EnterState("BoardsNotShowing");
    }

    public void PlayPause()
    {
        // Pausing happens only during play; it hides this HUD and shows the dimmer and the pause
        // menu.
        if(GameManager.Main.IsPlaying())
        {
            Analytics.Main.LogEvent("PausedGame");

            GameManager.Main.PauseGame();
            UIManager.Main.HideMenu<GameUIMenu>();
            UIManager.Main.ShowMenu<DimmerMenu>();
            UIManager.Main.ShowMenu<PauseMenu>();
        }
    }

    void CrystalsUpdated()
    {
        numCrystalsText.text = Inventory.Crystals.ToString();
    }

    private void PlayerMoved(Player player, float dist)
    {
        // The dist argument is ignored; the text shows GameManager's display distance.
        int distanceTravelled = GameManager.Main.GetDistanceTravelledDisplay();
        distanceTravelledText.text = distanceTravelled.ToString();
    }
}
