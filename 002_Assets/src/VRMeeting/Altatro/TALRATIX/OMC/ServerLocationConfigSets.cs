using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// ServerLocationConfig.txt of StreamingAssets: the server sets by location and the location in use.
    /// </summary>
    [Serializable]
    public class ServerLocationConfigSets
    {
        public string active;

        public ServerSet[] serverSets;

        /// <summary>The servers of one location: the OMC admin console's API base URL.</summary>
        [Serializable]
        public class ServerSet
        {
            public string location;

            public string omcUrl;
        }
    }
}
