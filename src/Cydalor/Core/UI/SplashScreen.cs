/*
 * A timed splash step. Run drives an optional progress bar from 0 to 1 over progressBarDuration in
 * parallel, and always waits the full duration regardless of the bar. Separately, Start waits
 * until the game clock passes showingLoadingTextAfter and then makes loadingText fully opaque.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Cydalor.Core.UI
{
    public class SplashScreen : MonoBehaviour
    {
        public tk2dUIProgressBar progressBar;
        public tk2dTextMesh loadingText;
        public float duration = 3f;
        public float progressBarDuration = 2f;
        public float showingLoadingTextAfter = 3f;

        void Start()
        {
            StartCoroutine("ShowLoadingText");
        }

        public IEnumerator Run()
        {
            if (progressBar != null)
            {
                StartCoroutine(_DoProgressBar());
            }

            yield return new WaitForSeconds(duration);
        }

        private IEnumerator _DoProgressBar()
        {
            float progress = 0;
            while (progress < 1)
            {
                yield return null;
                
                // Each frame adds its share of the duration: with progressBarDuration 2 and a 0.02
                // s frame, progress grows by 0.01, and Clamp01 keeps the last step from passing 1.
                progress += Time.deltaTime / progressBarDuration;
                progress = Mathf.Clamp01(progress);

                if (progressBar != null)
                {
                    progressBar.Value = progress;
                }
            }
        }

        private IEnumerator ShowLoadingText()
        {
            // Time.time counts seconds since startup, not since this splash began.
            while (Time.time < showingLoadingTextAfter)
            {
                yield return null;
            }

            Color c = loadingText.color;
            c.a = 1f;
            loadingText.color = c;
        }
    }
}
