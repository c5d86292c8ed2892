/*
 * Moves a pogo-riding character and reports what happens to it through delegates. Each frame
 * Update adds gravity to a purely vertical velocity, checks for landing, and while landed lets the
 * Pogo run the bounce until it reports the bounce over. It then launches the player upward and
 * sets horizontal speed from the current lean. Horizontal motion never moves the transform; it is
 * only reported through onPlayerMovedDelegate for listeners to act on. Tilt is kept as a fraction
 * of a full turn, and a crash stops Update, detaches the pogo and notifies listeners.
 */
using Cydalor.Core;
using System.Collections;
using UnityEngine;

public class Player : MonoBehaviour {
  /// <summary>
  /// Ease curve that MoveAbsoluteDistance uses to spread a distance over its duration.
  /// </summary>
  private static EaseType kAbsoluteMoveEaseType = EaseType.QuadraticInOut;

  public delegate void OnBouncedDelegate(Player player);
  public delegate void OnCrashedDelegate(Player player, CrashReason reason);
  public delegate void OnDespawnedDelegate(Player player);
  public delegate void OnJumpLandedDelegate(Player player, JumpLandingPhase phase, RaycastHit hit, Vector3 velocity);
  public delegate void OnOverleanedDelegate(Player player, float tiltAmount);
  public delegate void OnPeakedDelegate(Player player);
  public delegate void OnZombieMovedDelegate(Player player, float moveDistance);

  // Delegates.
  public OnDespawnedDelegate onDespawnedDelegate = delegate(Player a) { };
  /// <summary>
  /// Each delegate starts with an empty handler, so it can be invoked without a null check.
  /// </summary>
  public OnJumpLandedDelegate onJumpLandedDelegate = delegate(Player a, JumpLandingPhase b, RaycastHit c, Vector3 d) { };
  public OnBouncedDelegate onBouncedDelegate = delegate(Player a) { };
  public OnPeakedDelegate onPeakedDelegate = delegate(Player a) { };
  public OnCrashedDelegate onCrashedDelegate = delegate(Player a, CrashReason b) { };
  /// <summary>
  /// Receives the signed horizontal distance covered each frame, or the distance to a hit if
  /// something blocks the way.
  /// </summary>
  public OnZombieMovedDelegate onPlayerMovedDelegate = delegate(Player a, float b) { };
  public OnOverleanedDelegate onOverleanedDelegate = delegate(Player a, float b) { };

  // Members.
  public static Player Main;

  /// <summary>
  /// Scales the speed curve's output; Awake may replace it from AppConfig.
  /// </summary>
  public float maxSpeed = 30f;
  /// <summary>
  /// Lean in degrees that maps to a tilt blend of ±1; leaning past it counts as overleaning.
  /// </summary>
  public float maxTilt = 45f;
  public float tiltAcceleration = 10.0f;
  public float force = 15f;
  /// <summary>
  /// Compared with the magnitude of an obstacle collision's relative velocity.
  /// </summary>
  public float forceToCrash = 1.5f;
  public float landingForceMultiplier = 1f;
  public float gravity = 20f;
  public float groundSensorDistance = 9999f;
  public float baseWidth = 0.4f;
  /// <summary>
  /// A new landing is accepted only once this many seconds have passed since the last one.
  /// </summary>
  public float minDurationBetweenBounces = 0.25f;
  public bool crashingEnabled = true;

  /// <summary>
  /// Evaluated at the absolute tilt blend (0..1) and multiplied by maxSpeed.
  /// </summary>
  public AnimationCurve speedAccelerationCurve;
  /// <summary>
  /// Evaluated at the lean's distance from upright, scaled to 0..1, where 1 means half a turn.
  /// </summary>
  public AnimationCurve tiltAccelerationCurve;

  public Rigidbody torso;

  [HideInInspector]
  public Pogo pogoStick;
  public SpawnPoint pogoSpawnPoint;

  [HideInInspector]
  public GameObject hat;
  [HideInInspector]
  public GameObject backpack;
  [HideInInspector]
  public GameObject eyeware;

  public AccessorySpawnPoint hatSpawnPoint;
  public AccessorySpawnPoint backpackSpawnPoint;
  public AccessorySpawnPoint eyewareSpawnPoint;

  public Vector3 groundSensorOffset;

  public PlayerHead playerHead;
  public HeadAnimationGroup idleHeadAnimations = new HeadAnimationGroup();
  public HeadAnimationGroup overTiltHeadAnimations = new HeadAnimationGroup();
  public HeadAnimationGroup crashHeadAnimations = new HeadAnimationGroup();
  public HeadAnimationGroup landInHoleHeadAnimations = new HeadAnimationGroup();

  public Rigidbody leftHand;
  public Rigidbody rightHand;
  public Rigidbody leftFoot;
  public Rigidbody rightFoot;
  public Rigidbody ass;

  public Transform centerOfRotation;

  public PlayerDefinition PlayerDef;

  private Vector3 previousVelocity;
  /// <summary>
  /// Only the y component is ever set, by gravity and by OnBounced.
  /// </summary>
  private Vector3 velocity;
  private float tiltVelocity;
  private float currentSpeed;
  /// <summary>
  /// Fraction of a full turn, kept in [0, 1] by SetTilt; 0 and 1 are both upright.
  /// </summary>
  private float currentTilt;
  /// <summary>
  /// Set by Tilt and cleared by the next Update, which skips the passive tilt acceleration for that
  /// frame.
  /// </summary>
  private bool tilted;
  /// <summary>
  /// True from landing until Pogo.DoPogoBounce returns false.
  /// </summary>
  private bool landed;
  private bool isCrashed;
  private float lastBouncedTime;
  private Vector3 crashedPosition;
  /// <summary>
  /// Hit from the landing start, reused when the End phase is reported.
  /// </summary>
  private RaycastHit previousCollisionRaycastResult;

  // For raycasts
  private static int raycastLayerMask = 0;

  // Keep track of whether the player is the current game or not
  private bool isActive = true;

  /// <summary>
  /// Spawns the specified player definition.
  /// </summary>
  /// <param name="playerDef">Player def.</param>
  /// <param name="spawnPoint">Spawn point.</param>
  public static Player Spawn(PlayerDefinition playerDef, SpawnPoint spawnPoint) {

    // Spawn the object
    GameObject go = spawnPoint.Spawn(playerDef.playerPrefab);
    // Assumes the spawned prefab has a Player component; the pogo is spawned before any accessory.
    Player player = go.GetComponent<Player>();
    player.PlayerDef = playerDef;

    // Spawn his pogo
    player.SpawnPogo(playerDef.pogoPrefab);

    // Spawn his accessories
    if (playerDef.hat != null && playerDef.hatPrefab != null) {
      // An accessory is spawned only when both the definition entry and its prefab are set.
      player.SpawnAccessory(playerDef.hatPrefab, AccessorySlot.Hat);
    }

    if (playerDef.goggles != null && playerDef.gogglesPrefab != null) {
      player.SpawnAccessory(playerDef.gogglesPrefab, AccessorySlot.Eyeware);
    }

    if (playerDef.backpack != null && playerDef.backpackPrefab != null) {
      player.SpawnAccessory(playerDef.backpackPrefab, AccessorySlot.Backpack);
    }

    return player;
  }

  private void Awake() {
    // Main points at the most recently awakened Player.
    Main = this;

    // Every raycast in this class hits all layers except these three.
    raycastLayerMask = ~(1 << LayerMask.NameToLayer("PlayerCollidable") | 1 << LayerMask.NameToLayer("PlayerIgnoreCollision") | 1 << LayerMask.NameToLayer("ObstacleIgnoreCollision"));

    Physics.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerIgnoreCollision"), LayerMask.NameToLayer("Default"));
    Physics.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerIgnoreCollision"), LayerMask.NameToLayer("ObstacleIgnoreCollision"));
    Physics.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerCollidable"), LayerMask.NameToLayer("ObstacleIgnoreCollision"));
    Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("ObstacleIgnoreCollision"));

    // Config values override the inspector values only when the key exists; the inspector value is
    // the fallback.
    maxSpeed = AppConfig.Get<float>("Player.MaxSpeed", maxSpeed);
    maxTilt = AppConfig.Get<float>("Player.MaxTilt", maxTilt);
    tiltAcceleration = AppConfig.Get<float>("Player.TiltAcceleration", tiltAcceleration);
    force = AppConfig.Get<float>("Player.Force", force);
    gravity = AppConfig.Get<float>("Player.Gravity", gravity);
    minDurationBetweenBounces = AppConfig.Get<float>("Player.MinDurationBetweenBounces", minDurationBetweenBounces);
  }

  private void Start() {
    // Find all child rigid bodies and see if they have the CrashIfCollided script
    Rigidbody[] bodies = gameObject.GetComponentsInChildren<Rigidbody>();
    foreach (Rigidbody body in bodies) {
      // Only child bodies that carry a notifier can crash the player.
      PlayerSubobjectCollisionNotifier notifier = body.gameObject.GetComponent<PlayerSubobjectCollisionNotifier>();
      if (notifier != null) {
        notifier.onObstacleCollisionDelegate += OnCollidedWithObstacle;
      }
    }

    if (playerHead != null) {
      playerHead.StartPlayingAnimationGroup(idleHeadAnimations);
    }
  }

  private void OnDestroy() {
    // Listeners are told of every destruction, crashed or not.
    onDespawnedDelegate(this);
  }

  public void SpawnPogo(GameObject pogoPrefab) {
    GameObject pogoGO = pogoSpawnPoint.Spawn(pogoPrefab);
    pogoStick = pogoGO.GetComponent<Pogo>();
    pogoStick.AttachToPlayer(leftHand, rightHand, leftFoot, rightFoot, ass);
  }

  /// <summary>
  /// Spawns the specified accessory.
  /// </summary>
  /// <param name="accessoryGameObject">Accessory prefab.</param>
  /// <param name="slot">Slot the accessory goes into.</param>
  public void SpawnAccessory(GameObject accessoryGameObject, AccessorySlot slot) {
    // Any slot value not listed here spawns nothing.
    switch (slot) {
    case AccessorySlot.Hat:
        hat = hatSpawnPoint.Spawn(accessoryGameObject, playerHead.GetComponent<Rigidbody>());
      break;
    case AccessorySlot.Backpack:
      backpack = backpackSpawnPoint.Spawn(accessoryGameObject, torso);
      break;
    case AccessorySlot.Eyeware:
        eyeware = eyewareSpawnPoint.Spawn(accessoryGameObject, playerHead.GetComponent<Rigidbody>());
      break;
    }
  }

  public void SetActive() {
    isActive = true;
  }

  public void SetInactive() {
    isActive = false;
  }

  private void Update() {
    // Once crashed, inactive, or without a pogo, the player no longer moves, lands or tilts.
    if (isCrashed || !isActive || pogoStick == null) {
      return;
    }

    // Gravity
    previousVelocity = velocity;
    // Example: with gravity 20 and deltaTime 0.02, y velocity drops by 0.4 each frame.
    velocity += Vector3.down * gravity * Time.deltaTime;

    // Drawing the ground sensor line
    if (BuildConfig.DebugDrawEnabled) {
      Vector3 lineStart = transform.position + groundSensorOffset;
      DebugDraw.DrawLine(lineStart - Vector3.forward, lineStart + GetVelocity() - Vector3.forward, Color.red, 1f);

      if (!crashingEnabled) {
        Vector3 p = transform.position + 8f * Vector3.up + Vector3.forward;
        DebugDraw.DrawText("Crashing Disabled", Camera.main.WorldToScreenPoint(p), new Vector2(100, 15), Color.red, 9, TextAnchor.MiddleCenter);
      }
    }

    // Detecting if we're going up or down
    if (previousVelocity.y > 0 && velocity.y <= 0) {
      // The apex is detected as the frame when upward velocity becomes zero or negative.
      OnJumpPeaked();
    }

    if (!landed) {
      // A horizontal hit counts as a landing; if the cooldown blocks it, ground bouncing is still
      // tried. When the first check succeeds, DoPlayerBouncing is skipped, so there is no vertical
      // move that frame.
      if (Move(currentSpeed) && Time.time - lastBouncedTime > minDurationBetweenBounces) {
        lastBouncedTime = Time.time;
        landed = true;
      } else if (DoPlayerBouncing() && Time.time - lastBouncedTime > minDurationBetweenBounces) {
        lastBouncedTime = Time.time;
        landed = true;
      }

      if (landed) {
        OnJumpLanded(JumpLandingPhase.Start);
      }
    }

    if (landed) {
      // The pogo keeps the player landed until it reports the bounce finished, which triggers
      // OnBounced.
      landed = pogoStick.DoPogoBounce();

      if (!landed) {
        OnJumpLanded(JumpLandingPhase.End);
        OnBounced();
      }
    }

    // Crash if we fall down a hole, awww
    if (transform.position.y < -5f) {
      // Any height below -5 counts as falling down a hole.
      Crash(CrashReason.FallDownHole);
    }

    // A direct Tilt call this frame overrides the passive lean acceleration.
    if (tilted) {
      tilted = false;
    } else {
      ApplyConstantTiltAcceleration();
    }
  }

  /// <summary>
  /// Returns true when a ray in the direction of motion hits something within this frame's travel;
  /// zero speed never hits.
  /// </summary>
  public bool Move(float speed) {
    if (speed == 0f) {
      return false;
    }
      
    Vector3 castDirection = Vector3.right;
    if (speed < 0f) {
      castDirection = Vector3.left;
    }

    if (BuildConfig.DebugDrawEnabled) {
      DebugDraw.DrawLine(transform.position, transform.position + castDirection * Mathf.Abs(speed) * Time.deltaTime - Vector3.forward * 2f, Color.black, 1f);
    }

    // With speed 10 at 60 fps, the ray reaches about 0.167 units ahead.
    float castDistance = Mathf.Abs(speed) * Time.deltaTime;
    // A zero deltaTime, for example while paused, gives a zero-length ray, so no cast is made.
    if (castDistance <= 0) {
      return false;
    }

    RaycastHit hit = new RaycastHit();
    if (Physics.Raycast(transform.position, castDirection, out hit, castDistance, raycastLayerMask)) {
      if (speed < 0) {
        // The reported distance keeps the sign of the speed, so it is only as far as the hit.
        onPlayerMovedDelegate(this, -hit.distance);
      } else {
        onPlayerMovedDelegate(this, hit.distance);
      }

      return true;
    }

    // With no hit, the full signed step for this frame is reported.
    onPlayerMovedDelegate(this, speed * Time.deltaTime);
    return false;
  }

  /// <summary>
  /// Coroutine that reports a distance over duration seconds in eased steps, passing null as the
  /// player. Each frame it reports distance times the change in the eased fraction; for example, an
  /// ease rising from 0.2 to 0.5 with distance 10 reports 3.
  /// </summary>
  public static IEnumerator MoveAbsoluteDistance(float distance, float duration, OnZombieMovedDelegate movedDelegate) {
    // With a zero distance the loop body never runs and nothing is reported.
    if (duration > 0) {
      var remainingDistance = Mathf.Abs(distance);
      var t = 0f;
      var previousEase = 0f;

      while (remainingDistance > 0) {
        yield return null;

        t += Time.deltaTime;
        t = Mathf.Clamp(t, 0f, duration);
        var currentEase = Easing.Ease(0, 1, duration, t, kAbsoluteMoveEaseType);
        var easeThisFrame = currentEase - previousEase;
        previousEase = currentEase;

        var distanceThisFrame = distance * easeThisFrame;
        var distanceThisFrameAbs = Mathf.Abs(distanceThisFrame);

        // Cap it at the remaining
        if ((distanceThisFrameAbs > remainingDistance) || easeThisFrame == 0) {
          distanceThisFrameAbs = remainingDistance;
          distanceThisFrame = distance < 0 ? -remainingDistance : remainingDistance;
        }

        remainingDistance -= distanceThisFrameAbs;
        movedDelegate(null, distanceThisFrame);
      }
    } else {
      // A duration of zero or less reports the whole distance on the first step of the coroutine.
      movedDelegate(null, distance);
    }
  }

  /// <summary>
  /// Casts straight down with no length limit; groundPosition is left unchanged when nothing is
  /// hit.
  /// </summary>
  public static bool GetGroundPosition(Vector3 checkFromPosition, ref Vector3 groundPosition) {
    RaycastHit hitInfo;
    if (Physics.Raycast(checkFromPosition, Vector3.down, out hitInfo, float.PositiveInfinity, raycastLayerMask)) {
      groundPosition = hitInfo.point;
      return true;
    }

    return false;
  }

  /// <summary>
  /// Handles the collision that allows the Player and Pogo to bounce of the ground.
  /// </summary>
  private bool DoPlayerBouncing() {
    // Moves the player along its vertical velocity and returns true when this frame's move would
    // reach the ground below the sensor.
    Vector3 sensorOriginPoint = transform.position + groundSensorOffset;

    if (BuildConfig.DebugDrawEnabled) {
      DebugDraw.DrawCircle(sensorOriginPoint - Vector3.forward, 0.1f, Vector3.forward, Color.white, 1f);
      DebugDraw.DrawLine(transform.position - transform.right * (baseWidth * 0.5f) - Vector3.forward * 5f, transform.position + transform.right * (baseWidth * 0.5f) - Vector3.forward * 5f, Color.cyan, 1f);
    }

    Vector3 newPosition = transform.position;
    // With no ground found, this far-below point makes the ground distance huge, so landing cannot
    // trigger.
    newPosition.y = -9999f;

    RaycastHit hitInfo;
    if (Physics.Raycast(sensorOriginPoint, Vector3.down, out hitInfo, groundSensorDistance, raycastLayerMask)) {
      newPosition = hitInfo.point;
    }

    // Debug draw
    if (BuildConfig.DebugDrawEnabled) {
      DebugDraw.DrawLine(sensorOriginPoint - Vector3.forward, newPosition - Vector3.forward, Color.white, 1f);
      DebugDraw.DrawCircle(newPosition - Vector3.forward, 0.3f, Vector3.forward, Color.yellow, 1f);
    }

    // Calculate how much we should move to land on the ground
    float distanceToGround = Vector3.Distance(transform.position, newPosition);
    // Equals the velocity's magnitude times deltaTime.
    float totalDistance = Vector3.Distance(transform.position, transform.position + velocity * Time.deltaTime);

    // Move up or down
    Vector3 velNormalized = velocity.normalized;
    // Example: velocity y -10 and deltaTime 0.02 give 0.2; with ground 0.15 away the player moves
    // 0.15 and lands. The ground distance is measured from the transform position, not from the
    // sensor origin.
    if (GetDirection() == Direction.Down && totalDistance > distanceToGround) {   
      // Apply the change in position
      transform.position += velNormalized * distanceToGround;
      return true;
    } else {
      // Apply the change in position
      transform.position += velNormalized * totalDistance;
    }
    return false;
  }

  /// <summary>
  /// Casts 5 units along the player's own down axis, which follows the lean, and pushes a
  /// non-kinematic rigidbody that it hits. Returns true on any hit, even one without a rigidbody.
  /// </summary>
  private bool ApplyLandingForceToObjects(out RaycastHit hitInfo) {
    Vector3 sensorOriginPoint = transform.position + groundSensorOffset;

    // The landing force should only be applied to stuff directly below you. Also, there's
    // no need to use the ground sensor distance because this is a direct raycast to what's under us.
    float landingForceRaycastDistance = 5f;

    // Apply the force at the contact point for more "realistic" results.
    if (Physics.Raycast(sensorOriginPoint, -transform.up, out hitInfo, landingForceRaycastDistance, raycastLayerMask)) {
      if (BuildConfig.DebugDrawEnabled) {
        DebugDraw.DrawLine(sensorOriginPoint - Vector3.forward, hitInfo.point - Vector3.forward, Color.magenta, 1f, 1.0f);
        DebugDraw.DrawCircle(hitInfo.point - Vector3.forward, 0.3f, Vector3.forward, Color.green, 1f, 1.0f);
      }

      if (hitInfo.rigidbody && !hitInfo.rigidbody.isKinematic) {
        // The impulse is (vertical speed + absolute horizontal speed) times
        // landingForceMultiplier, applied at the contact point.
        hitInfo.rigidbody.AddForceAtPosition(-transform.up * (velocity.magnitude + Mathf.Abs(currentSpeed)) * landingForceMultiplier, hitInfo.point, ForceMode.Impulse);
      }

      return true;
    }

    return false;
  }

  public void Crash(CrashReason reason) {
    // Only crash once.
    if (isCrashed || (!crashingEnabled && reason != CrashReason.ForcedCrash)) {
      return;
    }

    // The flag is set before any listener runs, so a Crash call made from a listener returns at
    // once.
    isCrashed = true;
    crashedPosition = transform.position;

    // Apply the crash settings to children.
    foreach (CrashSettings crashSettings in gameObject.GetComponentsInChildren<CrashSettings>()) {
      crashSettings.Apply();
    }

    if (playerHead != null) {
      if (reason == CrashReason.FallDownHole) {
        playerHead.StartPlayingAnimationGroup(landInHoleHeadAnimations);
      } else {
        playerHead.StartPlayingAnimationGroup(crashHeadAnimations);
      }
    }

    // Detach the Pogo
    if (pogoStick != null) {
      pogoStick.Detach();
    }

    onCrashedDelegate(this, reason);
  }

  public Vector3 CrashedPosition() {
    return crashedPosition;
  }

  public Direction GetDirection() {
    // A y velocity of exactly zero counts as Up.
    return velocity.y < 0 ? Direction.Down : Direction.Up;
  }

  public float GetSpeed() {
    return currentSpeed;
  }

  /// <summary>
  /// Takes an amount in turns, not degrees. Resetting tiltVelocity makes the passive lean
  /// acceleration restart from rest after player input.
  /// </summary>
  public void Tilt(float tiltAmount) {
    tilted = true;
    tiltVelocity = 0.0f;
    SetTilt(GetTilt() + tiltAmount);

    // The head switches to the over-tilt group when the blend is past ±1 and back to idle
    // otherwise; neither group is restarted if it is already playing.
    float tiltBlend = GetTiltBlend();
    if (Mathf.Abs(tiltBlend) > 1f) {
      onOverleanedDelegate(this, tiltAmount);
    }

    if (playerHead != null) {
      if (Mathf.Abs(tiltBlend) > 1f && !playerHead.IsPlaying(overTiltHeadAnimations)) {
        playerHead.StartPlayingAnimationGroup(overTiltHeadAnimations);
      } else if (Mathf.Abs(tiltBlend) <= 1f && !playerHead.IsPlaying(idleHeadAnimations)) {
        playerHead.StartPlayingAnimationGroup(idleHeadAnimations);
      }
    }
  }
    
  public float GetTilt() {
    return currentTilt;
  }
    
  /// <summary>
  /// Example: with maxTilt 45, a tilt of 0.05 (18°) gives 0.4, and 0.95 (342°, that is -18°) gives
  /// -0.4.
  /// </summary>
  public float GetTiltBlend() {
    float tilt = Mathf.Lerp(0f, 360f, currentTilt);
    if (tilt > 180f) {
      tilt = 360f - tilt;
      return tilt / maxTilt * -1;
    } else {
      return tilt / maxTilt;
    }
  }
    
  public Vector3 GetVelocity() {
    return GetSpeed() * Vector3.right + velocity;
  }

  private void SetSpeed(float amount) {
    currentSpeed = amount;
  }
    
  private void SetSpeedBlend(float blendAmount) {
    // A blend past ±1 is treated as full speed, so overleaning cannot exceed maxSpeed.
    blendAmount = Mathf.Clamp(blendAmount, -1.0f, 1.0f);
    float newSpeed = speedAccelerationCurve.Evaluate(Mathf.Abs(blendAmount)) * maxSpeed;
    if (blendAmount < 0) {
      newSpeed *= -1;
    }

    SetSpeed(newSpeed);
  }
    
  /// <summary>
  /// Both the new tilt and the change are wrapped by one turn. A negative change therefore becomes
  /// a large positive one; for example, -0.03 becomes 0.97, or 349.2°, which ends at the same
  /// orientation.
  /// </summary>
  private void SetTilt(float tilt) {
    float oldTilt = currentTilt;
    float deltaTilt = tilt - oldTilt;

    currentTilt = tilt;
      
    if (currentTilt > 1f) {
      currentTilt -= 1f;
    } else if (currentTilt < 0f) {
      currentTilt += 1f;
    }

    if (deltaTilt > 1f) {
      deltaTilt -= 1f;
    } else if (deltaTilt < 0f) {
      deltaTilt += 1f;
    }
      
    float angle = Mathf.Lerp(0, 360, deltaTilt);

    // Default the rotation point is the player, but it can be overriden, useful for Thriller jump head turning animation.
    Vector3 rotationPoint = transform.position;
    // The transform turns about this point, so the player's position shifts when it is offset.
    if (centerOfRotation != null) {
      rotationPoint = centerOfRotation.position;
    }

    this.transform.RotateAround(rotationPoint, Vector3.back, angle);
  }
    
  private void OnBounced() {
    // Replaces the whole velocity, so the downward speed from the fall is discarded.
    velocity = Vector3.up * force * pogoStick.forceMultiplier;
    SetSpeedBlend(GetTiltBlend());

    onBouncedDelegate(this);
  }
    
  private void OnJumpLanded(JumpLandingPhase phase) {
    // Speed and the landing impulse are applied only at the landing Start; the End phase reports
    // the stored hit.
    if (phase == JumpLandingPhase.Start) {
      SetSpeedBlend(GetTiltBlend());

      RaycastHit hitInfo = new RaycastHit();
      if (ApplyLandingForceToObjects(out hitInfo)) {
        // Sent to the object that was hit and to all its children; receivers are optional.
        hitInfo.transform.gameObject.BroadcastMessage("OnPlayerLandedOn", hitInfo, SendMessageOptions.DontRequireReceiver);
      }
      
      previousCollisionRaycastResult = hitInfo;
    }

    onJumpLandedDelegate(this, phase, previousCollisionRaycastResult, GetVelocity());
  }
    
  private void OnJumpPeaked() {
    onPeakedDelegate(this);
  }

  /// <summary>
  /// Pushes the lean further from upright, with strength taken from the curve. Example: tilt 0.1
  /// gives 0.2 with a positive push; tilt 0.9 gives 1.8, which becomes -0.2 with a negative push.
  /// Both use 0.2 on the curve.
  /// </summary>
  private void ApplyConstantTiltAcceleration() {
    if (tiltAcceleration == 0f) {
      return;
    }

    float tilt = GetTilt();
    float normalizeAmount = tilt / 0.5f;
    float frontBackMultiplier = 1f;
    if (normalizeAmount > 1f) {
      normalizeAmount = (1f - (normalizeAmount - 1f)) * -1f;
      frontBackMultiplier = -1f;
    }
      
    float accelForThisFrame = tiltAccelerationCurve.Evaluate(Mathf.Abs(normalizeAmount)) * tiltAcceleration;
    if (accelForThisFrame == 0f) {
      return;
    }
      
    // Rate and angle are integrated over time, so a lean gains speed the longer input is left
    // alone.
    tiltVelocity += accelForThisFrame * frontBackMultiplier * Time.deltaTime;
      
    tilt += (tiltVelocity * Time.deltaTime);
    SetTilt(tilt);
  }
    
  private void OnCollidedWithObstacle(Collision collision) {
    if (isCrashed) {
      return;
    }

    // Only impacts harder than forceToCrash end the run.
    if (collision.relativeVelocity.magnitude > forceToCrash) {
      Crash(CrashReason.CollideWithObstacle);
    }
  }
}
