using VRMeeting.Users;

namespace VRMeeting.Events.Multiplayer
{
    public class ConnectedToServerEvent
    {
        public readonly int serverId;

        public ConnectedToServerEvent(int serverId)
        {
            this.serverId = serverId;
        }
    }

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

    public class VRMeetingMultiplayerScreenCloseEvent
    {
    }

    public class VRMeetingMultiplayerClosePptEvent
    {
        public readonly string senderPlayerId;

        public VRMeetingMultiplayerClosePptEvent(string senderPlayerId)
        {
            this.senderPlayerId = senderPlayerId;
        }
    }

    public class VRMeetingMultiplayerCloseMovEvent
    {
        public readonly string senderPlayerId;

        public VRMeetingMultiplayerCloseMovEvent(string senderPlayerId)
        {
            this.senderPlayerId = senderPlayerId;
        }
    }

    public class VRMeetingMultiplayerClosePicEvent
    {
        public readonly string senderPlayerId;

        public VRMeetingMultiplayerClosePicEvent(string senderPlayerId)
        {
            this.senderPlayerId = senderPlayerId;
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
