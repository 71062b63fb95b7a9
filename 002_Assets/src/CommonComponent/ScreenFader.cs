using System;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// A fade over an eye camera's view: CurrentAlpha 0 shows the scene, 1 covers it with fadeColor (and fadeTexture).
    /// The alpha moves over game time; nothing is drawn.
    /// </summary>
    public class ScreenFader : MonoBehaviour
    {
        public Texture2D fadeTexture;
        public Color fadeColor = Color.black;
        public float fadeOutDuration = 0.5f;
        public float fadeInDuration = 1f;
        public Action fadeToScreenCompleteFunc;

        private float fadeFromAlpha;
        private float fadeToAlpha;
        private float fadeDuration;
        private float fadeElapsed;
        private bool isFading;

        public float CurrentAlpha { get; private set; }

        /// <summary>Covers the view over fadeOutDuration.</summary>
        public void BeginFadeFromScreenToTexture()
        {
            StartFade(1f, fadeOutDuration);
        }

        /// <summary>Uncovers the view over fadeInDuration; then fadeToScreenCompleteFunc.</summary>
        public void BeginFadeFromTextureToScreen()
        {
            StartFade(0f, fadeInDuration);
        }

        public void StopFadeFromTextureToScreen()
        {
            isFading = false;
        }

        private void StartFade(float toAlpha, float duration)
        {
            fadeFromAlpha = CurrentAlpha;
            fadeToAlpha = toAlpha;
            fadeDuration = duration;
            fadeElapsed = 0f;
            isFading = true;
            if (duration <= 0f)
            {
                CurrentAlpha = toAlpha;
            }
        }

        private void Update()
        {
            if (!isFading)
            {
                return;
            }
            fadeElapsed += Time.deltaTime;
            CurrentAlpha = fadeDuration <= 0f ? fadeToAlpha : Mathf.Lerp(fadeFromAlpha, fadeToAlpha, Mathf.Clamp01(fadeElapsed / fadeDuration));
            if (fadeElapsed >= fadeDuration)
            {
                isFading = false;
                if (fadeToAlpha == 0f)
                {
                    fadeToScreenCompleteFunc?.Invoke();
                }
            }
        }
    }
}
