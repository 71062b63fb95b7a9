using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// A meeting (room) of an organisation and its type: a container (a building), or a space that belongs to one.
    /// </summary>
    [Serializable]
    public class OrgMeetingAndTypeModel
    {
        public string roomId;

        public string roomToken;

        public string name;

        public string orgId;

        public string orgMeetingType;

        /// <summary>The room token of the building the space belongs to.</summary>
        public string belongToContainer;

        /// <summary>The custom scene (or UGC id) of the room, whose preview image stands for it.</summary>
        public string customScene;
    }
}
