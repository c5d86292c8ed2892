/*
 * Plays head sprite animations picked at random from a group on a tk2dSpriteAnimator, with an
 * optional sound. Starting a group stops the current clip and coroutine, then plays one of the
 * group's clips. When a clip completes and its group is continuous, another random clip from the
 * same group starts. IsPlaying compares group references.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

[System.Serializable]
public class HeadAnimationGroup {
  public List<HeadAnimation> animations = new List<HeadAnimation>();
  public bool continuous = true;

  /// <summary>
  /// Returns null for a null list; otherwise it picks an index uniformly from zero up to, but not
  /// including, the count.
  /// </summary>
  public HeadAnimation GetRandomAnimation() {
    if (animations == null) {
      return null;
    } else if (animations.Count > 1) {
      return animations[Random.Range(0, animations.Count)];
    } else {
      // Just incase we only have 1 animation, so Random doesn't pick out of range.
      return animations[0];
    }
  }
}

[System.Serializable]
public class HeadAnimation {
  public string animationClipName;
  public AudioClip soundClip;
  public tk2dSpriteAnimationClip.WrapMode wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
}

public class PlayerHead : MonoBehaviour {
  private tk2dSpriteAnimator mSpriteAnimator;
  private HeadAnimationGroup mCurrentAnimGroup;

  private void Awake() {
    mSpriteAnimator = GetComponentInChildren<tk2dSpriteAnimator>();

    mSpriteAnimator.AnimationCompleted = AnimationComplete;
  }

  public bool IsPlaying(HeadAnimationGroup animGroup) {
    return mCurrentAnimGroup == animGroup;
  }

  public void StartPlayingAnimationGroup(HeadAnimationGroup animGroup) {
    // An empty group leaves whatever is playing untouched.
    if (animGroup.animations.Count <= 0) {
      return;
    }

    mSpriteAnimator.Stop();
    StopCoroutine("PlayAnimation");

    mCurrentAnimGroup = animGroup;
    StartCoroutine("PlayAnimation", mCurrentAnimGroup.GetRandomAnimation());
  }

  private IEnumerator PlayAnimation(HeadAnimation anim) {
    tk2dSpriteAnimationClip clip = mSpriteAnimator.GetClipByName(anim.animationClipName);
    // The clip is held at 1 fps while its sound plays, then replayed at 500 fps so it finishes
    // almost at once. Finishing fires AnimationComplete.
    clip.fps = 1f;
    clip.wrapMode = anim.wrapMode;

    mSpriteAnimator.PlayFrom(clip, 0f);

    if (anim.soundClip != null) {
      MasterAudio.PlaySound3DAtTransformAndForget(anim.soundClip.name);
      yield return new WaitForSeconds(anim.soundClip.length);

      clip.fps = 500f;
      mSpriteAnimator.PlayFrom(clip, 0f);
    }

    StopCoroutine("PlayAnimation");
  }

  private void AnimationComplete(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip) {
    // With no group, or a group that is not continuous, the head stops after one clip.
    if (mCurrentAnimGroup != null && mCurrentAnimGroup.continuous) {
      StartCoroutine("PlayAnimation", mCurrentAnimGroup.GetRandomAnimation());
    }
  }
}
