using TMPro;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The cursor that mirrors another user's laser pen on a shared screen, labelled with the user's name.
    /// </summary>
    public class MirrorCursorController : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text userNameText;

        /// <summary>
        /// Sets the label shown with the cursor. userNameText must be assigned in the Inspector.
        /// </summary>
        public void SetUserName(string userName)
        {
            userNameText.text = userName;
        }
    }
}
