/*
 * Drives the control menu for a shared PDF view. It builds back, share, previous-page and
 * next-page buttons from a common template, switches their press callbacks and visual state, shows
 * the page counter, and mirrors other users' laser-pen cursors onto the display screen. Each
 * Create*Btn call stores the active and inactive callbacks it is given. It must run before the
 * matching Set*Active method, which rebinds the button to one of those stored callbacks. Cursor
 * events arrive keyed by laser-pen instance id, and the MirrorCursors dictionary holds one cursor
 * object per id, created on the first hit in this view's group and removed when the pen is
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Photon.Pun;
using VRMeeting.Events.LaserPen;

namespace VRMeeting.Menu
{
    public class GeniePdfMenuView : PdfMenuView
    {
        [SerializeField] GameObject loadingCircle = null;
        /// <summary>
        /// Tint written to the "_Color" property of each mirror cursor's material when that cursor
        /// is created.
        /// </summary>
        [SerializeField] private Color color = new Color32(255, 132, 0, 255);
        [SerializeField] private GameObject mirrorCursorPrefab = null;
        /// <summary>
        /// Parent transforms: the two panel roots receive panel prefabs in Awake, and each button
        /// root receives one instantiated button template in CreateBtn.
        /// </summary>
        [SerializeField] private Transform controlPanelRoot = null;
        [SerializeField] private Transform topPanelRoot = null;
        [SerializeField] private Transform prevPageRoot = null;
        [SerializeField] private Transform nextPageRoot = null;
        [SerializeField] private Transform shareRoot = null;
        [SerializeField] private Transform backRoot = null;
        /// <summary>
        /// Its mesh bounds, multiplied by the object's lossy scale, give the screen's world-space
        /// size used to place mirror cursors.
        /// </summary>
        [SerializeField] private MeshFilter displayScreenMesh = null;
        [SerializeField] private Mesh prevPageBtnMesh;
        [SerializeField] private Mesh nextPageBtnMesh;

        [SerializeField] private Mesh shareBtnMesh;
        [SerializeField] private Mesh backBtnMesh;

        [SerializeField] private TextMeshPro pageText;

        /// <summary>
        /// Controllers and buttons are assigned only by the Create*Btn methods, so the methods that
        /// rebind or restyle a button need the matching Create call to have run first.
        /// </summary>
        ContentButtonController prevPageButtonController;
        ContentButtonController nextPageButtonController;
        ContentButtonController shareButtonController;
        ContentButtonController backButtonController;

        /// <summary>
        /// Maps a laser pen's instance id to its cursor object; entries can end up holding
        /// destroyed objects, which HideAllMirrorCursor prunes.
        /// </summary>
        private Dictionary<int, GameObject> MirrorCursors = new Dictionary<int, GameObject>();
        /// <summary>
        /// Callbacks kept from the Create*Btn calls so the Set*Active methods can swap each button
        /// between its active and inactive callback.
        /// </summary>
        private UnityEngine.Events.UnityAction backBtnEvent;
        private UnityEngine.Events.UnityAction backBtnInactiveEvent;

        private UnityEngine.Events.UnityAction shareEvent;
        private UnityEngine.Events.UnityAction unshareEvent;

        private UnityEngine.Events.UnityAction prevPageEvent;
        private UnityEngine.Events.UnityAction prevPageInactiveEvent;

        private UnityEngine.Events.UnityAction nextPageEvent;
        private UnityEngine.Events.UnityAction nextPageInactiveEvent;


        private VRMeeting.UI.GenieVRButton shareButton;
        private VRMeeting.UI.GenieVRButton nextPageButton;
        private VRMeeting.UI.GenieVRButton prevPageButton;
        private VRMeeting.UI.GenieVRButton backButton;
        /// <summary>
        /// Group this view displays; cursor events tagged with any other group hide the pen's
        /// cursor here instead of moving it.
        /// </summary>
        private readonly MirrorCursorDisplayGroup.DisplayGroupTag displayGroupTag;

        /// <summary>
        /// Stores both callbacks and builds the back button wired to the active one; it uses
        /// HandExit bounce like the page buttons, while the share button uses Callback.
        /// </summary>
        public void CreateBackBtn(
            UnityEngine.Events.UnityAction backBtnEvent,
            UnityEngine.Events.UnityAction backBtnInactiveEvent)
        {
            this.backBtnEvent = backBtnEvent;
            this.backBtnInactiveEvent = backBtnInactiveEvent;
            CreateBtn(backBtnEvent, backRoot, backBtnMesh, BtnBounceType.HandExit, this.backButtonHintKey, out backButtonController, out backButton);
        }

        public void CreateShareBtn(
            UnityEngine.Events.UnityAction shareEvent,
            UnityEngine.Events.UnityAction unShareEvent)
        {
            this.shareEvent = shareEvent;
            this.unshareEvent = unShareEvent;           

            CreateBtn(shareEvent, shareRoot, shareBtnMesh, BtnBounceType.Callback, this.shareButtonHintKey, out shareButtonController, out shareButton);
        }

        public void CreatePrevPageBtn(
            UnityEngine.Events.UnityAction prevPageEvent, 
            UnityEngine.Events.UnityAction prevPageInactiveEvent)
        {
            this.prevPageEvent = prevPageEvent;
            this.prevPageInactiveEvent = prevPageInactiveEvent;
            CreateBtn(prevPageEvent, prevPageRoot, prevPageBtnMesh, BtnBounceType.HandExit, this.prevPageButtonHintKey, out prevPageButtonController, out prevPageButton);
        }

        public void CreateNextPageBtn(
            UnityEngine.Events.UnityAction nextPageEvent, 
            UnityEngine.Events.UnityAction nextPageInactiveEvent)
        {
            this.nextPageEvent = nextPageEvent;
            this.nextPageInactiveEvent = nextPageInactiveEvent;
            CreateBtn(nextPageEvent, nextPageRoot, nextPageBtnMesh, BtnBounceType.HandExit, this.nextPageButtonHintKey, out nextPageButtonController, out nextPageButton);
        }

        /// <summary>
        /// Instantiates the content button template under root, keeping its local transform because
        /// worldPositionStays is false. It finds the GenieVRButton among the children, wires
        /// pressCb and applies the mesh, then sets the bounce type and hint key on components of
        /// the template's root object. Both found components are handed back through the out
        /// parameters into the caller's fields.
        /// </summary>
        private void CreateBtn(
            UnityEngine.Events.UnityAction pressCb,
            Transform root,
            Mesh btnMesh,
            BtnBounceType bounceType,
            string hintKey,
            out ContentButtonController btnController,
            out VRMeeting.UI.GenieVRButton btn)
        {

            GameObject btnObject = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtnTemplatePrefab, root, false);
            btn = btnObject.GetComponentInChildren<VRMeeting.UI.GenieVRButton>();
            btn.OnPressedEvent.AddListener(pressCb);
            btn.SetMesh(btnMesh);
            btnController = btnObject.GetComponent<ContentButtonController>();
            btnController.BtnBounceType = bounceType;
            btnObject.GetComponent<GenieButtonMenuView>().HintKey = hintKey;

        }

        /// <summary>
        /// Clears listeners first so repeated toggling never leaves both callbacks attached; a
        /// disabled button still gets nextPageInactiveEvent, so a press while disabled still
        /// reaches the caller.
        /// </summary>
        public void SetNextPageButtonActive(bool active)
        {
            this.nextPageButton.OnPressedEvent.RemoveAllListeners();

            if (active)
            {
                this.nextPageButton.OnPressedEvent.AddListener(this.nextPageEvent);
                this.nextPageButtonController.SetBtnState(BtnState.Normal);
            }
            else
            {
                this.nextPageButton.OnPressedEvent.AddListener(nextPageInactiveEvent);
                this.nextPageButtonController.SetBtnState(BtnState.Disabled);
            }
        }

        /// <summary>
        /// Same pattern as SetNextPageButtonActive, applied to the previous-page button.
        /// </summary>
        public void SetPreviousPageButtonActive(bool active)
        {
            this.prevPageButton.OnPressedEvent.RemoveAllListeners();

            if (active)
            {
                this.prevPageButton.OnPressedEvent.AddListener(this.prevPageEvent);
                this.prevPageButtonController.SetBtnState(BtnState.Normal);
            }
            else
            {
                this.prevPageButton.OnPressedEvent.AddListener(this.prevPageInactiveEvent);
                this.prevPageButtonController.SetBtnState(BtnState.Disabled);
            }
        }

        /// <summary>
        /// Same pattern for the back button: active binds backBtnEvent in Normal state, inactive
        /// binds backBtnInactiveEvent in Disabled state.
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
                this.backButton.OnPressedEvent.AddListener(backBtnInactiveEvent);
                this.backButtonController.SetBtnState(BtnState.Disabled);
            }
        }

        /// <summary>
        /// Writes both numbers exactly as given, e.g. 3 and 12 become "3/12"; no shift between
        /// zero- and one-based counting happens here.
        /// </summary>
        public void UpdatePageNumText(int currentPageIndex, int totalPageNum)
        {
            pageText.text = currentPageIndex.ToString() + "/" + totalPageNum.ToString();
        }

        /// <summary>
        /// When active is true the press calls shareEvent and the hint uses the share key; when
        /// false it calls unshareEvent with the unshare hint. The button state changes only if
        /// shouldSetBtnStateManually is set, becoming Normal for true and Active for false.
        /// </summary>
        public void SetShareButtonActive(bool active, bool shouldSetBtnStateManually = false)
        {
            this.shareButton.OnPressedEvent.RemoveAllListeners();
            this.shareButton.OnPressedEvent.AddListener(active ? shareEvent : unshareEvent);

            // The listener swap above runs regardless; only the hint and state updates depend on
            // the controller, and its absence is logged as an error.
            if (null != shareButtonController)
            {
                shareButtonController.GetComponent<GenieButtonMenuView>().HintKey = active ? shareButtonHintKey : unshareButtonHintKey;

                if(shouldSetBtnStateManually) shareButtonController.SetBtnState(active ? BtnState.Normal : BtnState.Active);
            }
            else
            {
                Debug.LogError("[GeniePdfMenuView::SetShareButtonActive] shareButtonController is null");
            }
        }

        /// <summary>
        /// Disables navigation and back while a request is pending; each button keeps its inactive
        /// callback so presses still reach the caller, and the share button is left untouched.
        /// </summary>
        public void OnWaitForRequest()
        {
            SetPreviousPageButtonActive(false);
            SetNextPageButtonActive(false);
            SetBackButtonActive(false);
        }

        /// <summary>
        /// Acts only when the share button is Disabled, so a button in Normal or Active state keeps
        /// its current callback and look.
        /// </summary>
        public void EnableShareBtn()
        {
            if (shareButtonController.BtnState != BtnState.Disabled) return;
            shareButton.OnPressedEvent.RemoveAllListeners();
            shareButton.OnPressedEvent.AddListener(shareEvent);
            shareButtonController.SetBtnState(BtnState.Normal);
        }

        /// <summary>
        /// Leaves no listener at all, so presses do nothing until EnableShareBtn or
        /// SetShareButtonActive binds one again.
        /// </summary>
        public void DisableShareBtn()
        {
            shareButton.OnPressedEvent.RemoveAllListeners();
            shareButtonController.SetBtnState(BtnState.Disabled);
        }

        /// <summary>
        /// Fills the control and top panel roots with the extra-large panel prefabs when the
        /// component awakes.
        /// </summary>
        private void Awake()
        {
            Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.PanelPrefabsCategory.panelHologramXLPrefab, this.controlPanelRoot, false);
            Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.PanelPrefabsCategory.panelXLPrefab, this.topPanelRoot, false);
        }

        /// <summary>
        /// The cursor starts inactive so the caller can position it before showing it. Reading
        /// Renderer.material gives this cursor its own material instance, so the tint leaves the
        /// shared material alone. Dictionary.Add throws on a duplicate id, which is why this is
        /// only called after a failed lookup.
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
        /// Unity's overloaded null check catches a cursor already destroyed elsewhere; the entry is
        /// removed either way so the id can get a fresh cursor later.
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
        /// A missed hit, or an event from another display group, hides the pen's existing cursor
        /// and returns. Otherwise the cursor is fetched or created, placed on the screen and shown.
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
                if (this.MirrorCursors.TryGetValue(theEvent.laserPenInstanceId, out cursor))
                {
                    cursor.SetActive(false);
                }
                return;
            }

            if (!this.MirrorCursors.TryGetValue(theEvent.laserPenInstanceId, out cursor))
            {
                // Cursor not found, create a new one
                cursor = this.CreateMirrorCursor(theEvent.laserPenInstanceId, theEvent.userName);
            }

            // World size of the screen: bounds size times lossy scale per axis, e.g. bounds x of 1
            // and scale x of 2 give scale.x of 2.
            Vector3 scale = new Vector3(
                this.displayScreenMesh.mesh.bounds.size.x * this.displayScreenMesh.gameObject.transform.lossyScale.x,
                this.displayScreenMesh.mesh.bounds.size.y * this.displayScreenMesh.gameObject.transform.lossyScale.y,
                this.displayScreenMesh.mesh.bounds.size.z * this.displayScreenMesh.gameObject.transform.lossyScale.z);

            // texcoord is offset from 0.5 so the screen's position is the centre. For texcoord
            // (0.75, 0.5) with scale.x 2, the cursor lands 0.5 units along right and 0 along up,
            // then is moved 0.01 units along -forward, off the surface.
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
        /// Iterates a copy so entries can be removed mid-loop without breaking the enumerator;
        /// destroyed cursors are dropped, live ones are hidden but kept.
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
        /// <summary>
        /// Keys assigned to GenieButtonMenuView.HintKey; SetShareButtonActive swaps between the
        /// share and unshare keys.
        /// </summary>
        private string prevPageButtonHintKey = "STRING_BtnHint_PrevPage";
        private string nextPageButtonHintKey = "STRING_BtnHint_NextPage";
        private string shareButtonHintKey = "STRING_BtnHint_Share";
        private string unshareButtonHintKey = "STRING_BtnHint_Unshare";
        private string backButtonHintKey = "STRING_BtnHint_Close";

    }
}
