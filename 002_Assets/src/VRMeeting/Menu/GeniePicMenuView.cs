/*
 * Drives the control menu for a shared picture view in the same way as the PDF menu, but with only
 * back and share buttons, built through MenuUtil.CreateBtn with VRMeetingButton components. The
 * Create methods store the active and inactive callbacks that the Set*Active, Enable and Disable
 * methods later rebind, so they must run first. Other users' laser-pen cursors are mirrored onto
 * the display screen through the MirrorCursors dictionary. It keeps one cursor per pen instance
 * id, created on the first hit in this view's display group and destroyed along with the pen.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using VRMeeting.Events.LaserPen;

namespace VRMeeting.Menu
{
    public class GeniePicMenuView : PicMenuView
    {
        /// <summary>
        /// Tint written to each mirror cursor's "_Color" material property on creation.
        /// </summary>
        [SerializeField] private Color color = new Color32(255, 132, 0, 255);
        [SerializeField] private GameObject mirrorCursorPrefab = null;
        [SerializeField] private Transform controlPanelRoot = null;
        [SerializeField] private Transform topPanelRoot = null;
        [SerializeField] private Transform shareRoot = null;
        [SerializeField] private Transform backRoot = null;
        /// <summary>
        /// Bounds times lossy scale give the screen's world size for cursor placement.
        /// </summary>
        [SerializeField] private MeshFilter displayScreenMesh = null;

        [SerializeField] private Mesh shareBtnMesh;
        [SerializeField] private Mesh backBtnMesh;

        VRMeetingButtonController shareButtonController;
        VRMeetingButtonController backButtonController;

        private VRMeeting.UI.VRMeetingButton shareButton;
        private VRMeeting.UI.VRMeetingButton backButton;

        /// <summary>
        /// Cursor object per laser-pen instance id; may hold destroyed objects until
        /// HideAllMirrorCursor prunes them.
        /// </summary>
        private Dictionary<int, GameObject> MirrorCursors = new Dictionary<int, GameObject>();
	private string shareButtonHintKey = "STRING_BtnHint_Share";
        private string unshareButtonHintKey = "STRING_BtnHint_Unshare";
        private string backButtonHintKey = "STRING_BtnHint_Close";
        private UnityEngine.Events.UnityAction backBtnEvent;
        /// <summary>
        /// Callback bound to the back button by SetBackButtonActive(false), so a press while
        /// disabled can still be handled.
        /// </summary>
        private UnityEngine.Events.UnityAction btnInactiveEvent;

        private UnityEngine.Events.UnityAction shareEvent;
        private UnityEngine.Events.UnityAction unshareEvent;

        /// <summary>
        /// Group this view displays; cursor events from any other group only hide the pen's cursor.
        /// </summary>
        private readonly MirrorCursorDisplayGroup.DisplayGroupTag displayGroupTag;


        /// <summary>
        /// Stores both callbacks and builds the back button from the content template under
        /// backRoot, first wired to backBtnEvent with HandExit bounce.
        /// </summary>
        public void CreateBackBtn(
            UnityEngine.Events.UnityAction backBtnEvent,
            UnityEngine.Events.UnityAction btnInactiveEvent)
        {
            this.backBtnEvent = backBtnEvent;
            this.btnInactiveEvent = btnInactiveEvent;
            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtnTemplatePrefab, backBtnEvent, backRoot, backBtnMesh, BtnBounceType.HandExit, this.backButtonHintKey, out backButtonController, out backButton);
        }

        /// <summary>
        /// The share button starts bound to shareEvent and uses Callback bounce, unlike the back
        /// button.
        /// </summary>
        public void CreateShareBtn(
            UnityEngine.Events.UnityAction shareEvent,
            UnityEngine.Events.UnityAction unShareEvent)
        {
            this.shareEvent = shareEvent;
            this.unshareEvent = unShareEvent;
            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtnTemplatePrefab, shareEvent, shareRoot, shareBtnMesh, BtnBounceType.Callback, this.shareButtonHintKey, out shareButtonController, out shareButton);
        }

        /// <summary>
        /// Swaps between shareEvent with the share hint and unshareEvent with the unshare hint. The
        /// controller is read directly, so CreateShareBtn must have run first. The state changes
        /// only when shouldSetBtnStateManually is true, becoming Normal when active and Active
        /// otherwise.
        /// </summary>
        public void SetShareButtonActive(bool active, bool shouldSetBtnStateManually = false)
        {
            this.shareButton.OnPressedEvent.RemoveAllListeners();
            this.shareButton.OnPressedEvent.AddListener(active ? shareEvent : unshareEvent);
            shareButtonController.GetComponent<GenieButtonMenuView>().HintKey = active ? shareButtonHintKey : unshareButtonHintKey;
            if (shouldSetBtnStateManually) shareButtonController.SetBtnState(active ? BtnState.Normal : BtnState.Active);
        }

        /// <summary>
        /// Only the back button is disabled while waiting; the share button is left as it is.
        /// </summary>
        public void OnWaitForRequest()
        {
            SetBackButtonActive(false);
        }


        /// <summary>
        /// Returns early unless the button is Disabled, so a Normal or Active share button keeps
        /// its binding.
        /// </summary>
        public void EnableShareBtn()
        {
            Debug.Log("[GeniePicMenuView][EnableShareBtn] shareButtonController.BtnState : " + shareButtonController.BtnState);
            if (shareButtonController.BtnState != BtnState.Disabled) return;
            shareButton.OnPressedEvent.RemoveAllListeners();
            shareButton.OnPressedEvent.AddListener(shareEvent);
            shareButtonController.SetBtnState(BtnState.Normal);
        }

        /// <summary>
        /// Removes every listener, so presses do nothing until EnableShareBtn or
        /// SetShareButtonActive binds one again.
        /// </summary>
        public void DisableShareBtn()
        {
            Debug.Log("[GeniePicMenuView][DisableShareBtn]");
            shareButton.OnPressedEvent.RemoveAllListeners();
            shareButtonController.SetBtnState(BtnState.Disabled);
        }

        /// <summary>
        /// Clears listeners so toggling never stacks both callbacks; the disabled button still
        /// carries btnInactiveEvent.
        /// </summary>
        public void SetBackButtonActive(bool active)
        {
            this.backButton.OnPressedEvent.RemoveAllListeners();

            if (active)
            {
                this.backButton.OnPressedEvent.AddListener(backBtnEvent);
                this.backButtonController.SetBtnState(BtnState.Normal);
            }
            else
            {
                this.backButton.OnPressedEvent.AddListener(btnInactiveEvent);
                this.backButtonController.SetBtnState(BtnState.Disabled);
            }
        }

        /// <summary>
        /// Instantiates the large panel prefabs into the control and top panel roots.
        /// </summary>
        private void Awake()
        {
            Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.PanelPrefabsCategory.panelHologramLPrefab, this.controlPanelRoot, false);
            Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.PanelPrefabsCategory.panelLPrefab, this.topPanelRoot, false);
        }

        /// <summary>
        /// Starts inactive so it can be placed before being shown; Add throws on a duplicate id, so
        /// it is only called after a failed lookup.
        /// </summary>
        private GameObject CreateMirrorCursor(int guid, string userName)
        {
            GameObject instantiatedCursor = Instantiate(this.mirrorCursorPrefab);
            instantiatedCursor.transform.SetParent(this.transform);
            instantiatedCursor.GetComponent<Renderer>().material.SetColor("_Color", this.color);
            instantiatedCursor.SetActive(false);
            this.MirrorCursors.Add(guid, instantiatedCursor);
            instantiatedCursor.GetComponent<MirrorCursorController>().SetUserName(userName);
            return instantiatedCursor;
        }

        /// <summary>
        /// The entry is removed even when the object was already destroyed, freeing the id for a
        /// new cursor.
        /// </summary>
        public void OnLaserPenDestroy(DestroyMirrorCursorEvent theEvent)
        {
            GameObject cursor = null;
            if (this.MirrorCursors.TryGetValue(theEvent.laserPenInstanceId, out cursor))
            {
                if (cursor != null)
                {
                    Destroy(cursor);
                }
                this.MirrorCursors.Remove(theEvent.laserPenInstanceId);
            }
        }

        /// <summary>
        /// A miss, or another group's event, hides the existing cursor and returns. Otherwise the
        /// cursor is fetched or created, placed and shown.
        /// </summary>
        public void OnMirrorLaserPenCursorEvent(MirrorLaserPenCursorEvent theEvent)
        {
            GameObject cursor = null;
            if (!theEvent.isHit)
            {
                if (this.MirrorCursors.TryGetValue(theEvent.laserPenInstanceId, out cursor))
                {
                    cursor.SetActive(false);
                }
                return;
            }

            if (this.displayScreen.gameObject == null)
            {
                return;
            }

            if (theEvent.mirrorCursorGroup != this.displayGroupTag)
            {
                if (this.MirrorCursors.TryGetValue(theEvent.laserPenInstanceId, out cursor)) cursor.SetActive(false);
                return;
            }

            if (!this.MirrorCursors.TryGetValue(theEvent.laserPenInstanceId, out cursor))
            {
                // Cursor not found, create a new one
                cursor = this.CreateMirrorCursor(theEvent.laserPenInstanceId, theEvent.userName);
            }

            Vector3 scale = new Vector3(
                this.displayScreenMesh.mesh.bounds.size.x * this.displayScreenMesh.gameObject.transform.lossyScale.x,
                this.displayScreenMesh.mesh.bounds.size.y * this.displayScreenMesh.gameObject.transform.lossyScale.y,
                this.displayScreenMesh.mesh.bounds.size.z * this.displayScreenMesh.gameObject.transform.lossyScale.z);

            // Centre-relative offset: texcoord (0.25, 0.5) with scale.x 2 puts the cursor 0.5
            // units along -right, then 0.01 units along -forward, off the surface.
            cursor.transform.position = this.displayScreen.gameObject.transform.position +
                (theEvent.texcoord.x - 0.5f) * scale.x * this.displayScreen.gameObject.transform.right +
                (theEvent.texcoord.y - 0.5f) * scale.y * this.displayScreen.gameObject.transform.up -
                this.displayScreen.gameObject.transform.forward * 0.01f;

            if (theEvent.isHit)
            {
                cursor.SetActive(true);
            }
        }

        /// <summary>
        /// Walks a copy so destroyed entries can be removed during the loop; live cursors are
        /// hidden, not removed.
        /// </summary>
        public void HideAllMirrorCursor()
        {
            foreach (KeyValuePair<int, GameObject> item in new List<KeyValuePair<int, GameObject>>(this.MirrorCursors))
            {
                if (item.Value == null)
                {
                    this.MirrorCursors.Remove(item.Key);
                    continue;
                }
                item.Value.SetActive(false);
            }
        }

    }
}
