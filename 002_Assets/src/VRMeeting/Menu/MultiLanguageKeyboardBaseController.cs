using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Base of the multi-language keyboards: the kinds of key press they report.
    /// </summary>
    public class MultiLanguageKeyboardBaseController : MonoBehaviour
    {
        public enum KeyType
        {
            CHAR,
            OUTPUT,
            BACKSPACE,
            ENTER,
        }
    }
}
