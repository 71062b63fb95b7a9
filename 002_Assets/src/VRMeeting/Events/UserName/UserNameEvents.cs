/*
 * The new name travels as a plain string; nothing here checks it for null or empty.
 */
namespace VRMeeting.Events.UserName
{
    /// <summary>The signed-in user's name changed.</summary>
    public class UpdateUserNameEvent
    {
        public readonly string userName;

        public UpdateUserNameEvent(string userName)
        {
            this.userName = userName;
        }
    }
}
