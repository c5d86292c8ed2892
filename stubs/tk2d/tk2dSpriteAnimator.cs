// Stands in for 2D Toolkit's tk2dSpriteAnimator and tk2dSpriteAnimationClip: plays a clip's frames
// at its fps; nothing is rendered.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode
    {
        Loop,
        Once
    }

    public string name;
    public float fps = 30f;
    public WrapMode wrapMode = WrapMode.Loop;
    /// <summary>
    /// The sprite ids shown in turn.
    /// </summary>
    public int[] frames = new int[0];
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
    /// <summary>
    /// Raised when a Once clip has shown all its frames.
    /// </summary>
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    private tk2dSpriteAnimationClip currentClip;
    private float clipTime;

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        return Array.Find(clips, clip => clip.name == name);
    }

    public void PlayFrom(tk2dSpriteAnimationClip clip, float clipStartTime)
    {
        currentClip = clip;
        clipTime = clipStartTime;
    }

    public void Stop()
    {
        currentClip = null;
    }

    private void Update()
    {
        if (currentClip == null)
        {
            return;
        }
        tk2dSpriteAnimationClip clip = currentClip;
        int frame = (int)(clipTime * clip.fps);
        clipTime += Time.deltaTime;
        if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && frame >= clip.frames.Length)
        {
            currentClip = null;
            if (AnimationCompleted != null)
            {
                AnimationCompleted(this, clip);
            }
        }
    }
}
