namespace FriendGraph
{
    /// <summary>
    /// What a heartbeat answers: the user's online status as the server now holds it.
    /// </summary>
    public interface IUserHeartBeatStatus : IIri, IOnlineStatus
    {
    }
}
