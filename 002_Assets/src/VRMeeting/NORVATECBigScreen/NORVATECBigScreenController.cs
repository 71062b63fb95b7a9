using UnityEngine;

namespace VRMeeting.NORVATECBigScreen
{
    /// <summary>A big screen of the room that windows are cast to; the room's screens are numbered from 0.</summary>
    public class NORVATECBigScreenController : MonoBehaviour
    {
        [SerializeField] private int screenIndex;

        public int ScreenIndex
        {
            get { return screenIndex; }
        }

        public void SetScreenIndex(int index)
        {
            screenIndex = index;
        }
    }
}
