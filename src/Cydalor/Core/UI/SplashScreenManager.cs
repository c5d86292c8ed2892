using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Cydalor.Core.UI
{
    public class SplashScreenManager : MonoBehaviour
    {
        public static SplashScreenManager Main;

        public List<SplashScreen> splashScreens = new List<SplashScreen>();

        void Awake()
        {
            Main = this;
        }

        /// <summary>
        /// Screens play strictly in list order, each waiting for its Run to finish.
        /// </summary>
        public IEnumerator RunSplashScreens()
        {
            // Start with all disabled
            foreach (var splash in splashScreens)
            {
                splash.gameObject.SetActive(false);
            }

            // Run through the list of splashes
            for (int i = 0; i < splashScreens.Count; i++)
            {
                var screen = splashScreens[i];
                screen.gameObject.SetActive(true);

                yield return StartCoroutine(screen.Run());

                // Don't disable the last one, because we want it to fade itself out once it hits the main menu
                if (i < splashScreens.Count - 1)
                {
                    screen.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Stops coroutines on the splash components only. Their objects remain active.
        /// </summary>
        public void StopAll()
        {
            foreach (var screen in splashScreens)
            {
                screen.StopAllCoroutines();
            }
        }
    }
}
