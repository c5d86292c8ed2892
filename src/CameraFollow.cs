/*
 * Keeps the camera following the player vertically, moving only when the player leaves a band
 * between two viewport heights. A PlayerSpawnedEvent sets the target and hooks its bounce and
 * despawn callbacks. Following turns on only after a bounce, and FixedUpdate then smooth-damps
 * toward a position derived from the band, never dropping below the start height. PanTo turns
 * following off and runs an eased coroutine that covers a fixed distance instead. Both paths pass
 * each frame's vertical change to every LevelPanner, so the panners move by the same amount as the
 * camera.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class CameraFollow : Cydalor.Core.CoreBehaviour
{
    /// <summary>
    /// Static handle assigned in Awake; each new instance replaces the previous one.
    /// </summary>
    public static CameraFollow Main;

    /// <summary>
    /// Viewport fractions (0 is the bottom edge, 1 the top): a player above this line pulls the
    /// camera up, and one below the min line pulls it down.
    /// </summary>
    public float maxScreenHeightBeforeFollow = 0.8f;
    public float minScreenHeightBeforeFollow = 0.1f;

    public float smoothTime = 1f;
    public float maxSpeed = 5f;

    /// <summary>
    /// Captured in Start; both following and PanTo treat its Y as the lowest height the camera may
    /// reach.
    /// </summary>
    private Vector3 cameraStartPosition;

    private Player target;

    private Vector3 offset;

    private Vector3 cameraTargetPosition;

    /// <summary>
    /// False until the first bounce, and reset by PanTo, so after a pan following resumes only on
    /// the next bounce.
    /// </summary>
    private bool followEnabled = false;

    /// <summary>
    /// SmoothDamp state carried between FixedUpdate calls; it must persist for the damping to stay
    /// continuous.
    /// </summary>
    private Vector3 currentVelocity;

    private const EaseType kAbsoluteMoveEaseType = EaseType.QuadraticInOut;

    /// <summary>
    /// Gap below which the camera counts as on target, so FixedUpdate does not keep making
    /// vanishing moves.
    /// </summary>
    private const float kBufferDistAroundBounds = 0.001f;

    private Cydalor.Core.Event.EventHandle<PlayerSpawnedEvent> playerSpawnedEventHandle;

    protected override void Awake()
    {
        base.Awake();

        Main = this;
    }

    protected override void Start()
    {
        cameraStartPosition = transform.position;
    }

    protected override void OnEnable()
    {
        playerSpawnedEventHandle = GetContext().GetEventDispatcher().Subscribe<PlayerSpawnedEvent>(OnPlayerSpawned);
    }

    protected override void OnDisable()
    {
        GetContext().GetEventDispatcher().Unsubscribe<PlayerSpawnedEvent>(playerSpawnedEventHandle);
    }

    private void OnPlayerSpawned(PlayerSpawnedEvent evt)
    {
        target = evt.player;
        // Paired with the removals in OnPlayerDespawned, so a despawned player stops reaching this
        // camera.
        evt.player.onDespawnedDelegate += OnPlayerDespawned;
        evt.player.onBouncedDelegate += OnBounced;
    }

    private void OnPlayerDespawned(Player player)
    {
        target = null;
        player.onDespawnedDelegate -= OnPlayerDespawned;
        player.onBouncedDelegate -= OnBounced;
    }

    private void OnBounced(Player player)
    {
        followEnabled = true;
    }

    public void PanTo(float worldYCoordinate, float panDuration)
    {
        followEnabled = false;

        // World distance from the camera's Y down to the min follow line. Example: camera at 10,
        // line at 6 gives 4, so panning to 20 aims the camera at 24 and puts world Y 20 on that
        // line.
        var followLineOffset = transform.position.y - GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0f, minScreenHeightBeforeFollow)).y;

        // checking of the position we're panning to is below the world start, and if so clamp to the world start
        var clampedTargetYCoordinate = Mathf.Max(worldYCoordinate + followLineOffset, cameraStartPosition.y);
        
        // The coroutine takes a relative distance, not an absolute target.
        StartCoroutine(_Pan(clampedTargetYCoordinate - transform.position.y, panDuration));
    }

    IEnumerator _Pan(float distance, float duration)
    {
        // A zero or negative duration ends the pan at once without moving.
        if (duration <= 0f)
        {
            yield break;
        }
        
        float remainingDistance = Mathf.Abs(distance);
        float t = 0f;
        float previousEase = 0f;

        while (remainingDistance > 0f)
        {
            yield return null;

            t += Time.deltaTime;
            t = Mathf.Clamp(t, 0f, duration);
            // Ease gives the cumulative fraction 0..1 at time t, and the difference from the last
            // frame is this frame's share. Example: distance 10 with ease going from 0.3 to 0.5
            // moves 2.
            float currentEase = Easing.Ease(0f, 1f, duration, t, kAbsoluteMoveEaseType);
            float easeThisFrame = currentEase - previousEase;
            previousEase = currentEase;

            float distanceThisFrame = distance * easeThisFrame;
            float distanceThisFrameAbs = Mathf.Abs(distanceThisFrame);

            // Snaps the rest of the distance when a step would overshoot, or when the ease has
            // stopped changing because t is clamped at duration; this guarantees that
            // remainingDistance reaches 0 and the loop ends.
            if (distanceThisFrameAbs > remainingDistance || easeThisFrame == 0f)
            {
                distanceThisFrameAbs = remainingDistance;
                distanceThisFrame = (distance < 0f) ? -remainingDistance : remainingDistance;
            }

            remainingDistance -= distanceThisFrameAbs;
            transform.position += Vector3.up * distanceThisFrame;

            // Panners get the same signed delta as the camera.
            foreach (LevelPanner panner in LevelPanner.AllPanners)
            {
                panner.VerticalPan(distanceThisFrame);
            }
        }
    }

    private void FixedUpdate()
    {
        // Nothing to follow before a spawn, after a despawn, or until a bounce.
        if ((target == null) || (!followEnabled))
        {
            return;
        }

        Vector3 currentTargetPosition = target.transform.position;

        // World Ys of the band lines are recomputed each tick because they move with the camera.
        float cameraMaxY = GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, maxScreenHeightBeforeFollow, 0)).y;
        float cameraMinY = GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, minScreenHeightBeforeFollow, 0)).y;

        if (currentTargetPosition.y > cameraMaxY)
        {
            // Moves just enough to put the player on the max line. Example: line at 12 and player
            // at 13 aims the camera 1 unit higher.
            float cameraYChange = currentTargetPosition.y - cameraMaxY;
            cameraTargetPosition = transform.position + (Vector3.up * cameraYChange);
        }
        else if (currentTargetPosition.y < cameraMinY)
        {
            float worldYStart = cameraStartPosition.y;
            float cameraYChange = cameraMinY - currentTargetPosition.y;

            // If moving down by the full gap would pass below the start height, the target becomes
            // the whole start position instead.
            if ((transform.position.y - cameraYChange) < worldYStart)
            {
                cameraTargetPosition = cameraStartPosition;
            }
            else
            {
                cameraTargetPosition = transform.position - (Vector3.up * cameraYChange);
            }
        }
        else
        {
            // Inside the band the target is the current position, so the distance check below
            // skips movement.
            cameraTargetPosition = transform.position;
        }

        if (Vector3.Distance(cameraTargetPosition, transform.position) > kBufferDistAroundBounds)
        {
            // Uses fixedDeltaTime because this runs in the physics step.
            Vector3 newPosition = Vector3.SmoothDamp(transform.position, cameraTargetPosition, ref currentVelocity, smoothTime, maxSpeed, Time.fixedDeltaTime);
            // Measured before the assignment so that the panners receive only this step's change.
            float cameraDelta = newPosition.y - transform.position.y;

            transform.position = newPosition;

            foreach (LevelPanner panner in LevelPanner.AllPanners)
            {
                panner.VerticalPan(cameraDelta);
            }
        }
    }

    /// <summary>
    /// Editor view: draws both follow lines across the full viewport width.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        var lineMinWorldBounds = GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, minScreenHeightBeforeFollow, 0));
        var lineMinWorldBounds2 = GetComponent<Camera>().ViewportToWorldPoint(new Vector3(1, minScreenHeightBeforeFollow, 0));
        var lineMaxWorldBounds = GetComponent<Camera>().ViewportToWorldPoint(new Vector3(0, maxScreenHeightBeforeFollow, 0));
        var lineMaxWorldBounds2 = GetComponent<Camera>().ViewportToWorldPoint(new Vector3(1, maxScreenHeightBeforeFollow, 0));

        Gizmos.DrawLine(lineMinWorldBounds, lineMinWorldBounds2);
        Gizmos.DrawLine(lineMaxWorldBounds, lineMaxWorldBounds2);
    }
}
