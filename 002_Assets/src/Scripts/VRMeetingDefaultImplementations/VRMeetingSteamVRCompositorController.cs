/*
 * Lazily created singleton, not a MonoBehaviour, that hides the scene behind the SteamVR
 * compositor during loading and restores it afterwards. FadeOutToCompositor loads two textures
 * from Resources once and caches them. It then finds or creates a named overlay and shows it, sets
 * a skybox override, fades the compositor grid in and pauses SteamVR rendering.
 * FadeInFromCompositor resumes rendering, fades the grid out, clears the override and hides the
 * overlay. Both are coroutines that a MonoBehaviour must run, and both return at once when
 * VRSystem reports no VR device.
 */
namespace VRMeeting {
    using System.Collections;
    using UnityEngine;
    using Valve.VR;
    using CommonComponent;

    public class VRMeetingSteamVRCompositorController {
        private readonly string BackgroundResourcePath = "LoadingSkybox/LoadingSkyboxBlack";
        private readonly string LoadingScreenResourcePath = "LoadingSkybox/LoadingScreen";
        /// <summary>
        /// Overlay name; GetOverlayHandle prefixes it with SteamVR_Overlay.key and a dot to form
        /// the overlay key.
        /// </summary>
        private readonly string OverlayHandleName = "loadingScreen";

        private Texture background;
        private Texture loadingScreen;
        /// <summary>
        /// Handle from the last fade-out, or 0 when the overlay interface was unavailable;
        /// FadeInFromCompositor hides this overlay.
        /// </summary>
        private ulong loadingScreenOverlayHandle;
        public bool IsFading => isFading;
        private bool isFading;

        private static VRMeetingSteamVRCompositorController steamVRCompositorController;
        /// <summary>
        /// Created on first access and never replaced, so the cached textures are kept between
        /// fades.
        /// </summary>
        public static VRMeetingSteamVRCompositorController instance {
            get {
                if (steamVRCompositorController == null) {
                    steamVRCompositorController = new VRMeetingSteamVRCompositorController();
                }

                return steamVRCompositorController;
            }
        }

        /// <summary>
        /// Fade out Compositor to the specified background and rendering the loading screen
        /// </summary>
        /// <param name="fadeOutTime"></param>
        /// <returns></returns>
        public IEnumerator FadeOutToCompositor(float fadeOutTime = 0.5f, bool showLogo = true) {
            // Without a VR device nothing is done and IsFading stays false.
            if (!VRSystem.instance.HasVRDevice) {
                yield break;
            }
            isFading = true;
            var overlay = OpenVR.Overlay;
            var compositor = OpenVR.Compositor;
            ResourceRequest request;
            // Each texture is loaded only once. If the resource is missing, the field stays null
            // and loading is tried again on the next fade-out.
            if (background == null) {
                request = Resources.LoadAsync(BackgroundResourcePath, typeof(Texture));
                yield return request;
                background = request.asset as Texture;
            }

            if (loadingScreen == null) {
                request = Resources.LoadAsync(LoadingScreenResourcePath, typeof(Texture));
                yield return request;
                loadingScreen = request.asset as Texture;
            }

            loadingScreenOverlayHandle = GetOverlayHandle(OverlayHandleName);

            // With the logo, the loading screen goes on the first two faces (front and back in
            // SetOverride's parameter order) and the black background on the other four. Without
            // the logo, all six faces show the background.
            if (showLogo) {
                SteamVR_Skybox.SetOverride(loadingScreen, loadingScreen, background, background, background, background);
            } else {
                SteamVR_Skybox.SetOverride(background, background, background, background, background, background);
            }
            // The grid fades in over fadeOutTime, and rendering is paused only after that wait, so
            // the scene stays drawn during the fade. WaitForSeconds uses scaled time, so
            // Time.timeScale stretches or shrinks the wait.
            compositor.FadeGrid(fadeOutTime, true);
            yield return new WaitForSeconds(fadeOutTime);
            SteamVR_Render.pauseRendering = true;
        }

        /// <summary>
        /// Fade in from Compositor and displaying the rendering scene
        /// </summary>
        /// <param name="fadeInTime"></param>
        /// <returns></returns>
        public IEnumerator FadeInFromCompositor(float fadeInTime = 3.0f) {
            if (!VRSystem.instance.HasVRDevice) {
                yield break;
            }
            // Rendering resumes before the grid fades out so the scene has frames to reveal. The
            // fade-in time is broadcast through SteamVR's LoadingFadeIn event.
            SteamVR_Render.pauseRendering = false;
            SteamVR_Events.LoadingFadeIn.Send(fadeInTime);
            OpenVR.Compositor.FadeGrid(fadeInTime, false);
            yield return new WaitForSeconds(fadeInTime);
            // The override and overlay are removed only after the fade has finished. IsFading
            // turns false last, and stays true if this coroutine is stopped early.
            SteamVR_Skybox.ClearOverride();
            OpenVR.Overlay.HideOverlay(loadingScreenOverlayHandle);
            isFading = false;
        }

        private ulong GetOverlayHandle(string overlayName) {
            // Stays 0 when the overlay interface is null.
            ulong overlayHandle = 0;
            var overlay = OpenVR.Overlay;
            if (overlay == null) {
                return overlayHandle;
            }

            // Looking the overlay up first reuses one created by an earlier fade-out. It is
            // created only when the lookup reports an error, and shown only if the find or the
            // create succeeded.
            var error = overlay.FindOverlay(SteamVR_Overlay.key + "." + overlayName, ref overlayHandle);
            if (error != EVROverlayError.None) {
                error = overlay.CreateOverlay(SteamVR_Overlay.key + "." + overlayName, overlayName, ref overlayHandle);
            }
            if (error == EVROverlayError.None) {
                overlay.ShowOverlay(overlayHandle);
            }
            return overlayHandle;
        }
    }
}
