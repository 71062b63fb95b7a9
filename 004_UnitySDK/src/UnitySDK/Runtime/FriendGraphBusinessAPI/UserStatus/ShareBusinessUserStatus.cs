/*
 * Read-only Title and Email strings, combined into IBusinessUserStatus.
 */
namespace FriendGraph.Business
{
    public interface IEmail
    {
        string Title { get; }
        string Email { get; }
    }
}
