using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.UI
{
    /// <summary>The vertical scroll bar of a list: moves it (1 is the top), which scrolls the list and tells the bar's listeners.</summary>
    public class NORVATECVertScrollBarHelper : MonoBehaviour
    {
        [SerializeField] private Scrollbar scrollbar;

        public void SetScrollValue(float value)
        {
            scrollbar.value = value;
        }
    }
}
