/*
 * Lets the user drag a genie sub-menu by hand while a CameraRigTracker otherwise holds it in
 * place. Starting a drag pauses the tracker, detaches the target from its parent and sends a UI
 * drag-start event. Releasing it gives the tracker the dropped position and sends a drag-stop
 * event. ResetPosition places the menu at an offset from the headset.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;
using VRMeeting.Menu;

namespace VRMeeting.Menu
{
    public class GenieSubMenuMoveHandler : MonoBehaviour
    {
        [SerializeField] private Transform targetTransform;
        private FaceHmdDraggable faceHmdDraggable;
        private CameraRigTracker cameraRigTracker;
        void Awake()
        {
            // Both components must be on this same GameObject; the drag callbacks are wired in
            // Awake, so they are in place before any drag.
            faceHmdDraggable = this.GetComponent<FaceHmdDraggable>();
            cameraRigTracker = this.GetComponent<CameraRigTracker>();
            faceHmdDraggable.AddStartDraggingWithHandCb(this.OnStartDragging);
            faceHmdDraggable.AddEndDraggingWithHandCb(this.OnEndDragging);
        }

        private void OnStartDragging(object inHand)
        {
            // The tracker is paused so it does not move the object during the drag.
            cameraRigTracker.enabled = false;

            if (null != targetTransform)
            {
                // SetParent(null) keeps the world pose by default, so the menu stays where it is
                // but no longer follows its old parent.
                targetTransform.SetParent(null);
                //Trigger event start moving sub layer
                CommonComponent.EventBus.TriggerEvent(new UiStartDragEvent(targetTransform.gameObject, (Hand)inHand));
            }
        }

        private void OnEndDragging(object inHand)
        {
            if (null != targetTransform)
            {
                // The tracker takes the drop point as its new world position before it is
                // re-enabled.
                cameraRigTracker.SetWorldPosition(targetTransform.position);
            }
            cameraRigTracker.enabled = true;

            if (null != targetTransform)
            {
                CommonComponent.EventBus.TriggerEvent(new UiStopDragEvent(targetTransform.gameObject, (Hand)inHand));
            }
        }

        public void ResetPosition(Vector3 relativePosition)
        {
            faceHmdDraggable.ResetPosition(relativePosition);
            Vector3 headPosition =
                CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            // Example: head at (0, 1.6, 0) and offset (0, 0, 0.5) give a tracked position of (0,
            // 1.6, 0.5).
            cameraRigTracker.SetWorldPosition(headPosition + relativePosition);
        }

        public void OnCloseMenu()
        {
            faceHmdDraggable.OnDragEnd();
        }

        public void EnableCameraRigTracker(bool enable)
        {
            cameraRigTracker.enabled = enable;
        }
    }
}
