/*
 * Base class for controllers that steer one Player. It holds that player and an input-enabled
 * flag, and Main points at the most recently awakened instance. Subclasses read the input and
 * override CancelInput and ControlPlayer.
 */
using Cydalor.Core;
using UnityEngine;

public class PlayerController : CoreBehaviour {
  public static PlayerController Main;

  protected Player player;
  protected bool inputEnabled = true;

  protected override void Awake() {
    base.Awake();

    Main = this;
  }

  public Player GetPlayer() {
    return player;
  }

  public virtual void CancelInput() {
  }

  public virtual void ControlPlayer(Player player) {
    this.player = player;
  }

  public virtual void ReleasePlayer() {
    this.player = null;
  }

  public virtual void DisableInput() {
    inputEnabled = false;
  }

  public virtual void EnableInput() {
    inputEnabled = true;
  }

  public virtual bool IsInputEnabled() {
    return inputEnabled;
  }
}
