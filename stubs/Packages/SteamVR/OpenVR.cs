// Stand-in of SteamVR (Valve.VR): a compositor that keeps the grid fade it is asked for and overlays by key; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace Valve.VR
{
    public enum EVROverlayError
    {
        None = 0,
        UnknownOverlay = 10
    }

    public static partial class OpenVR
    {
        public static CVROverlay Overlay { get; private set; } = new CVROverlay();

        public static CVRCompositor Compositor { get; private set; } = new CVRCompositor();

        static OpenVR()
        {
            Player.Resetting += () =>
            {
                Overlay = new CVROverlay();
                Compositor = new CVRCompositor();
                SteamVR_Render.pauseRendering = false;
            };
        }
    }

    public partial class CVRCompositor
    {
        private float fadeStartTime;
        private float fadeSeconds;
        private float fadeFromAlpha;
        private float fadeToAlpha;

        /// <summary>Fades the compositor's grid in (alpha to 1) or out (to 0) over that many seconds of game time.</summary>
        public void FadeGrid(float fSeconds, bool bFadeIn)
        {
            fadeFromAlpha = GetCurrentGridAlpha();
            fadeToAlpha = bFadeIn ? 1f : 0f;
            fadeStartTime = Time.time;
            fadeSeconds = fSeconds;
        }

        public float GetCurrentGridAlpha()
        {
            float t = fadeSeconds <= 0f ? 1f : Mathf.Clamp01((Time.time - fadeStartTime) / fadeSeconds);
            return Mathf.Lerp(fadeFromAlpha, fadeToAlpha, t);
        }
    }

    public partial class CVROverlay
    {
        private readonly Dictionary<string, ulong> handles = new Dictionary<string, ulong>();
        private readonly HashSet<ulong> visible = new HashSet<ulong>();

        public EVROverlayError FindOverlay(string pchOverlayKey, ref ulong pOverlayHandle)
        {
            if (!handles.TryGetValue(pchOverlayKey, out ulong handle))
            {
                return EVROverlayError.UnknownOverlay;
            }
            pOverlayHandle = handle;
            return EVROverlayError.None;
        }

        /// <summary>
        /// In this stub, a key already in use is given handle Count + 1 and its entry is replaced,
        /// with no error. OpenVR's CreateOverlay returns KeyInUse for such a key.
        /// </summary>
        public EVROverlayError CreateOverlay(string pchOverlayKey, string pchOverlayName, ref ulong pOverlayHandle)
        {
            pOverlayHandle = (ulong)handles.Count + 1;
            handles[pchOverlayKey] = pOverlayHandle;
            return EVROverlayError.None;
        }

        /// <summary>
        /// In this stub, any handle is accepted, known or not, and None is returned. OpenVR reports
        /// an invalid handle as an error.
        /// </summary>
        public EVROverlayError ShowOverlay(ulong ulOverlayHandle)
        {
            visible.Add(ulOverlayHandle);
            return EVROverlayError.None;
        }

        public EVROverlayError HideOverlay(ulong ulOverlayHandle)
        {
            visible.Remove(ulOverlayHandle);
            return EVROverlayError.None;
        }

        public bool IsOverlayVisible(ulong ulOverlayHandle) => visible.Contains(ulOverlayHandle);
    }

    public static partial class SteamVR_Skybox
    {
        /// <summary>Nothing is drawn: the compositor's skybox faces are not kept.</summary>
        public static void SetOverride(Texture front, Texture back, Texture left, Texture right, Texture top, Texture bottom)
        {
        }

        public static void ClearOverride()
        {
        }
    }

    public static partial class SteamVR_Render
    {
        public static bool pauseRendering;
    }

    public static partial class SteamVR_Overlay
    {
        /// <summary>
        /// This stub gives a fixed key. SteamVR builds the key from the application's company and
        /// product names.
        /// </summary>
        public static string key => "unity:VRMeeting";
    }

    public static partial class SteamVR_Events
    {
        public static Event<float> LoadingFadeIn = new Event<float>();

        public partial class Event<T> : UnityEvent<T>
        {
            public void Send(T arg0)
            {
                Invoke(arg0);
            }
        }
    }
}
