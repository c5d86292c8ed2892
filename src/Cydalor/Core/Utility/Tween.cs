using System;
using System.Collections;
using UnityEngine;

namespace Cydalor.Core.Utility
{
    /// <summary>
    /// Eases a GameObject's local position to LocalPosition when MovePosition is set. Runs on
    /// unscaled time, so it still animates while the game is paused. A zero Duration ends at once.
    /// </summary>
    [Serializable]
    public class Tween
    {
        public float Duration = 0.3f;
        public bool MovePosition;
        public Vector3 LocalPosition;

        public TweenHandle Play(GameObject target)
        {
            var handle = new TweenHandle();
            handle.Routine = TweenRunner.Main.StartCoroutine(Run(target, handle));
            return handle;
        }

        public Tween Copy()
        {
            return (Tween)MemberwiseClone();
        }

        IEnumerator Run(GameObject target, TweenHandle handle)
        {
            Transform trans = target.transform;
            Vector3 startPosition = trans.localPosition;
            float startTime = Time.realtimeSinceStartup;

            while (true)
            {
                float t = Time.realtimeSinceStartup - startTime;
                if (MovePosition)
                {
                    trans.localPosition = startPosition + (LocalPosition - startPosition) * Easing.Ease(0f, 1f, Duration, t, EaseType.QuadraticOut);
                }

                if (t >= Duration)
                {
                    break;
                }
                yield return null;
            }

            handle.Complete();
        }
    }

    /// <summary>
    /// A playing Tween. Completion callbacks run once, when it reaches its end values; a
    /// cancelled tween never completes.
    /// </summary>
    public class TweenHandle
    {
        internal Coroutine Routine;
        Action mOnComplete;
        bool mCompleted;
        bool mCancelled;

        /// <summary>
        /// Runs the callback at once when the tween has already completed.
        /// </summary>
        public void OnComplete(Action callback)
        {
            if (mCompleted)
            {
                callback();
            }
            else
            {
                mOnComplete += callback;
            }
        }

        public void Cancel()
        {
            if (mCompleted || mCancelled)
            {
                return;
            }
            mCancelled = true;
            TweenRunner.Main.StopCoroutine(Routine);
        }

        /// <summary>
        /// Yield on this (through StartCoroutine) to wait until the tween completes or is cancelled.
        /// </summary>
        public IEnumerator Wait()
        {
            while (!mCompleted && !mCancelled)
            {
                yield return null;
            }
        }

        internal void Complete()
        {
            mCompleted = true;
            if (mOnComplete != null)
            {
                mOnComplete();
            }
        }
    }

    /// <summary>
    /// The hidden object whose coroutines run every tween, kept across level loads.
    /// </summary>
    class TweenRunner : MonoBehaviour
    {
        static TweenRunner sMain;

        public static TweenRunner Main
        {
            get
            {
                if (sMain == null)
                {
                    var runnerObject = new GameObject("TweenRunner");
                    DontDestroyOnLoad(runnerObject);
                    sMain = runnerObject.AddComponent<TweenRunner>();
                }
                return sMain;
            }
        }
    }
}
