using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// A menu button that keeps a state (normal, clicked, disabled) and reacts to a hand's press.
    /// </summary>
    public class ContentButtonController : MonoBehaviour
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

        public virtual void OnButtonPressed(Hand hand, InputInfo info)
        {
        }
    }
}
