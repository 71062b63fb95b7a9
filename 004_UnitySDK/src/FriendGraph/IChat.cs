/*
 * Closes IChatBase over IUserRelationship as its type argument and adds nothing.
 */
namespace FriendGraph
{
    public interface IChat : IChatBase<IUserRelationship>
    {
    }
}
