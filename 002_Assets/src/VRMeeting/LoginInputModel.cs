using System;

namespace VRMeeting
{
    /// <summary>
    /// What the login screen sends to sign in: the user, the room and the room's password.
    /// </summary>
    [Serializable]
    public class LoginInputModel
    {
        public string userName;

        public string roomId;

        public string password;
    }
}
