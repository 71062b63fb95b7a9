using VRMeeting.Users;

namespace VRMeeting.Events.Multiplayer
{
    public class PlayerJoinedRoomEvent
    {
        public readonly bool isDeviceResume;

        public PlayerJoinedRoomEvent(bool isDeviceResume)
        {
            this.isDeviceResume = isDeviceResume;
        }
    }

    public class PlayerLeftRoomEvent
    {
    }

    public class OtherPlayerJoinedRoomEvent
    {
    }

    public class OtherPlayerLeftRoomEvent
    {
        public readonly User user;

        public OtherPlayerLeftRoomEvent(User user)
        {
            this.user = user;
        }
    }

    public class VRMeetingMultiplayerPublicNoteEvent
    {
        public readonly string senderPlayerId;

        public VRMeetingMultiplayerPublicNoteEvent(string senderPlayerId)
        {
            this.senderPlayerId = senderPlayerId;
        }
    }
}
