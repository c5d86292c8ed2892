// Stands in for the phone's own services: background music state, the share sheet, the review
// prompt and the store page. Each logs what it does.
using UnityEngine;

namespace PlayServices
{
    public static class Device
    {
        /// <summary>
        /// Whether another app plays music; set by the host.
        /// </summary>
        public static bool IsMusicActive { get; set; }

        public static void Share(string link, string title, string message)
        {
            Debug.Log("Device: share " + title + ": " + message + " " + link);
        }

        public static void ShowReviewPrompt()
        {
            Debug.Log("Device: review prompt shown");
        }

        public static void OpenStorePage()
        {
            Debug.Log("Device: store page opened");
        }
    }
}
