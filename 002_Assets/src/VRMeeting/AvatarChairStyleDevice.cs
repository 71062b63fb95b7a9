using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting
{
    /// <summary>The chair avatars sit on, by region of the room.</summary>
    public class AvatarChairStyleDevice : MonoBehaviour
    {
        [SerializeField] private List<CustomSceneAvatarChairStyleData> chairStyles = new List<CustomSceneAvatarChairStyleData>();

        public void AddChairStyle(CustomSceneAvatarChairStyleData[] styles)
        {
            chairStyles.AddRange(styles);
        }
    }
}
