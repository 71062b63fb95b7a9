using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The client's version and build SKU.
    /// </summary>
    public static class Version
    {
        public static bool IsChinaSku { get; set; }

        public static string GetFullVersion()
        {
            return Application.version + (IsChinaSku ? "-cn" : string.Empty);
        }
    }
}
