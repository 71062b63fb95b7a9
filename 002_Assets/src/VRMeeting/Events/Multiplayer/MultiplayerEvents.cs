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

    /// <summary>A user's name changed in the room.</summary>
    public class VRMeetingMultiplayerUpdateUserNameEvent
    {
        public readonly string senderPlayerId;
        public readonly string userName;

        public VRMeetingMultiplayerUpdateUserNameEvent(string senderPlayerId, string userName)
        {
            this.senderPlayerId = senderPlayerId;
            this.userName = userName;
        }
    }

    /// <summary>The room's permanent-window status (FileRoomData.permanentPublicWindows) changed.</summary>
    public class VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent
    {
    }

    /// <summary>A content-window message from a room member (publish, scale, transform, request control): the message's code and content.</summary>
    public class VRMeetingMultiplayerNORVATECContentWindowEvent
    {
        public readonly VRMeeting.Multiplayer.VRMeetingMultiplayerManager.MessageCode code;
        public readonly string senderPlayerId;
        public readonly object[] content;

        public VRMeetingMultiplayerNORVATECContentWindowEvent(VRMeeting.Multiplayer.VRMeetingMultiplayerManager.MessageCode code, string senderPlayerId, object[] content)
        {
            this.code = code;
            this.senderPlayerId = senderPlayerId;
            this.content = content;
        }
    }
}
