/*
 * A dialog menu with a title, a message and one or two buttons, reached through the static Main
 * set in Awake. ShowMessage first asks UIManager to show the menu. It then fills the texts,
 * toggles the second button, enters the single- or multiple-button state and stores the callbacks.
 * A button without a callback simply hides the dialog. Escape presses the second button when it is
 * showing, otherwise the first.
 */
using UnityEngine;
using System;
using Cydalor.Core;

namespace Cydalor.Core.UI
{
    public class MessageMenu : UIMenu
    {
        public GameObject button1;
        public GameObject button2;

        public tk2dTextMesh button1Text;
        public tk2dTextMesh button2Text;
        
        public tk2dTextMesh titleText;
        public tk2dTextMesh messageText;

        private Action button1Action;
        private Action button2Action;

        /// <summary>
        /// Holds the most recently awakened instance, so callers can reach the dialog without a
        /// lookup.
        /// </summary>
        public static MessageMenu Main = null;

        protected override void Awake()
        {
            base.Awake();
            Main = this;
        }

        protected override void Update()
        {
            // The check uses activeInHierarchy, so a button2 under an inactive parent counts as
            // not showing and Escape falls back to button1.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (button2 != null && button2.activeInHierarchy)
                {
                    Button2Click();
                }
                else
                {
                    Button1Click();
                }
            }
        }

        public void ShowMessage(string titleText, string messageText)
        {
            ShowMessage(titleText, messageText, null);
        }

        public void ShowMessage(string titleText, string messageText, string buttonText)
        {
            ShowMessage(titleText, messageText, buttonText, null, null, null);
        }

        public void ShowMessage(string titleTextStr, string messageTextStr, 
                                string button1TextStr, string button2TextStr, 
                                Action button1Callback, Action button2Callback = null)
        {
            // Showing happens before the fields change; if the menu is already visible, UIMenu
            // completes at once and only the texts, button and state are updated.
            UIManager.Main.ShowMenu<MessageMenu>();

            if (titleText != null)
            {
                titleText.text = titleTextStr != null ? titleTextStr : string.Empty;
            }

            if (messageText != null)
            {
                messageText.text = messageTextStr != null ? messageTextStr : string.Empty;
            }

            if (button1Text != null)
            {
                button1Text.text = button1TextStr != null ? button1TextStr : "Ok";
            }

            if (button2Text != null)
            {
                button2Text.text = button2TextStr != null ? button2TextStr : string.Empty;
            }

            // The second button's visibility follows whether button2TextStr is null, not whether a
            // callback was given; a label with no callback shows a button that just hides the
            // dialog.
            if (button2TextStr == null)
            {
                if (button2 != null)
                {
                    button2.SetActive(false);
                }

                EnterState("SingleButtonState");
            }
            else
            {
                if (button2 != null)
                {
                    button2.SetActive(true);
                }

                EnterState("MultipleButtonState");
            }

            // Both callbacks are replaced on every call, so the overloads without callbacks clear
            // any left over from a previous message.
            button1Action = button1Callback;
            button2Action = button2Callback;
        }

        public void HideMessage()
        {
            HideMessage(null);
        }

        public void HideMessage(Action hideCompleteCallback)
        {
            UIManager.Main.HideMenu<MessageMenu>(hideCompleteCallback);
        }

        public void Button1Click()
        {
            if (button1Action != null)
            {
                button1Action();
            }
            else
            {
                HideMessage();
            }
        }

        public void Button2Click()
        {
            if (button2Action != null)
            {
                button2Action();
            }
            else
            {
                HideMessage();
            }
        }
    }
}
