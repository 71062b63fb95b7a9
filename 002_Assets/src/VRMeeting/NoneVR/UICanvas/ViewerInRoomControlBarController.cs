using CommonComponent;
using UnityEngine;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.Caption;
using VRMeeting.Events.LiveCaption;
using VRMeeting.Events.LocalMic;
using VRMeeting.Events.UI;
using VRMeeting.Events.UsersProfile;
using VRMeeting.Menu;
using VRMeeting.SessionState;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// The desktop viewer's control bar in a room: its texts in the app's language, the user's avatar picture, the
    /// number of users in the room, the mute button of the voice chat, whose icon follows the local microphone, and the
    /// live-caption button of the tools, shown while captions are available to the user's organisation and highlighted
    /// while they are open. The user's profile button opens or closes the user profile, and shows when the voice chat hears
    /// the user speaking; the transcription mark shows while the room's meeting is transcribed; the quit button leaves the
    /// room.
    /// </summary>
    public class ViewerInRoomControlBarController : MenuController
    {
        [SerializeField] private Texture2D defaultAvatarIcon;

        private ViewerInRoomControlBarView controlBarView;

        protected override void SetMenuView(MenuView view)
        {
            controlBarView = view as ViewerInRoomControlBarView;
        }

        protected override void CreateMenuModel()
        {
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<LocalMicMuteEvent>(OnLocalMicMute);
            EventBus.StartListeningEvent<LocalMicUnmuteEvent>(OnLocalMicUnmute);
            EventBus.StartListeningEvent<LanguageChangeEvent>(OnLanguageChange);
            EventBus.StartListeningEvent<CaptionAvailableStateUpdateEvent>(OnCaptionAvailableStateUpdate);
            EventBus.StartListeningEvent<LocalPlayerSpeakingEvent>(OnLocalPlayerSpeaking);
            EventBus.StartListeningEvent<CaptionMeetingStateUpdateEvent>(OnCaptionMeetingStateUpdate);
            EventBus.StartListeningEvent<LiveCaptionUiOpenedEvent>(OnLiveCaptionUiOpened);
            EventBus.StartListeningEvent<LiveCaptionUiClosedEvent>(OnLiveCaptionUiClosed);
            controlBarView.OnLanguageChange();
            controlBarView.SetLiveCaptionButtonVisible(CaptionManager.instance.IsCaptionAvailable());
            controlBarView.SetTranscribeIconVisible(CaptionManager.instance.IsMeeting());
            controlBarView.SetLiveCaptionButtonHightlight(CaptionManager.instance.IsCaptionUiOpened());
            controlBarView.SetupAvatarTexture(VRMeetingDataManager.instance.UsersData.Me, defaultAvatarIcon);
            controlBarView.SetInRoomUsersCountText(VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length + 1);
            if (VRMeetingVoiceChatManager.instance.IsLocalPlayerMute())
            {
                controlBarView.SetButtonMute();
            }
            controlBarView.ShowIcon();
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<LocalMicMuteEvent>(OnLocalMicMute);
            EventBus.StopListeningEvent<LocalMicUnmuteEvent>(OnLocalMicUnmute);
            EventBus.StopListeningEvent<LanguageChangeEvent>(OnLanguageChange);
            EventBus.StopListeningEvent<CaptionAvailableStateUpdateEvent>(OnCaptionAvailableStateUpdate);
            EventBus.StopListeningEvent<LocalPlayerSpeakingEvent>(OnLocalPlayerSpeaking);
            EventBus.StopListeningEvent<CaptionMeetingStateUpdateEvent>(OnCaptionMeetingStateUpdate);
            EventBus.StopListeningEvent<LiveCaptionUiOpenedEvent>(OnLiveCaptionUiOpened);
            EventBus.StopListeningEvent<LiveCaptionUiClosedEvent>(OnLiveCaptionUiClosed);
        }

        /// <summary>The user's profile button: opens the user profile, or closes it, as the tablet's profile button does.</summary>
        public void OnSelfProfileButtonClicked()
        {
            Debug.Log("[ViewerInRoomControlBarController][OnSelfProfileButtonClicked]");
            EventBus.TriggerEvent(new OpenOrCloseUserProfilePanelEvent());
        }

        /// <summary>The quit button: leaves the room to choose a space (the login screen comes back); the bar closes.</summary>
        public void OnQuitButtonClicked()
        {
            Debug.Log("[ViewerInRoomControlBarController][OnQuitButtonClicked]");
            EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            EventBus.TriggerEvent(new StateToChangeEvent(States.SPACE_CHOOSING));
            Close();
        }

        private void OnLocalPlayerSpeaking(LocalPlayerSpeakingEvent theEvent)
        {
            controlBarView.SetSelfSpeakingBackgroundVisible(theEvent.isSpeaking);
        }

        private void OnCaptionMeetingStateUpdate(CaptionMeetingStateUpdateEvent theEvent)
        {
            controlBarView.SetTranscribeIconVisible(CaptionManager.instance.IsMeeting());
        }

        private void OnLiveCaptionUiOpened(LiveCaptionUiOpenedEvent theEvent)
        {
            controlBarView.SetLiveCaptionButtonHightlight(true);
        }

        private void OnLiveCaptionUiClosed(LiveCaptionUiClosedEvent theEvent)
        {
            controlBarView.SetLiveCaptionButtonHightlight(false);
        }

        /// <summary>The live-caption button: opens the captions, or closes them.</summary>
        public void OnLiveCaptionButtonClicked()
        {
            bool isOpen = CaptionManager.instance.IsCaptionUiOpened();
            Debug.Log("[ViewerInRoomControlBarController][OnLiveCaptionButtonClicked] Open: " + !isOpen);
            if (isOpen)
            {
                EventBus.TriggerEvent(new DestroyLiveCaptionEvent());
            }
            else
            {
                EventBus.TriggerEvent(new CreateLiveCaptionEvent());
            }
        }

        private void OnCaptionAvailableStateUpdate(CaptionAvailableStateUpdateEvent theEvent)
        {
            controlBarView.SetLiveCaptionButtonVisible(CaptionManager.instance.IsCaptionAvailable());
        }

        /// <summary>The mute button: mutes the local player's microphone in the voice chat, or unmutes it.</summary>
        public void OnMuteButtonClicked()
        {
            bool mute = !VRMeetingVoiceChatManager.instance.IsLocalPlayerMute();
            Debug.Log("[ViewerInRoomControlBarController][OnMuteButtonClicked] Mute: " + mute);
            VRMeetingVoiceChatManager.instance.MuteLocalPlayer(mute);
            if (mute)
            {
                EventBus.TriggerEvent(new LocalMicMuteEvent(GetInstanceID()));
            }
            else
            {
                EventBus.TriggerEvent(new LocalMicUnmuteEvent(GetInstanceID()));
            }
        }

        private void OnLocalMicMute(LocalMicMuteEvent theEvent)
        {
            controlBarView.SetButtonMute();
        }

        private void OnLocalMicUnmute(LocalMicUnmuteEvent theEvent)
        {
            controlBarView.SetButtonUnmute();
        }

        private void OnLanguageChange(LanguageChangeEvent theEvent)
        {
            controlBarView.OnLanguageChange();
        }
    }
}
