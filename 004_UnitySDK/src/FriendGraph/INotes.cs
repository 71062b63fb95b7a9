/*
 * Joins IDatas over INote with IDataRange and declares no members.
 */
namespace FriendGraph
{
    public interface INotes : IDatas<INote>, IDataRange
    {
    }
}
