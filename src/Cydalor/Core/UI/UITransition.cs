/*
 * Effects one transition step can apply to a GameObject. The base class does nothing, and the
 * serializable subclasses toggle the object active, start or stop its particle system, swap a tk2d
 * sprite, or run a tween. Each offers Play for animated use, PlayInstant for jumping to the end,
 * Stop and GetDuration. Only the tween effect keeps state: a handle per target instance ID, which
 * lets Stop cancel a running tween on that object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cydalor.Core.Utility;

namespace Cydalor.Core.UI
{
    public class UITransitionEffect
    {
        public virtual void Play(GameObject gameObject, UITransitionDirection dir) { }
        public virtual void PlayInstant(GameObject gameObject, UITransitionDirection dir) { }
        public virtual void Stop(GameObject gameObject) { }
        public virtual float GetDuration() { return 0; }
    }

    [Serializable]
    public class GeneralTransitionEffect : UITransitionEffect
    {
        public bool enabled = true;

        public override void Play(GameObject gameObject, UITransitionDirection dir)
        {
            // Play and PlayInstant behave alike here, an immediate on/off switch with no duration.
            gameObject.SetActive(enabled);
        }

        public override void PlayInstant(GameObject gameObject, UITransitionDirection dir)
        {
            gameObject.SetActive(enabled);
        }

        public override void Stop(GameObject gameObject) { }

        public override float GetDuration()
        {
            return 0;
        }
    }

    [Serializable]
    public class ParticleTransitionEffect : UITransitionEffect
    {
        public bool enabled;
        public float duration = 1f;

        public override void Play(GameObject gameObject, UITransitionDirection dir)
        {
            var particleSys = gameObject.GetComponent<ParticleSystem>();

            // Animated play starts or stops the particle system and its children while the object
            // stays active; the instant form instead activates or deactivates the object.
            if (enabled)
            {
                particleSys.Play(true);
            }
            else
            {
                particleSys.Stop(true);
            }
        }

        public override void PlayInstant(GameObject gameObject, UITransitionDirection dir)
        {
            gameObject.SetActive(enabled);
        }

        public override void Stop(GameObject gameObject) { }

        public override float GetDuration()
        {
            // The configured duration is only reported to callers; Play itself does not use it.
            return duration;
        }
    }


    [Serializable]
    public class SpriteSwapTransitionEffect : UITransitionEffect
    {
        public string spriteName;

        public override void Play(GameObject gameObject, UITransitionDirection dir)
        {
            var sprite = gameObject.GetComponent<tk2dSprite>();
            // Objects without a tk2dSprite are skipped silently.
            if (sprite != null)
            {
                sprite.SetSprite(spriteName);
            }
        }

        public override void PlayInstant(GameObject gameObject, UITransitionDirection dir)
        {
            var sprite = gameObject.GetComponent<tk2dSprite>();
            if (sprite != null)
            {
                sprite.SetSprite(spriteName);
            }
        }

        public override void Stop(GameObject gameObject) { }

        public override float GetDuration()
        {
            return 0;
        }

    }

    [Serializable]
    public class TweenTransitionEffect : UITransitionEffect
    {
        public Tween tween;

        Dictionary<int, TweenHandle> mTweenHandles = new Dictionary<int, TweenHandle>();

        public override void Play(GameObject gameObject, UITransitionDirection dir)
        {
            if (tween != null && gameObject != null)
            {
                var handle = tween.Play(gameObject);
                // Keyed by instance ID so Stop can find the handle for the same object; playing
                // again on that object replaces the stored handle without cancelling the earlier
                // tween.
                mTweenHandles[gameObject.GetInstanceID()] = handle;
                handle.OnComplete(delegate() { mTweenHandles.Remove(gameObject.GetInstanceID()); });
            }
        }

        public override void PlayInstant(GameObject gameObject, UITransitionDirection dir)
        {
            if (tween != null && gameObject != null)
            {
                // A zero-duration copy is played so the shared tween keeps its configured duration
                // for later animated plays.
                var copy = tween.Copy();
                copy.Duration = 0f;

                copy.Play(gameObject).OnComplete(delegate() { mTweenHandles.Remove(gameObject.GetInstanceID()); });
            }
        }

        public override void Stop(GameObject gameObject)
        {
            if (mTweenHandles.ContainsKey(gameObject.GetInstanceID()))
            {
                mTweenHandles[gameObject.GetInstanceID()].Cancel();
                mTweenHandles.Remove(gameObject.GetInstanceID());
            }
        }

        public override float GetDuration()
        {
            if (tween != null)
            {
                return tween.Duration;
            }
            return 0;
        }
    }
}
