/*
 * Each public method names a clip path under Resources/Audios/SFX and passes it to Play, which
 * loads the clip and starts it on an AudioSource. Without an object, the sound goes to one shared
 * source on a GameObject created on first use. With an object, it goes to that object's own
 * source, which is added if missing and made fully 3D. The drawing sound is the only looping one;
 * its sources are kept so that one stroke, or all of them, can be stopped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Plays the app's sound effects: each a clip of Resources/Audios/SFX, interface sounds from one 2D source, sounds of an
    /// object (a monitor, an avatar, a stroke being drawn) from a source on that object.
    /// </summary>
    public static class VRMeetingSfxAudioPlayer
    {
        private const string ClipFolder = "Audios/SFX/";

        /// <summary>
        /// Created on first use. All 2D sounds share it, so starting one cuts off any 2D sound
        /// still playing. Unity's null check also re-creates it once its GameObject has been
        /// destroyed, for example by a scene load.
        /// </summary>
        private static AudioSource source2D;
        /// <summary>
        /// Holds the sources of looping strokes; entries may be destroyed objects, which
        /// StopAllActiveDrawSound skips.
        /// </summary>
        private static readonly List<AudioSource> activeDrawSources = new List<AudioSource>();

        public static void PlayIntroSound() => Play("AppFlow/Intro_Sound");

        public static void PlayWelcomeSound() => Play("AppFlow/Welcome_Sound");

        public static void PlayCompletionSound() => Play("AppFlow/Completion_Sound");

        public static void PlayNonselectableSound() => Play("UI/Nonselectable_Sound");

        public static void PlayTypingSound() => Play("UI/Typing_Sound");

        public static void PlayCameraSound() => Play("UI/Camera_Sound");

        public static void PlayEmojiSound() => Play("UI/Emoji_Sound");

        public static void PlayMenuOpenSound() => Play("UI/MenuOpen_Sound");

        public static void PlaySubMenuOpenSound() => Play("UI/SubMenuOpen_Sound");

        public static void PlayMenuCloseSound() => Play("UI/MenuClose_Sound");

        public static void PlaySubMenuCloseSound() => Play("UI/SubMenuClose_Sound");

        public static void PlayConfirmationSound() => Play("UI/Confirmation_Sound");

        public static void PlayAdjustVolumeSound() => Play("UI/AdjustVolume_Sound");

        public static void PlayClickSound() => Play("UI/Click_Sound");

        public static void PlayStartSound() => Play("UI/Start_Sound");

        public static void PlayStopSound() => Play("UI/Stop_Sound");

        public static void PlayFFRWSound() => Play("UI/FFRW_Sound");

        public static void PlayNORVATECOpenToolOptionMenuSound() => Play("UI/ToolOptionMenuOpen_Sound");

        public static void PlayNORVATECCloseToolOptionMenuSound() => Play("UI/ToolOptionMenuClose_Sound");

        public static void PlayAgendaOpenSound() => Play("UI/AgendaOpen_Sound");

        public static void PlayAgendaHideSound() => Play("UI/AgendaHide_Sound");

        public static void PlayTutorialPanelAppearSound() => Play("UI/TutorialPanelAppear_Sound");

        public static void PlayTutorialStepCompletionSound() => Play("UI/TutorialStepCompletion_Sound");

        public static void PlayTeleportFastSound() => Play("InMeeting/Event_TeleportFast_Sound");

        public static void PlayUserJoinNotificationSound() => Play("InMeeting/UserJoinNotification_Sound");

        public static void PlayLightToDarkSound() => Play("InMeeting/LightToDark_Sound");

        public static void PlayDarkToLightSound() => Play("InMeeting/DarkToLight_Sound");

        public static void PlayAltatroInterableObjHoverSound() => Play("InMeeting/InteractableObjHover_Sound");

        /// <summary>
        /// A null avatar throws here, while a null monitor in the methods below makes Play fall
        /// back to the shared 2D source.
        /// </summary>
        public static void PlayPlayerLeaveSound(VRMeetingAvatar avatar) => Play("InMeeting/PlayerLeave_Sound", avatar.gameObject);

        public static void PlayMonitorUnfoldSound(GameObject monitor) => Play("InMeeting/MonitorUnfold_Sound", monitor);

        public static void PlayMonitorCloseSound(GameObject monitor) => Play("InMeeting/MonitorClose_Sound", monitor);

        /// <summary>The drawing sound loops on the stroke while it is drawn.</summary>
        public static void PlayActiveDrawSound(GameObject stroke)
        {
            AudioSource source = Play("InMeeting/ActiveDraw_Sound", stroke);
            // Loop is set after Play has started the source, and the sound then repeats until one
            // of the stop methods runs.
            source.loop = true;
            // Playing twice on one stroke adds its source twice; StopActiveDrawSound removes only
            // one entry, but StopAllActiveDrawSound clears them all.
            activeDrawSources.Add(source);
        }

        public static void StopActiveDrawSound(GameObject stroke)
        {
            // The source is found on the stroke itself rather than in the list, so whatever it is
            // playing stops, and nothing happens if the stroke has no source.
            AudioSource source = stroke.GetComponent<AudioSource>();
            if (source != null)
            {
                source.Stop();
                activeDrawSources.Remove(source);
            }
        }

        public static void StopAllActiveDrawSound()
        {
            foreach (AudioSource source in activeDrawSources)
            {
                if (source != null)
                {
                    source.Stop();
                }
            }
            // The list is cleared after the loop, not during it, so the foreach stays valid.
            activeDrawSources.Clear();
        }

        /// <summary>Plays the clip from the 2D source, or from a 3D source on the object.</summary>
        private static AudioSource Play(string clipName, GameObject at = null)
        {
            AudioSource source;
            if (at != null)
            {
                source = at.GetComponent<AudioSource>();
                if (source == null)
                {
                    source = at.AddComponent<AudioSource>();
                }
                // A spatialBlend of 1 makes the source fully 3D, so its volume and pan follow the
                // object's position relative to the listener.
                source.spatialBlend = 1f;
            }
            else
            {
                if (source2D == null)
                {
                    // A new AudioSource starts with a spatialBlend of 0, which is fully 2D, so
                    // nothing needs setting here.
                    source2D = new GameObject("VRMeetingSfxAudioPlayer").AddComponent<AudioSource>();
                }
                source = source2D;
            }
            // The clip is loaded on every call; a wrong path makes Resources.Load return null, and
            // the source then plays nothing.
            source.clip = Resources.Load<AudioClip>(ClipFolder + clipName);
            source.Play();
            return source;
        }
    }
}
