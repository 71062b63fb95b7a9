using UnityEngine;

namespace VRMeeting
{
    /// <summary>The 2D (viewer mode) menus: the platform whose layout they take, and the root that holds them.</summary>
    public class VRMeeting2DMenuManager : MonoBehaviour
    {
        public static VRMeeting2DMenuManager instance;

        public static ViewerModeUiPlatform UiPlatform { get; set; } = ViewerModeUiPlatform.PC;

        private void Awake()
        {
            instance = this;
        }
    }
}
