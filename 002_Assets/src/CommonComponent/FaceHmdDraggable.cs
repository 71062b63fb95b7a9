/*
 * Drags a target with a controller while a pointer holds it. OnPointerDown records the offset
 * between the target and the controller and starts the drag. Update then keeps that offset each
 * frame and turns the target's forward axis along the line from the head object to the target.
 * OnPointerUp, or an outside OnDragEnd call, stops the drag. The start and end callbacks receive
 * the dragging hand as an object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CommonComponent
{
    /// <summary>
    /// Lets a hand drag its target: grabbed by a pointer press, the target follows the hand's controller, facing the
    /// headset, until released. The start and end callbacks are handed the dragging hand.
    /// </summary>
    public class FaceHmdDraggable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private Transform target;

        private Callback<object> startDraggingWithHandCb;

        private Callback<object> endDraggingWithHandCb;

        private bool isDragging;

        private Hand draggingHand;

        private Vector3 grabOffset;

        public void AddStartDraggingWithHandCb(Callback<object> callback)
        {
            startDraggingWithHandCb += callback;
        }

        public void AddEndDraggingWithHandCb(Callback<object> callback)
        {
            endDraggingWithHandCb += callback;
        }

        public void ResetPosition(Vector3 relativePosition)
        {
            target.position = VRSystem.instance.HmdManager.CameraHeadObj.transform.position + relativePosition;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            isDragging = true;
            // The drag uses the right controller whatever pointer pressed.
            draggingHand = Hand.RIGHT;
            // The offset is taken after draggingHand is set, because HandPosition reads it;
            // keeping the offset stops the target jumping onto the controller. For example, a
            // target at (0,1,2) and a hand at (0,1,1) give an offset of (0,0,1).
            grabOffset = target.position - HandPosition();
            if (null != startDraggingWithHandCb)
            {
                startDraggingWithHandCb(draggingHand);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnDragEnd();
        }

        public void OnDragEnd()
        {
            // This guard turns a second end, such as a pointer-up after an outside OnDragEnd, into
            // a no-op, so the end callbacks run once per drag.
            if (!isDragging)
            {
                return;
            }
            isDragging = false;
            if (null != endDraggingWithHandCb)
            {
                endDraggingWithHandCb(draggingHand);
            }
        }

        private void Update()
        {
            if (!isDragging)
            {
                return;
            }
            target.position = HandPosition() + grabOffset;
            Vector3 awayFromHmd = target.position - VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            // Vector3.up keeps the target upright while it yaws and pitches to face outward from
            // the head.
            target.rotation = Quaternion.LookRotation(awayFromHmd, Vector3.up);
        }

        private Vector3 HandPosition()
        {
            // Any value other than Left, that is RIGHT, selects the right controller.
            ControllerManager controller = draggingHand == Hand.Left ? VRSystem.instance.LeftControllerManager : VRSystem.instance.RightControllerManager;
            return controller.transform.position;
        }
    }
}
