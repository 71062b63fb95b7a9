/*
 * Small settings contracts: two settable flags, and a user identity extended with a read-only
 * UploadAccept flag.
 */
namespace FriendGraph
{
    public interface IMessageNotification
    {
        bool MessageNotification { get; set; }
    }

    public interface IListFriend
    {
        bool ListFriend { get; set; }
    }
    
    public interface IUserUploadSetting : IUser, INickName, IIri
    {
        bool UploadAccept { get; }
    }
}
