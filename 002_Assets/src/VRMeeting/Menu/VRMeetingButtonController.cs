using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// A menu button's state (normal, clicked, disabled...) and how it bounces back after a press.
    /// </summary>
    public class VRMeetingButtonController : MonoBehaviour
    {
        [SerializeField]
        protected BtnState btnState = BtnState.Normal;

        [SerializeField]
        protected BtnBounceType btnBounceType = BtnBounceType.HandExit;

        public BtnState BtnState
        {
            get { return btnState; }
        }

        public BtnBounceType BtnBounceType
        {
            get { return btnBounceType; }
            set { btnBounceType = value; }
        }

        public virtual void SetBtnState(BtnState state)
        {
            btnState = state;
        }
    }
}
