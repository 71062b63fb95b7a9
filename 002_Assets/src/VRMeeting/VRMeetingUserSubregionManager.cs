using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The room's subregions that the user stands in: which are cast-screen (presentation) regions and which spatial-voice
    /// (garden) regions, as the room's scene sets them, and the region the user is in.
    /// </summary>
    public class VRMeetingUserSubregionManager : MonoBehaviour
    {
        public static VRMeetingUserSubregionManager instance;

        [SerializeField]
        private List<string> castScreenRegionIds = new List<string>();

        [SerializeField]
        private List<string> spatialVoiceRegionIds = new List<string>();

        public string CurrentSelfRegion { get; set; } = string.Empty;

        private void Awake()
        {
            instance = this;
        }

        public bool IsCastScreenRegion(string regionId)
        {
            return castScreenRegionIds.Contains(regionId);
        }

        public bool IsSpatialVoiceRegion(string regionId)
        {
            return spatialVoiceRegionIds.Contains(regionId);
        }
    }
}
