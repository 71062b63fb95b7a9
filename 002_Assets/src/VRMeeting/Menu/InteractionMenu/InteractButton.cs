/*
 * A pointer-driven button that keeps an enabled flag and a visual state. It raises a down event on
 * press, a per-frame event while held, and an up event on click. Unity's event system calls the
 * pointer handlers: pointer down sets Pressed and starts the held flag that Update checks each
 * frame, and pointer up clears it. A click fires only when the button is enabled and its collider,
 * if one is set, is turned on.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace VRMeeting.Menu.InteractionMenu
{
    /// <summary>
    /// The app's UI button: pressed by a pointer (a hand's ray or the desktop mouse), enabled or disabled,
    /// with a hint shown while it is disabled; OnPressingEvent runs every frame while it is held down.
    /// </summary>
    public class InteractButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [SerializeField]
        private bool isEnable = true;

        [SerializeField]
        private BtnState btnState = BtnState.Normal;

        [SerializeField]
        private Collider btnCollider;

        [SerializeField]
        private string hintTextWhenDisabled = string.Empty;

        public UnityEvent OnPressedUpEvent = new UnityEvent();

        public UnityEvent OnPressedDownEvent = new UnityEvent();

        public UnityEvent OnPressingEvent = new UnityEvent();

        private bool isPressing;

        public bool IsEnable
        {
            get { return isEnable; }
        }

        public void SetBtnEnable(bool enable)
        {
            isEnable = enable;
            // Enabling always resets the state to Normal, so any forced Pressed look is lost.
            btnState = enable ? BtnState.Normal : BtnState.Disabled;
        }

        public void SetHintTextWhenDisabled(string hintText)
        {
            hintTextWhenDisabled = hintText;
        }

        public void ForceBtnStateToPressed(bool pressed)
        {
            // A disabled button keeps its Disabled state, because this method and SetBtnToNormal
            // change nothing while it is disabled.
            if (isEnable)
            {
                btnState = pressed ? BtnState.Pressed : BtnState.Normal;
            }
        }

        public void SetBtnToNormal()
        {
            if (isEnable)
            {
                btnState = BtnState.Normal;
            }
        }

        public void SetColliderEnable(bool enable)
        {
            if (btnCollider != null)
            {
                btnCollider.enabled = enable;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (isEnable)
            {
                btnState = BtnState.Pressed;
                isPressing = true;
                OnPressedDownEvent.Invoke();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Cleared even for a disabled button, so a release always ends the per-frame event.
            isPressing = false;
            SetBtnToNormal();
        }

        private void Update()
        {
            if (isPressing)
            {
                OnPressingEvent.Invoke();
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isEnable)
            {
                // A click on a disabled button only logs its hint text, and no event fires.
                Debug.Log("[InteractButton][OnPointerClick] " + name + " is disabled: " + hintTextWhenDisabled);
                return;
            }
            // A turned-off collider also blocks the click.
            if (btnCollider != null && !btnCollider.enabled)
            {
                return;
            }
            OnPressedUpEvent.Invoke();
        }
    }
}
