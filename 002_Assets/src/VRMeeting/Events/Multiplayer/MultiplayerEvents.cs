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

    /// <summary>The local player joined a room.</summary>
    public class PlayerJoinedRoomEvent
    {
    }

    /// <summary>The local player joined the room again after losing it.</summary>
    public class PlayerReJoinedRoomEvent
    {
    }

    /// <summary>Another player joined the room.</summary>
    public class OtherPlayerJoinedRoomEvent
    {
    }

    /// <summary>Another player left the room.</summary>
    public class OtherPlayerLeftRoomEvent
    {
    }
}
