using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The user's app settings as kept in PlayerPrefs.
    /// </summary>
    public static class NORVATECSettingsUtils
    {
        private const string ForceIgnoreChinaServerLocationConfigKey = "ForceIgnoreChinaServerLocationConfig";

        /// <summary>Set: the OMC host of ServerLocationConfig.txt is not used (the built-in host is).</summary>
        public static bool ForceIgnoreChinaServerLocationConfig
        {
            get { return PlayerPrefs.GetInt(ForceIgnoreChinaServerLocationConfigKey, 0) == 1; }
        }
    }
}
