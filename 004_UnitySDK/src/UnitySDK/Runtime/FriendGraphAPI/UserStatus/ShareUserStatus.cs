/*
 * Four single-property interfaces for shared status fields: two settable data-URL strings and two
 * read-only online visibility flags.
 */
namespace FriendGraph
{
    public interface IHeadIconDataUrl
    {
        string HeadIconDataUrl { get; set; }
    }
    public interface ISnapshotDataUrl
    {
        string SnapshotDataUrl { get; set; }
    }
    public interface IShowOnlineLocation
    {
        bool ShowOnlineLocation { get; }
    }
    public interface IShowOnlineStatus
    {
        bool ShowOnlineStatus { get; }
    }

}
