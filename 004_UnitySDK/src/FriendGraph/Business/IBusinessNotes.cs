/*
 * Pairs IDatas over IBusinessNote with IDataRange, adding no members of its own.
 */
namespace FriendGraph.Business
{
    public interface IBusinessNotes : IDatas<IBusinessNote>, IDataRange
    {
    }
}
