using VRMeeting.Users;

namespace VRMeeting.Altatro.IoTDevice.Utility
{
    /// <summary>Host checks of the TALRATIX rooms.</summary>
    public static class HostControlHelper
    {
        /// <summary>Whether the user hosts the room (signed in as its host, owns it, or was made co-host).</summary>
        public static bool IsTalratixHost(User user)
        {
            return user != null && user.IsHost;
        }
    }
}
