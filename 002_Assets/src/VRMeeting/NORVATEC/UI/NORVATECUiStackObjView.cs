/*
 * Holds serialized references to the parts of a stacked panel or window, with setters that switch
 * those parts and getters that hand them out. Every setter null-checks its part first, so a prefab
 * without a focus frame, blocker, circle, button, collider or camera is simply left alone. The
 * getters return the field as it is, which may be null.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NORVATEC.UI
{
    /// <summary>
    /// The view of a panel or window that the NORVATEC UI stack holds: its focus frame, the blocker shown while it waits,
    /// the background button that focuses it, and the parts a mirror or viewer-mode camera uses.
    /// </summary>
    public class NORVATECUiStackObjView : MonoBehaviour
    {
        [SerializeField]
        private GameObject focusFrame;
        [SerializeField]
        private GameObject blocker;
        [SerializeField]
        private GameObject blockerLoadingCircle;
        [SerializeField]
        private InteractButton bgInteractBtn;
        [SerializeField]
        private Collider laserPenCollider;
        [SerializeField]
        private Transform viewerModeCamPivot;
        [SerializeField]
        private Camera mirrorCamera;
        [SerializeField]
        private GameObject curvedBg;

        public void SetFocusFrameActive(bool inActive)
        {
            if (null != focusFrame)
            {
                focusFrame.SetActive(inActive);
            }
        }

        /// <summary>
        /// Does the same as SetFocusFrameActive; both names end in the one setter.
        /// </summary>
        public void ShowFocusFrame(bool inShow)
        {
            SetFocusFrameActive(inShow);
        }

        /// <summary>
        /// The loading circle shows only when the blocker is on and the circle is asked for. For
        /// example, (true, false) shows the blocker alone, and (false, true) hides both. The circle
        /// is set even when no blocker is assigned.
        /// </summary>
        public void SetBlockerActive(bool inActive, bool inWithLoadingCircle)
        {
            if (null != blocker)
            {
                blocker.SetActive(inActive);
            }
            if (null != blockerLoadingCircle)
            {
                blockerLoadingCircle.SetActive(inActive && inWithLoadingCircle);
            }
        }

        public void EnableBgInteractBtn(bool inEnable)
        {
            if (null != bgInteractBtn)
            {
                bgInteractBtn.SetBtnEnable(inEnable);
            }
        }

        /// <summary>
        /// Only the collider component is switched; its GameObject stays active.
        /// </summary>
        public void SetLaserPenColliderActive(bool inActive)
        {
            if (null != laserPenCollider)
            {
                laserPenCollider.enabled = inActive;
            }
        }

        /// <summary>
        /// Returns null when no pivot is assigned, so callers must check.
        /// </summary>
        public Transform GetViewerModeCamPivot()
        {
            return viewerModeCamPivot;
        }

        public Camera GetMirrorCamera()
        {
            return mirrorCamera;
        }

        /// <summary>
        /// The mirror camera is switched through its GameObject, not through Camera.enabled.
        /// </summary>
        public void SetMirrorCameraActive(bool inActive)
        {
            if (null != mirrorCamera)
            {
                mirrorCamera.gameObject.SetActive(inActive);
            }
        }

        /// <summary>
        /// Returns null when no curved background is assigned.
        /// </summary>
        public GameObject GetCurvedBgGameObject()
        {
            return curvedBg;
        }
    }
}
