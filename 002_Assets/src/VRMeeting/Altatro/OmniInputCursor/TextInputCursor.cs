using UnityEngine;

namespace VRMeeting.Altatro.OmniInputCursor
{
    /// <summary>
    /// The blinking cursor of a text input, shown after the text being entered.
    /// </summary>
    public class TextInputCursor : MonoBehaviour
    {
        public void EnableCursor(string text)
        {
            gameObject.SetActive(true);
        }

        public void DisableCursor()
        {
            gameObject.SetActive(false);
        }
    }
}
