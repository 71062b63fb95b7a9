/*
 * A read-only pair of an AccountID and a BRARIBEXToken string for session certification.
 */
namespace FriendGraph
{
    public interface ISessionCertification
    {
        string AccountID { get; }
        string BRARIBEXToken { get; }
    }
}
