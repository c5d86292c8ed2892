// Stands in for Prime31's Etcetera plugin for Android: the native alert dialog. The alert is
// printed for the player and stays open until the host answers it with a button's text.
using System;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        public class Alert
        {
            public string title;
            public string message;
            public string[] buttons;
        }

        /// <summary>
        /// The open alert, or null.
        /// </summary>
        public static Alert PendingAlert { get; private set; }

        public static void showAlert(string title, string message, string positiveButton, string negativeButton)
        {
            PendingAlert = new Alert { title = title, message = message, buttons = new[] { positiveButton, negativeButton } };
            Console.WriteLine("Alert: " + title + ": " + message + " [" + positiveButton + "] [" + negativeButton + "]");
        }

        /// <summary>
        /// Taps the open alert's button with this text; false when no alert is open.
        /// </summary>
        public static bool AnswerAlert(string buttonText)
        {
            if (PendingAlert == null)
            {
                return false;
            }
            PendingAlert = null;
            EtceteraAndroidManager.RaiseAlertButtonClicked(buttonText);
            return true;
        }
    }

    public static class EtceteraAndroidManager
    {
        public static event Action<string> alertButtonClickedEvent;

        internal static void RaiseAlertButtonClicked(string buttonText)
        {
            if (alertButtonClickedEvent != null)
            {
                alertButtonClickedEvent(buttonText);
            }
        }
    }
}
