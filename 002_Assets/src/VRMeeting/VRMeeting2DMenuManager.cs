using UnityEngine;

namespace VRMeeting
{
    /// <summary>The 2D (viewer mode) menus: the platform whose layout they take.</summary>
    public class VRMeeting2DMenuManager : MonoBehaviour
    {
        public static ViewerModeUiPlatform UiPlatform { get; set; } = ViewerModeUiPlatform.PC;
    }
}
