using UnityEngine;

namespace VRMeeting.Altatro.OmniInputCursor
{
    /// <summary>The caret shown at the end of an edit box's text while the user types into it.</summary>
    public class TextInputCursor : MonoBehaviour
    {
        [SerializeField] private GameObject cursor;

        public void EnableCursor(string text)
        {
            cursor.SetActive(true);
        }

        public void DisableCursor()
        {
            cursor.SetActive(false);
        }
    }
}
