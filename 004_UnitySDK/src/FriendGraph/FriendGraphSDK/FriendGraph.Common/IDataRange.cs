/*
 * Paging shape: IDataRange adds From and Size to IDatasTotal's Total count.
 */
namespace FriendGraph
{
    public interface IDataRange : IDatasTotal
    {
        int From { get; }
        int Size { get; }
    }

    public interface IDatasTotal
    {
        int Total { get; }
    }
}
