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
}
