/*
 * Extends IUserRelationship with ISnapshotDataUrl and declares no members.
 */
namespace FriendGraph
{
    public interface IUserProfile : IUserRelationship, ISnapshotDataUrl
    {
    }
}
