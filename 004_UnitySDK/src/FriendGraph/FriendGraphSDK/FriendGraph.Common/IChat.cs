namespace FriendGraph
{
    /// <summary>
    /// Shared shape of a chat. T fixes the user type of the members exposed through Member.
    /// </summary>
    public interface IChatBase<T> where T : IUser
    {
        IDatas<T> Member { get;  }

        string Name { get; }

        INote Note { get; }

        string Summary { get; }

        string Type { get; }

        /// <summary>
        /// public friend use actorIri to sync.
        /// The groupChat or vush room private friend use rootIri to sync.
        /// </summary>
        string TargetIri { get; }

        IReadStatus ReadStatus { get; }
    }
}
