/*
 * Turns application events into sound effects. While the component is enabled, OnEnable registers
 * one handler per event type on CommonComponent.EventBus, and OnDisable removes the same handlers
 * in the same order. Each handler is a delegate stored in a field that calls a static
 * VRMeetingSfxAudioPlayer method. Some handlers also forward a monitor, a stroke or a direction
 * taken from the event. Because the delegates live in fields, OnDisable hands the bus the same
 * objects that OnEnable handed it. A lazily found static instance gives other code access to the
 * component in the scene.
 */
using UnityEngine;
using VRMeeting;
using VRMeeting.Avatar;
using VRMeeting.Draw3D;
using VRMeeting.Events;
using VRMeeting.Events.AppFlow;
using VRMeeting.Events.Emoji;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.Events.UI;

namespace VRMeeting
{
    /// <summary>
    /// MonoBehaviour that must sit on an active GameObject in the scene for these event-driven
    /// sounds to play, since only an enabled instance is subscribed to the bus.
    /// </summary>
    public class AudioSfxsListener : MonoBehaviour
    {
        #region Singleton Design Pattern

        // variable
        private static AudioSfxsListener audioSfxListener = null;

        // property
        public static AudioSfxsListener instance
        {
            // Lazy lookup: the cached reference is reused until it tests false, and only then is
            // the scene searched again.
            get
            {
                // Unity's overloaded bool conversion makes this true both for a null reference and
                // for a destroyed component, so a cached instance whose object has been destroyed
                // is replaced by a fresh search rather than returned.
                if (!audioSfxListener)
                {
                    // FindObjectOfType scans the loaded scene objects; storing the result in the
                    // static field means the scan runs only when no live instance is cached.
                    audioSfxListener = FindObjectOfType(typeof(AudioSfxsListener)) as AudioSfxsListener;

                    // When the scene has no active instance, the error is logged and null falls
                    // through to the return, so callers of instance must be ready for null.
                    if (!audioSfxListener)
                    {
                        Debug.LogError("There need to be one active VRMeetingAvatarManager script on a GameObject in your scene.");
                    }
                }
                // Returns whatever was found, possibly null; nothing here creates a component.
                return audioSfxListener;
            }
        }

        #endregion Singleton Design Pattern

        #region Unity

        /// <summary>
        /// Subscribes to the avatar creation event, kept apart from the main list in OnEnable; it
        /// must stay paired with StopListeningInRoomEvents so the handler is removed together with
        /// the rest.
        /// </summary>
        private void StartListeningInRoomEvents()
        {
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.AvatarEvents.CreateAvatarEvent>(OnAvatarCreated);
        }

        /// <summary>
        /// Counterpart of StartListeningInRoomEvents, called from OnDisable so the avatar creation
        /// handler is removed whenever the component stops listening.
        /// </summary>
        private void StopListeningInRoomEvents()
        {
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.AvatarEvents.CreateAvatarEvent>(OnAvatarCreated);
        }

        /// <summary>
        /// Unity calls this each time the component or its GameObject becomes enabled, so disabling
        /// and re-enabling re-registers every handler. Any event added here needs a matching
        /// StopListeningEvent line in OnDisable, because nothing else in this class removes it.
        /// </summary>
        private void OnEnable()
        {
            StartListeningInRoomEvents();

            // Each registration passes the field rather than a new lambda, so the very same
            // delegate object can later be handed to StopListeningEvent.
            CommonComponent.EventBus.StartListeningEvent<PlayIntroSoundEvent>(OnIntroSound);
            CommonComponent.EventBus.StartListeningEvent<NonselectableEvent>(OnNonselectableClicked);
            CommonComponent.EventBus.StartListeningEvent<MenuItemSelectEvent>(OnItemClicked);
            CommonComponent.EventBus.StartListeningEvent<TypingEvent>(OnKeyTyped);
            CommonComponent.EventBus.StartListeningEvent<ScreenCaptureEvent>(OnScreenCaptured);
            CommonComponent.EventBus.StartListeningEvent<CreateEmojiEvent>(OnEmojiCreated);
            CommonComponent.EventBus.StartListeningEvent<MenuOpenEvent>(OnMenuOpen);
            CommonComponent.EventBus.StartListeningEvent<SubMenuOpenEvent>(OnSubMenuOpen);
            CommonComponent.EventBus.StartListeningEvent<MenuCloseEvent>(OnMenuClose);
            CommonComponent.EventBus.StartListeningEvent<SubMenuCloseEvent>(OnSubMenuClose);
            CommonComponent.EventBus.StartListeningEvent<ConfirmationEvent>(OnConfirmed);
            CommonComponent.EventBus.StartListeningEvent<AdjustVolumeEvent>(OnVolumeAdjusted);
            CommonComponent.EventBus.StartListeningEvent<ClickEvent>(OnClicked);
            CommonComponent.EventBus.StartListeningEvent<StartRecordingButtonClickEvent>(OnStartSpeechToTextButtonClick);
            CommonComponent.EventBus.StartListeningEvent<StopRecordingButtonClickEvent>(OnStopSpeechToTextButtonClick);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Annotation.AnnotationStartRecordingEvent>(OnAnnotationStartSpeechToTextButtonClick);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Annotation.AnnotationStopRecordingEvent>(OnAnnotationStopSpeechToTextButtonClick);
            CommonComponent.EventBus.StartListeningEvent<AudioManipulationEvent>(OnAudioManipulated);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.TeleportEvents.StartTeleportingEvent>(OnTeleportStarted);
            CommonComponent.EventBus.StartListeningEvent<MonitorOpenStartEvent>(OnMonitorOpenStart);
            CommonComponent.EventBus.StartListeningEvent<MonitorCloseStartEvent>(OnMonitorCloseStart);
            CommonComponent.EventBus.StartListeningEvent<WebViewMonitorOpenStartEvent>(OnWebViewMonitorOpenStart);
            CommonComponent.EventBus.StartListeningEvent<WebViewMonitorCloseStartEvent>(OnWebViewMonitorCloseStart);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.StartDrawingEvent>(OnDrawingStart);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.StopDrawingEvent>(OnDrawingStop);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Draw3D.CloseDrawMenuEvent>(OnCloseDrawMenu);
            CommonComponent.EventBus.StartListeningEvent<PlayWelcomeSoundEvent>(OnWelcomeSound);
            CommonComponent.EventBus.StartListeningEvent<PlayCompletionSoundEvent>(OnCompletionSound);
            CommonComponent.EventBus.StartListeningEvent<ChangeRoomAppearanceEvent>(OnRoomAppearanceChanged);
            CommonComponent.EventBus.StartListeningEvent<NORVATECOpenToolOptionMenuSeEvent>(OnNORVATECOpenToolOptionMenuSeEvent);
            CommonComponent.EventBus.StartListeningEvent<NORVATECCloseToolOptionMenuSeEvent>(OnNORVATECCloseToolOptionMenuSeEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.NotificationEvents.UserJoinNotificationShownEvent>(OnUserJoinNotificationShown);
            CommonComponent.EventBus.StartListeningEvent<DebugAudioSfxEvent>(OnDebugAudioSfx);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.SurvivalGuide.SurvivalGuidePanelAppearEvent>(OnSurvivalGuidePanelAppear);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.SurvivalGuide.SurvivalGuideStepCompletionEvent>(OnSurvivalGuideStepCompletion);
            CommonComponent.EventBus.StartListeningEvent<AltatroInteractableObjHoverSeEvent>(OnAltatroInteractableObjHoverSeEvent);
            CommonComponent.EventBus.StartListeningEvent<AltatroAgendaOpenSoundEvent>(OnAgendaOpen);
            CommonComponent.EventBus.StartListeningEvent<AltatroAgendaHideSoundEvent>(OnAgendaHide);
        }

        /// <summary>
        /// Unity calls this on disable and also before the component is destroyed; it mirrors
        /// OnEnable entry for entry, so a disabled component no longer reacts to any of these
        /// events.
        /// </summary>
        private void OnDisable()
        {
            StopListeningInRoomEvents();

            // Uses the same field delegates that OnEnable registered, in the same order, which
            // makes an unpaired entry easy to spot when editing either list.
            CommonComponent.EventBus.StopListeningEvent<PlayIntroSoundEvent>(OnIntroSound);
            CommonComponent.EventBus.StopListeningEvent<NonselectableEvent>(OnNonselectableClicked);
            CommonComponent.EventBus.StopListeningEvent<MenuItemSelectEvent>(OnItemClicked);
            CommonComponent.EventBus.StopListeningEvent<TypingEvent>(OnKeyTyped);
            CommonComponent.EventBus.StopListeningEvent<ScreenCaptureEvent>(OnScreenCaptured);
            CommonComponent.EventBus.StopListeningEvent<CreateEmojiEvent>(OnEmojiCreated);
            CommonComponent.EventBus.StopListeningEvent<MenuOpenEvent>(OnMenuOpen);
            CommonComponent.EventBus.StopListeningEvent<SubMenuOpenEvent>(OnSubMenuOpen);
            CommonComponent.EventBus.StopListeningEvent<MenuCloseEvent>(OnMenuClose);
            CommonComponent.EventBus.StopListeningEvent<SubMenuCloseEvent>(OnSubMenuClose);
            CommonComponent.EventBus.StopListeningEvent<ConfirmationEvent>(OnConfirmed);
            CommonComponent.EventBus.StopListeningEvent<AdjustVolumeEvent>(OnVolumeAdjusted);
            CommonComponent.EventBus.StopListeningEvent<ClickEvent>(OnClicked);
            CommonComponent.EventBus.StopListeningEvent<StartRecordingButtonClickEvent>(OnStartSpeechToTextButtonClick);
            CommonComponent.EventBus.StopListeningEvent<StopRecordingButtonClickEvent>(OnStopSpeechToTextButtonClick);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Annotation.AnnotationStartRecordingEvent>(OnAnnotationStartSpeechToTextButtonClick);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Annotation.AnnotationStopRecordingEvent>(OnAnnotationStopSpeechToTextButtonClick);
            CommonComponent.EventBus.StopListeningEvent<AudioManipulationEvent>(OnAudioManipulated);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.TeleportEvents.StartTeleportingEvent>(OnTeleportStarted);
            CommonComponent.EventBus.StopListeningEvent<MonitorOpenStartEvent>(OnMonitorOpenStart);
            CommonComponent.EventBus.StopListeningEvent<MonitorCloseStartEvent>(OnMonitorCloseStart);
            CommonComponent.EventBus.StopListeningEvent<WebViewMonitorOpenStartEvent>(OnWebViewMonitorOpenStart);
            CommonComponent.EventBus.StopListeningEvent<WebViewMonitorCloseStartEvent>(OnWebViewMonitorCloseStart);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.StartDrawingEvent>(OnDrawingStart);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.StopDrawingEvent>(OnDrawingStop);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Draw3D.CloseDrawMenuEvent>(OnCloseDrawMenu);
            CommonComponent.EventBus.StopListeningEvent<PlayWelcomeSoundEvent>(OnWelcomeSound);
            CommonComponent.EventBus.StopListeningEvent<PlayCompletionSoundEvent>(OnCompletionSound);
            CommonComponent.EventBus.StopListeningEvent<ChangeRoomAppearanceEvent>(OnRoomAppearanceChanged);
            CommonComponent.EventBus.StopListeningEvent<NORVATECOpenToolOptionMenuSeEvent>(OnNORVATECOpenToolOptionMenuSeEvent);
            CommonComponent.EventBus.StopListeningEvent<NORVATECCloseToolOptionMenuSeEvent>(OnNORVATECCloseToolOptionMenuSeEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.NotificationEvents.UserJoinNotificationShownEvent>(OnUserJoinNotificationShown);
            CommonComponent.EventBus.StopListeningEvent<DebugAudioSfxEvent>(OnDebugAudioSfx);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.SurvivalGuide.SurvivalGuidePanelAppearEvent>(OnSurvivalGuidePanelAppear);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.SurvivalGuide.SurvivalGuideStepCompletionEvent>(OnSurvivalGuideStepCompletion);
            CommonComponent.EventBus.StopListeningEvent<AltatroInteractableObjHoverSeEvent>(OnAltatroInteractableObjHoverSeEvent);
            CommonComponent.EventBus.StopListeningEvent<AltatroAgendaOpenSoundEvent>(OnAgendaOpen);
            CommonComponent.EventBus.StopListeningEvent<AltatroAgendaHideSoundEvent>(OnAgendaHide);
        }

        #endregion Unity

        #region AppFlow

        /// <summary>
        /// These handlers are field initializers, so by C# rules their lambdas cannot reference
        /// this instance. They can only reach static members such as VRMeetingSfxAudioPlayer, and
        /// they read the event argument only where the sound depends on it.
        /// </summary>
        private CommonComponent.Callback<PlayIntroSoundEvent> OnIntroSound = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayIntroSound();
        };

        #endregion AppFlow

        #region UI

        private CommonComponent.Callback<CommonComponent.Events.MenuHoverEvent> OnUIMenuHover = (eventArg) =>
        {
        };

        /// <summary>
        /// Each NonselectableEvent plays the nonselectable sound; nothing in the event is read.
        /// </summary>
        private CommonComponent.Callback<NonselectableEvent> OnNonselectableClicked = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayNonselectableSound();
        };

        private CommonComponent.Callback<MenuItemSelectEvent> OnItemClicked = (eventArg) =>
        {
        };

        /// <summary>
        /// One typing sound per TypingEvent received, so the number of sounds equals the number of
        /// events published; the event contents are ignored.
        /// </summary>
        private CommonComponent.Callback<VRMeeting.Events.UI.TypingEvent> OnKeyTyped = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayTypingSound();
        };

        /// <summary>
        /// A screen capture maps to the camera sound; the capture itself is not inspected here.
        /// </summary>
        private CommonComponent.Callback<ScreenCaptureEvent> OnScreenCaptured = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayCameraSound();
        };

        private CommonComponent.Callback<CreateEmojiEvent> OnEmojiCreated = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayEmojiSound();
        };

        /// <summary>
        /// Menu and submenu open/close use four separate player methods, so a submenu opening plays
        /// PlaySubMenuOpenSound and not the main menu sound.
        /// </summary>
        private CommonComponent.Callback<MenuOpenEvent> OnMenuOpen = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayMenuOpenSound();
        };

        private CommonComponent.Callback<SubMenuOpenEvent> OnSubMenuOpen = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlaySubMenuOpenSound();
        };

        private CommonComponent.Callback<MenuCloseEvent> OnMenuClose = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayMenuCloseSound();
        };

        private CommonComponent.Callback<SubMenuCloseEvent> OnSubMenuClose = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlaySubMenuCloseSound();
        };

        private CommonComponent.Callback<ConfirmationEvent> OnConfirmed = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayConfirmationSound();
        };

        /// <summary>
        /// Plays once per AdjustVolumeEvent; any value the event carries is not read here.
        /// </summary>
        private CommonComponent.Callback<AdjustVolumeEvent> OnVolumeAdjusted = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayAdjustVolumeSound();
        };

        private CommonComponent.Callback<ClickEvent> OnClicked = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayClickSound();
        };

        /// <summary>
        /// Speech-to-text start and the annotation recording start below share PlayStartSound, and
        /// both stop events share PlayStopSound, so changing one of these sounds changes it for
        /// both recording features.
        /// </summary>
        private CommonComponent.Callback<StartRecordingButtonClickEvent> OnStartSpeechToTextButtonClick = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayStartSound();
        };

        private CommonComponent.Callback<StopRecordingButtonClickEvent> OnStopSpeechToTextButtonClick = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayStopSound();
        };

        private CommonComponent.Callback<VRMeeting.Events.Annotation.AnnotationStartRecordingEvent> OnAnnotationStartSpeechToTextButtonClick = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayStartSound();
        };

        private CommonComponent.Callback<VRMeeting.Events.Annotation.AnnotationStopRecordingEvent> OnAnnotationStopSpeechToTextButtonClick = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayStopSound();
        };

        /// <summary>
        /// Every AudioManipulationEvent plays the single PlayFFRWSound, whatever manipulation the
        /// event describes.
        /// </summary>
        private CommonComponent.Callback<AudioManipulationEvent> OnAudioManipulated = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayFFRWSound();
        };

        /// <summary>
        /// Only the start of a teleport is wired to a sound in this listener; nothing here reacts
        /// to a teleport finishing.
        /// </summary>
        private CommonComponent.Callback<VRMeeting.Events.TeleportEvents.StartTeleportingEvent> OnTeleportStarted = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayTeleportFastSound();
        };

        #endregion UI

        #region Avatar

        private CommonComponent.Callback<VRMeeting.Events.AvatarEvents.CreateAvatarEvent> OnAvatarCreated = (eventArg) =>
        {
        };

        /// <summary>
        /// Survival guide panel appearance and step completion map to the player's tutorial panel
        /// and tutorial step sounds respectively.
        /// </summary>
        private CommonComponent.Callback<VRMeeting.Events.SurvivalGuide.SurvivalGuidePanelAppearEvent> OnSurvivalGuidePanelAppear = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayTutorialPanelAppearSound();
        };

        private CommonComponent.Callback<VRMeeting.Events.SurvivalGuide.SurvivalGuideStepCompletionEvent> OnSurvivalGuideStepCompletion = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayTutorialStepCompletionSound();
        };

        private CommonComponent.Callback<VRMeeting.Events.AvatarEvents.DestroyAvatarEvent> OnAvatarDestroyed = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayPlayerLeaveSound(eventArg.avatar);
        };

        #endregion Avatar

        #region User

        /// <summary>
        /// The join sound is tied to the join notification being shown, so it plays once per shown
        /// notification.
        /// </summary>
        private CommonComponent.Callback<VRMeeting.Events.NotificationEvents.UserJoinNotificationShownEvent> OnUserJoinNotificationShown = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayUserJoinNotificationSound();
        };

        #endregion User

        #region Monitor

        /// <summary>
        /// Forwards the monitor carried by the event to the player; the plain and web view open
        /// events both call PlayMonitorUnfoldSound.
        /// </summary>
        private CommonComponent.Callback<MonitorOpenStartEvent> OnMonitorOpenStart = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayMonitorUnfoldSound(eventArg.monitor);
        };

        private CommonComponent.Callback<MonitorCloseStartEvent> OnMonitorCloseStart = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayMonitorCloseSound(eventArg.monitor);
        };

        /// <summary>
        /// Web view monitors reuse the plain monitor unfold and close sounds, so both kinds of
        /// monitor sound alike; the event's monitor object is passed through unchanged.
        /// </summary>
        private CommonComponent.Callback<WebViewMonitorOpenStartEvent> OnWebViewMonitorOpenStart = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayMonitorUnfoldSound(eventArg.monitor);
        };

        private CommonComponent.Callback<WebViewMonitorCloseStartEvent> OnWebViewMonitorCloseStart = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayMonitorCloseSound(eventArg.monitor);
        };

        #endregion Monitor

        #region Draw3D

        /// <summary>
        /// The stroke from StartDrawingEvent is passed on with the sound request, so one stroke's
        /// drawing sound can later be stopped by naming that stroke.
        /// </summary>
        private CommonComponent.Callback<VRMeeting.Events.Draw3D.StartDrawingEvent> OnDrawingStart = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayActiveDrawSound(eventArg.stroke);
        };

        /// <summary>
        /// Passes the stroke from StopDrawingEvent to StopActiveDrawSound, the counterpart of the
        /// start handler above, which received the stroke from StartDrawingEvent.
        /// </summary>
        private CommonComponent.Callback<VRMeeting.Events.Draw3D.StopDrawingEvent> OnDrawingStop = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.StopActiveDrawSound(eventArg.stroke);
        };

        /// <summary>
        /// Closing the draw menu stops every active drawing sound at once. This also covers a
        /// stroke whose StopDrawingEvent has not arrived before the menu closes.
        /// </summary>
        private CommonComponent.Callback<VRMeeting.Events.Draw3D.CloseDrawMenuEvent> OnCloseDrawMenu = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.StopAllActiveDrawSound();
        };

        #endregion Draw3D

        #region Session

        /// <summary>
        /// Welcome and completion sounds play only when their own events are published; this
        /// listener decides nothing about when they are due.
        /// </summary>
        private CommonComponent.Callback<PlayWelcomeSoundEvent> OnWelcomeSound = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayWelcomeSound();
        };

        private CommonComponent.Callback<PlayCompletionSoundEvent> OnCompletionSound = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayCompletionSound();
        };

        #endregion Session

        #region Room

        /// <summary>
        /// Picks one of two transition sounds from the direction carried by the event.
        /// </summary>
        private CommonComponent.Callback<ChangeRoomAppearanceEvent> OnRoomAppearanceChanged = (eventArg) =>
        {
            // Only toDark selects the light-to-dark sound. Any other ChangeDirection value,
            // including one added later, falls through to the dark-to-light sound.
            if (eventArg.changeDirection == ChangeRoomAppearanceEvent.ChangeDirection.toDark)
            {
                VRMeetingSfxAudioPlayer.PlayLightToDarkSound();
            }
            else
            {
                VRMeetingSfxAudioPlayer.PlayDarkToLightSound();
            }
        };

        #endregion Room

        #region PersonalSpace

        /// <summary>
        /// Opening and closing the tool option menu each have their own sound; the events carry
        /// nothing used here.
        /// </summary>
        private CommonComponent.Callback<NORVATECOpenToolOptionMenuSeEvent> OnNORVATECOpenToolOptionMenuSeEvent = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayNORVATECOpenToolOptionMenuSound();
        };

        private CommonComponent.Callback<NORVATECCloseToolOptionMenuSeEvent> OnNORVATECCloseToolOptionMenuSeEvent = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayNORVATECCloseToolOptionMenuSound();
        };

        #endregion PersonalSpace

        #region User Joint Location

        /// <summary>
        /// Plays one hover sound per hover event received, so how often the sound plays follows how
        /// often the event is published.
        /// </summary>
        private CommonComponent.Callback<AltatroInteractableObjHoverSeEvent> OnAltatroInteractableObjHoverSeEvent = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayAltatroInterableObjHoverSound();
        };

        #endregion User

        #region Debug

        /// <summary>
        /// Debug hook that reuses the completion sound, giving a way to trigger an audible effect
        /// through the event bus.
        /// </summary>
        private CommonComponent.Callback<DebugAudioSfxEvent> OnDebugAudioSfx = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayCompletionSound();
        };

        #endregion Debug

        /// <summary>
        /// Agenda open and hide each map to their own sound; like every other handler here, they
        /// are registered in OnEnable and removed in OnDisable.
        /// </summary>
        private CommonComponent.Callback<AltatroAgendaOpenSoundEvent> OnAgendaOpen = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayAgendaOpenSound();
        };

        private CommonComponent.Callback<AltatroAgendaHideSoundEvent> OnAgendaHide = (eventArg) =>
        {
            VRMeetingSfxAudioPlayer.PlayAgendaHideSound();
        };
    }
}
