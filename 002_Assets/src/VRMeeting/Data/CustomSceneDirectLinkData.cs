using System;

namespace VRMeeting.Data
{
    /// <summary>What a custom scene's direct-link button opens: a web address (Uri) or an app (intentPackage).</summary>
    [Serializable]
    public class CustomSceneDirectLinkData
    {
        public int index;
        public string Uri;
        public string intentPackage;
    }
}
