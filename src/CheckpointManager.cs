/*
 * Tracks the ground position of the last checkpoint the player reached, and shows an indicator
 * there. Each PlayerSpawnedEvent hooks the player's crash, move and despawn callbacks and starts
 * from the spawn ground point. On each move, the stored position and indicator shift left by the
 * reported distance. Unpassed checkpoints that the player has crossed are then marked passed, and
 * this stops after a crash until the next spawn. Listeners hear about new checkpoints through a
 * static delegate.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Linq;

public class CheckpointManager : Cydalor.Core.CoreBehaviour
{
    public GameObject checkpointIndicatorPrefab;

    public delegate void CheckpointPassed(Checkpoint cp);
    /// <summary>
    /// Starts as an empty delegate so that invoking it with no subscribers cannot hit null.
    /// </summary>
    public static CheckpointPassed onCheckpointPassedDelegate = delegate(Checkpoint a) { };

    private Vector3 lastCheckpoint;
    private GameObject checkpointIndicator;

    /// <summary>
    /// A checkpoint counts as reached when the player is within this distance before it.
    /// </summary>
    private const float kCheckpointBuffer = 0.01f;

    /// <summary>
    /// Cleared on crash: moves still shift positions, but no new checkpoint is taken until the next
    /// spawn.
    /// </summary>
    private bool updateCheckpoints;

    private Cydalor.Core.Event.EventHandle<PlayerSpawnedEvent> playerSpawnedEventHandle;

    protected override void OnEnable()
    {
        playerSpawnedEventHandle = GetContext().GetEventDispatcher().Subscribe<PlayerSpawnedEvent>(OnPlayerSpawned);
    }

    protected override void OnDisable()
    {
        GetContext().GetEventDispatcher().Unsubscribe<PlayerSpawnedEvent>(playerSpawnedEventHandle);
    }

    public void Reset()
    {
        Destroy(checkpointIndicator);
        checkpointIndicator = null;
    }

    private void OnPlayerSpawned(PlayerSpawnedEvent evt)
    {
        evt.player.onCrashedDelegate += OnPlayerCrashed;
        evt.player.onPlayerMovedDelegate += OnPlayerMoved;
        evt.player.onDespawnedDelegate += OnPlayerDespawned;
        updateCheckpoints = true;
        lastCheckpoint = evt.player.transform.position;
        // Snaps the spawn point to the ground below it.
        Player.GetGroundPosition(lastCheckpoint, ref lastCheckpoint);

        // Checkpoints already at or behind the spawn are marked passed quietly, with no indicator
        // or delegate call, so later moves never trigger them.
        foreach (Checkpoint checkpoint in LevelPanner.AllCheckpoints)
        {
            if ((Player.Main != null) && (checkpoint.passed == false))
            {
                if (evt.player.transform.position.x >= (checkpoint.transform.position.x - kCheckpointBuffer))
                {
                    checkpoint.passed = true;
                }
            }
        }
    }

    private void OnPlayerDespawned(Player player)
    {
        player.onCrashedDelegate -= OnPlayerCrashed;
        player.onPlayerMovedDelegate -= OnPlayerMoved;
        player.onDespawnedDelegate -= OnPlayerDespawned;
    }

    void OnPlayerCrashed(Player player, CrashReason reason)
    {
        updateCheckpoints = false;
    }

    void OnPlayerMoved(Player player, float distance)
    {
        // Moves x by minus distance, as does the indicator below, so both track the movement
        // reported for the player.
        lastCheckpoint = lastCheckpoint + (Vector3.left * distance);

        if (checkpointIndicator)
        {
            Vector3 cpIndicatorPos = checkpointIndicator.transform.position;
            cpIndicatorPos = cpIndicatorPos + (Vector3.left * distance);

            checkpointIndicator.transform.position = cpIndicatorPos;
        }

        if (updateCheckpoints)
        {
            foreach (Checkpoint checkpoint in LevelPanner.AllCheckpoints)
            {
                if ((Player.Main != null) && (checkpoint.passed == false))
                {
                    if (Player.Main.transform.position.x > (checkpoint.transform.position.x - kCheckpointBuffer))
                    {
                        // Only checkpoints at or ahead of the current recorded x may replace it.
                        if (checkpoint.transform.position.x >= lastCheckpoint.x)
                        {
                            checkpoint.passed = true;
                            lastCheckpoint = checkpoint.transform.position;
                            // Probes for ground from 10 units above the checkpoint so that the
                            // stored point lies on the surface.
                            Player.GetGroundPosition(lastCheckpoint + Vector3.up * 10f, ref lastCheckpoint);

                            SetIndicator(checkpoint);
                            onCheckpointPassedDelegate(checkpoint);
                        }
                    }
                }
            }
        }
    }

    public Vector3 GetLastCheckpointPosition()
    {
        return lastCheckpoint;
    }

    public float GetDistanceFromLastCheckpoint(Vector3 position)
    {
        // Both branches give position.x minus the checkpoint x. Example: position 3 and checkpoint
        // 5 give -2, which is negative when behind.
        float distanceFromCheckpoint = position.x - lastCheckpoint.x;

        if(lastCheckpoint.x > position.x)
        {
            distanceFromCheckpoint = -(lastCheckpoint.x - position.x);
        }

        return distanceFromCheckpoint;
    }

    void SetIndicator(Checkpoint cp)
    {
        // The old indicator plays its "Hide" tween and a sound if it has one, and is destroyed
        // after 3 seconds; only the new indicator is shifted by later moves.
        if (checkpointIndicator)
        {
            iTweenEvent[] tweens = checkpointIndicator.GetComponentsInChildren<iTweenEvent>();

            if (tweens.Length > 0)
            {
                iTweenEvent hideTween = tweens.FirstOrDefault(tween => tween.tweenName == "Hide");

                if (hideTween != null)
                {
                    hideTween.Play();
                    MasterAudio.PlaySound3DAtTransform("FlashWoosh1", null);
                }
            }

            Destroy(checkpointIndicator, 3);
        }

        checkpointIndicator = (GameObject) Instantiate(checkpointIndicatorPrefab, cp.transform.position, Quaternion.identity);
    }

    public void DebugDrawCheckpoints()
    {
        // Fixed Y of 15 and Z of 3 for the debug marker; only X follows the checkpoint.
        Vector3 point = new Vector3(lastCheckpoint.x, 15, 3);
        DebugDraw.DrawCircle(point, 0.3f, Vector3.forward, Color.red, 1f);
        DebugDraw.DrawText("Checkpoint", Camera.main.WorldToScreenPoint(point) + new Vector3(3, 10), new Vector2(100, 50), Color.red, 7, TextAnchor.MiddleLeft, 1f, 0f);
    }
}
