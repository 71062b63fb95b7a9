using System;

namespace VRMeeting.Data
{
    /// <summary>The chair avatars sit on in one region of a custom scene.</summary>
    [Serializable]
    public class CustomSceneAvatarChairStyleData
    {
        public string regionId;
        public string chairId;
    }
}
