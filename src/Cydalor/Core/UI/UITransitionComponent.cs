using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cydalor.Core.UI
{
    /// <summary>
    /// Which way a named transition goes, handed to each of its effects.
    /// </summary>
    public enum UITransitionDirection
    {
        In,
        Out
    }

    /// <summary>
    /// Holds this object's transitions by name (a menu plays "MenuShow", "MenuHide" and its state
    /// names); each plays its effects on this object. A name it does not hold plays nothing.
    /// </summary>
    public class UITransition : MonoBehaviour
    {
        [Serializable]
        public class NamedTransition
        {
            public string name;
            public UITransitionDirection direction;
            public List<UITransitionEffect> effects = new List<UITransitionEffect>();
        }

        public List<NamedTransition> transitions = new List<NamedTransition>();

        /// <summary>
        /// Starts every effect, then waits for the longest effect's duration in unscaled time, so it
        /// still runs while the game is paused.
        /// </summary>
        public IEnumerator PlayCoroutine(string name)
        {
            var transition = transitions.Find(t => t.name == name);
            if (transition == null)
            {
                yield break;
            }

            float duration = 0f;
            foreach (var effect in transition.effects)
            {
                effect.Play(gameObject, transition.direction);
                duration = Mathf.Max(duration, effect.GetDuration());
            }

            float endTime = Time.realtimeSinceStartup + duration;
            while (Time.realtimeSinceStartup < endTime)
            {
                yield return null;
            }
        }

        public void PlayInstant(string name)
        {
            var transition = transitions.Find(t => t.name == name);
            if (transition != null)
            {
                foreach (var effect in transition.effects)
                {
                    effect.PlayInstant(gameObject, transition.direction);
                }
            }
        }

        public void StopAll()
        {
            foreach (var transition in transitions)
            {
                foreach (var effect in transition.effects)
                {
                    effect.Stop(gameObject);
                }
            }
        }
    }
}
