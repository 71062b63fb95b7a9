using CommonComponent;
using UnityEngine;
using VRMeeting.Events.LocalMic;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// The desktop viewer's control bar in a room: its texts in the app's language, the user's avatar picture, the
    /// number of users in the room, and the mute button of the voice chat, whose icon follows the local microphone.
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
            controlBarView.OnLanguageChange();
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
