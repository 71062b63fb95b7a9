/*
 * Core user contracts: IIri supplies the identifier that many contracts in these files inherit,
 * IUser adds names, and Operation tags notifications with the kind of change.
 */
namespace FriendGraph
{
    public interface IIri
    {
        string Iri { get; }
    }
    
    public interface IUser : INickName, IIri
    {
        string Name { get; }
        string PreferredUsername { get; }
    }

    public interface INickName
    {
        string NickName { set; get; }
    }

    public interface IUserLocation
    {
        string Name { get; }
        string Url { get; }
        string Service { get; }
    }

    /// <summary>
    /// Values are implicit, ADD through LEAVE as 0 to 4, so default(Operation) is ADD.
    /// </summary>
    public enum Operation
    {
        ADD,
        REMOVE,
        PATCH,
        JOIN,
        LEAVE,
    }
    public interface IOperationNotification
    {
        Operation Operation { get; }
    }

    public interface IReadStatus : IIri
    {
        int UnreadCount { get; }
    }
}
