using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// A room of the organisation: a container space (a building) or a space in one (persistent, dynamic) and its building,
    /// its version and scene, its codes, and the deep link and bulletin tag that a custom scene's portals and bulletins name
    /// it by.
    /// </summary>
    [Serializable]
    public class OrgMeetingAndTypeModel
    {
        public string name;

        public string roomId;

        public string roomToken;

        public string orgId;

        public string orgMeetingType;

        /// <summary>The room token of the building a space belongs to.</summary>
        public string belongToContainer;

        public string versionInfo;

        public string customScene;

        public string hostCode;

        public string partCode;

        public string deepLink;

        public string bulletinTag;
    }
}
