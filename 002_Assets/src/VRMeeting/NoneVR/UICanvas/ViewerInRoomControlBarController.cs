using CommonComponent;
using UnityEngine;
using VRMeeting.Events.LocalMic;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// The desktop viewer's control bar in a room: its texts in the app's language, the user's avatar picture, the
    /// number of users in the room, and the mute button, whose icon follows the local microphone.
    /// </summary>
    public class ViewerInRoomControlBarController : MenuController
    {
        [SerializeField] private Texture2D defaultAvatarIcon;

        private ViewerInRoomControlBarView controlBarView;
        private bool isMute;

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
            controlBarView.ShowIcon();
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<LocalMicMuteEvent>(OnLocalMicMute);
            EventBus.StopListeningEvent<LocalMicUnmuteEvent>(OnLocalMicUnmute);
            EventBus.StopListeningEvent<LanguageChangeEvent>(OnLanguageChange);
        }

        /// <summary>The mute button: mutes the local microphone, or unmutes it.</summary>
        public void OnMuteButtonClicked()
        {
            Debug.Log("[ViewerInRoomControlBarController][OnMuteButtonClicked] Mute: " + !isMute);
            if (isMute)
            {
                EventBus.TriggerEvent(new LocalMicUnmuteEvent(GetInstanceID()));
            }
            else
            {
                EventBus.TriggerEvent(new LocalMicMuteEvent(GetInstanceID()));
            }
        }

        private void OnLocalMicMute(LocalMicMuteEvent theEvent)
        {
            isMute = true;
            controlBarView.SetButtonMute();
        }

        private void OnLocalMicUnmute(LocalMicUnmuteEvent theEvent)
        {
            isMute = false;
            controlBarView.SetButtonUnmute();
        }

        private void OnLanguageChange(LanguageChangeEvent theEvent)
        {
            controlBarView.OnLanguageChange();
        }
    }
}
