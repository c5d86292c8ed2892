/*
 * Base for menus that animate in and out through the UITransition components beneath them. Show
 * and Hide flip isVisible, switch child tk2d input items on or off, cancel any running animation
 * and start AnimateMenu. AnimateMenu broadcasts a message, plays every child transition under a
 * tween event name and waits for all of them. It then calls the completion callback and broadcasts
 * a post message. EnterState and ExitState use the same path with the state name as the animation
 * name, but they add to running animations instead of cancelling them. Instant variants jump
 * transitions to their end and skip the callback and messages.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Cydalor.Core.Utility;

namespace Cydalor.Core.UI
{
    public abstract class UIMenu : CoreBehaviour
    {
        #region Assignable Fields
        /// <summary>
        /// Seeds isVisible in Awake; UIManager also hides menus without it at startup.
        /// </summary>
        public bool startsVisible = false;
        /// <summary>
        /// When true, UIManager deactivates the GameObject after each hide finishes.
        /// </summary>
        public bool disableOnHide = true;
        /// <summary>
        /// Set by EnterState only; ExitState leaves it unchanged.
        /// </summary>
        public string CurrentState;

        const string kShowMenuTweenEventName = "MenuShow";
        const string kHideMenuTweenEventName = "MenuHide";
        const string kShowMessageName = "OnMenuShow";
        const string kHideMessageName = "OnMenuHide";
        const string kEnterStateMessageName = "OnEnterState";
        const string kExitStateMessageName = "OnExitState";
        const string kPostShowMessageName = "PostMenuShow";
        const string kPostHideMessageName = "PostMenuHide";
        const string kPostEnterStateMessageName = "PostEnterState";
        const string kPostExitStateMessageName = "PostExitState";

        /// <summary>
        /// Filled on first use by GetUITransitionsInChildren, so transitions added under the menu
        /// later are not played by AnimateMenu.
        /// </summary>
        UITransition[] transitions;

        // Called when the menu is done being opened
        public Action OnOpened = () => { };

        // Called when the menu is done being closed
        public Action OnClosed = () => { };

        /// <summary>
        /// Public for other code but kept out of the Inspector, since Awake overwrites it from
        /// startsVisible.
        /// </summary>
        [HideInInspector]
        public bool isVisible = true;

        /// <summary>
        /// Only the items this menu switched off, so EnableInput never turns on items that were
        /// disabled for other reasons.
        /// </summary>
        List<tk2dUIItem> disabledInputItems = new List<tk2dUIItem>();

        /// <summary>
        /// Coroutines started for show, hide and state animations; StopAnimateMenu stops and clears
        /// all of them.
        /// </summary>
        List<Coroutine> animCoroutines = new List<Coroutine>();

        enum AnimateDirection
        {
            Showing,
            Hiding,
            None  // can be used when re-animating into a state
        }
        #endregion

        #region CoreBehavior Overrides
        protected override void Awake()
        {
            base.Awake();
            isVisible = startsVisible;
        }

        protected override void Start()
        {
            base.Start();

            // A menu that starts visible never goes through _Show, so the show message is
            // broadcast here to let children set themselves up.
            if (startsVisible)
            {
                gameObject.BroadcastMessage(kShowMessageName, null, SendMessageOptions.DontRequireReceiver);
            }
        }
        #endregion

        #region UIMenu Methods and Functions
        public virtual void EnterState(string stateName)
        {
            EnterState(stateName, null);
        }

        public virtual void EnterState(string stateName, System.Action completeCallback)
        {
            CurrentState = stateName;
            // State animations run alongside current ones, and because instant is false the
            // callback runs only after the state's transitions finish.
            animCoroutines.Add(StartCoroutine(AnimateMenu(AnimateDirection.None, stateName, kEnterStateMessageName, kPostEnterStateMessageName, stateName, false, completeCallback)));
        }

        public virtual void ExitState(string stateName)
        {
            ExitState(stateName, null);
        }

        public virtual void ExitState(string stateName, System.Action completeCallback)
        {
            animCoroutines.Add(StartCoroutine(AnimateMenu(AnimateDirection.None, stateName, kExitStateMessageName, kPostExitStateMessageName, stateName, false, completeCallback)));
        }

        /// <summary>
        /// Disables the individual touch items on 2D sprite UI components. 
        /// </summary>
        public virtual void DisableInput()
        {
            var uiItems = GetComponentsInChildren<tk2dUIItem>();

            foreach (var item in uiItems)
            {
                // Already-disabled items are skipped, so a second DisableInput before EnableInput
                // records no item twice.
                if (item.enabled)
                {
                    item.enabled = false;
                    disabledInputItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Re-enables the touch items that were disabled by DisableInput.
        /// </summary>
        public virtual void EnableInput()
        {
            foreach (var item in disabledInputItems)
            {
                // Unity's bool conversion skips items destroyed since they were disabled.
                if (item)
                {
                    item.enabled = true;
                }
            }

            disabledInputItems.Clear();
        }

        public virtual bool IsVisible()
        {
            return isVisible;
        }

        public virtual void Show()
        {
            _Show(false, null, null);
        }

        public virtual void Hide()
        {
            _Hide(false, null, null);
        }

        public virtual void Show(System.Action completeCallback)
        {
            _Show(false, completeCallback, null);
        }

        public virtual void Hide(System.Action completeCallback)
        {
            _Hide(false, completeCallback, null);
        }

        public virtual void Show(System.Action completeCallback, object arguments)
        {
            _Show(false, completeCallback, arguments);
        }

        public virtual void Hide(System.Action completeCallback, object arguments)
        {
            _Hide(false, completeCallback, arguments);
        }

        public virtual void ShowInstant()
        {
            _Show(true, null, null);
        }

        public virtual void HideInstant()
        {
            _Hide(true, null, null);
        }

        private void _Show(bool instant, System.Action completeCallback, object arguments)
        {
            // A show on an already visible menu completes immediately without replaying its
            // transitions.
            if (isVisible)
            {
                if (completeCallback != null)
                {
                    completeCallback();
                }
                return;
            }

            isVisible = true;
            // Input comes back at the start of showing, so items can be touched while the menu
            // animates in.
            EnableInput();

            // Stopping first cancels a hide still in progress, and that hide's completion callback
            // then never runs.
            StopAnimateMenu(AnimateDirection.Showing);
            
            animCoroutines.Add(StartCoroutine(AnimateMenu(AnimateDirection.Showing, kShowMenuTweenEventName, kShowMessageName, kPostShowMessageName, arguments, instant, completeCallback)));
        }

        /// <summary>
        /// The mirror of _Show, with input disabled for the whole hide animation. An instant hide
        /// always runs, so a menu that starts hidden still reaches its hidden pose.
        /// </summary>
        private void _Hide(bool instant, System.Action completeCallback, object arguments)
        {
            if (!isVisible && !instant)
            {
                if (completeCallback != null)
                {
                    completeCallback();
                }
                return;
            }

            isVisible = false;
            DisableInput();

            StopAnimateMenu(AnimateDirection.Hiding);
            
            animCoroutines.Add(StartCoroutine(AnimateMenu(AnimateDirection.Hiding, kHideMenuTweenEventName, kHideMessageName, kPostHideMessageName, arguments, instant, completeCallback)));
        }

        private void StopAnimateMenu(AnimateDirection animateDir)
        {
            // Anim coroutines
            foreach (var coroutine in animCoroutines)
            {
                if (coroutine == null)
                {
                    continue;
                }

                StopCoroutine(coroutine);
            }
            animCoroutines.Clear();

            // Transitions are looked up fresh here rather than through the cached array, and each
            // one's running effects are stopped.
            var transitions = GetComponentsInChildren<UITransition>();
            foreach (var trans in transitions)
            {
                trans.StopAll();
            }
        }

        private IEnumerator AnimateMenu(AnimateDirection animateDir, string animationName,
                                               string messageName, string postMessageName,
                                               object messageParam, bool instant,
                                               System.Action completeCallback)
        {
            // Instant runs send neither message nor callback, so the instant hide at startup does
            // not tell children the menu hid.
            if (messageName != null && !instant)
            {
                gameObject.BroadcastMessage(messageName, messageParam, SendMessageOptions.DontRequireReceiver);
            }

            // Find all the animations in our children
            var childTransitions = GetUITransitionsInChildren();

            var coroutines = new List<Coroutine>();

            foreach (var transition in childTransitions)
            {
                // Instant transitions apply synchronously; otherwise every transition's coroutine
                // starts now so all run in parallel.
                if (instant)
                {
                    transition.PlayInstant(animationName);
                }
                else
                {
                    coroutines.Add(StartCoroutine(transition.PlayCoroutine(animationName)));
                }
            }

            // Wait for all the animations to finish
            foreach (var coroutine in coroutines)
            {
                // Yielding a coroutine that is already running waits for it to end, so waiting in
                // order still totals the longest one: 0.3 s and 0.5 s transitions are both done
                // after 0.5 s.
                yield return coroutine;
            }

            // Completion callbacks, including UIManager's wrapper that may deactivate the object,
            // run before the post message goes out.
            if (completeCallback != null && !instant)
            {
                completeCallback();
            }

            if (postMessageName != null && !instant)
            {
                gameObject.BroadcastMessage(postMessageName, messageParam, SendMessageOptions.DontRequireReceiver);
            }
        }

        private UITransition[] GetUITransitionsInChildren()
        {
            if (transitions == null)
            {
                transitions = GetComponentsInChildren<UITransition>();
            }
            return transitions;
        }
        #endregion
    }
}
