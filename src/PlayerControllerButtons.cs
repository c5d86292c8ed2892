/*
 * Turns pointer, touch and arrow-key input into a lean rate for the controlled Player. Holding the
 * left half of the screen lowers the rate, the right half raises it, and when nothing is held the
 * rate decays toward zero. Each frame the clamped rate times deltaTime is passed to Player.Tilt.
 * Pointer input that touches a GUI-layer collider is ignored until the mouse button is released.
 */
using UnityEngine;

public class PlayerControllerButtons : PlayerController {
  public float tiltAcceleration = 0.0125f;
  public float tiltDeceleration = 3f;
  public float maxTiltVelocity = 0.3f;
  public LayerMask guiLayerMask;

  [SerializeField]
  private bool usePressure;
  public AnimationCurve pressureCurve;
 
  /// <summary>
  /// Lean rate in turns per second, clamped to ±maxTiltVelocity.
  /// </summary>
  private float tiltVelocity;

  private bool isMouseOverUI;
  private bool disableInputBecauseOfUI;

  protected override void Start() {
    base.Start();

    tiltAcceleration = AppConfig.Get<float>("PlayerControls.ButtonAcceleration", tiltAcceleration);
    tiltDeceleration = AppConfig.Get<float>("PlayerControls.ButtonDeceleration", tiltDeceleration);
    maxTiltVelocity = AppConfig.Get<float>("PlayerControls.MaxTiltVelocity", maxTiltVelocity);
  }

  protected override void Update() {
    if (!player) {
      return;
    }

    // Mostly for debugging.
    if (Input.GetKey(KeyCode.C)) {
      player.Crash(CrashReason.CollideWithObstacle);
    }

    // Since we poll for UI every frame, we can just change the input off once and leave it until there is no more touch input.
    if (Input.GetMouseButtonUp(0)) {
      // This release check runs before the UI test, so a press still over the UI on the release
      // frame stays blocked.
      disableInputBecauseOfUI = false;
    }

    // Update if we're touching the UI.
    if (IsMouseOverUI()) {
      disableInputBecauseOfUI = true;
    }

    bool pointerHeld = false;
    if (!disableInputBecauseOfUI && IsInputEnabled()) {
      if (Input.GetMouseButton(0) || Input.touchCount > 0) {
        pointerHeld = true;
        float mousePositionX = Input.mousePosition.x;
        float pressureMultiplier = 1;

        if (Input.touchCount > 0) {
          Touch touch = Input.GetTouch(0);

          mousePositionX = touch.position.x;

          if (usePressure) {
            // Pressure is normalized to 0..1 and reshaped by the curve, so a light touch leans
            // more slowly.
            pressureMultiplier = touch.pressure / touch.maximumPossiblePressure;
            pressureMultiplier = Mathf.Clamp01(pressureMultiplier);
            pressureMultiplier = pressureCurve.Evaluate(pressureMultiplier);
            pressureMultiplier = Mathf.Clamp01(pressureMultiplier);
          }
        }

        if (mousePositionX < Screen.width / 2f) {
          DecreaseSpeed(pressureMultiplier);
        } else {
          IncreaseSpeed(pressureMultiplier);
        }
      }
    }

    // Arrow keys ignore the UI block and add to any pointer input; decay happens only when neither
    // is held.
    if (IsInputEnabled() && Input.GetKey(KeyCode.RightArrow)) {
        IncreaseSpeed(1f);
    } else if (IsInputEnabled() && Input.GetKey(KeyCode.LeftArrow)) {
        DecreaseSpeed(1f);
    } else if (!pointerHeld) {
      // Slow down if we're speeding up or down
      if (tiltVelocity < 0f) {
        // Example: deceleration 3 at deltaTime 0.02 removes 0.06 per frame, stopping at zero
        // instead of crossing it.
        float changeAmount = tiltDeceleration * Time.deltaTime;

        if (tiltVelocity + changeAmount > 0f) {
          tiltVelocity = 0f;
        } else {
          tiltVelocity += changeAmount;
        }
      } else {
        float changeAmount = tiltDeceleration * Time.deltaTime;

        if (tiltVelocity - changeAmount < 0f) {
          tiltVelocity = 0f;
        } else {
          tiltVelocity -= changeAmount;
        }
      }
    }

    tiltVelocity = Mathf.Clamp(tiltVelocity, -maxTiltVelocity, maxTiltVelocity);
    if (tiltVelocity != 0f) {
      // Example: a rate of 0.3 at deltaTime 0.02 leans 0.006 turn, about 2.2°.
      player.Tilt(Time.deltaTime * tiltVelocity);
    }
  }

  private void IncreaseSpeed(float multiplier = 1f) {
    tiltVelocity += (tiltAcceleration * Time.deltaTime) * multiplier;
  }

  private void DecreaseSpeed(float multiplier = 1f) {
    tiltVelocity -= (tiltAcceleration * Time.deltaTime) * multiplier;
  }

  public override void ControlPlayer(Player player) {
    base.ControlPlayer(player);

    tiltVelocity = 0f;
  }

  public override void CancelInput() {
    tiltVelocity = 0f;
  }

  private bool IsMouseOverUI() {
    // Casts from the camera through the mouse position, against GUI layers only.
    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
    return Physics.Raycast(ray, float.PositiveInfinity, (int)guiLayerMask);
  }
}
