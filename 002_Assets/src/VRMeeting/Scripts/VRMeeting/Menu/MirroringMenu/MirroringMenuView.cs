/*
 * Builds the mirroring menu. Awake places two panel prefabs under their roots, each rotated 90
 * degrees about Z. Callers then add a big-screen button and a webview button, each built at most
 * once from the same content-button template. Each button's controller is kept, and the
 * SetBigScreen/SetWebview state methods drive it between Clicked and Normal. The two Create…Menu
 * methods instantiate a mirror menu prefab under mirrorMenuRoot and return its controller.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting;
using VRMeeting.UI;

namespace VRMeeting.Menu {
    public class MirroringMenuView : MenuView
    {
        /// <summary>
        /// Localization keys handed to each button's GenieButtonMenuView as its hint key.
        /// </summary>
        string mirrorBigScreenButtonHintKey = "STRING_BTNHINT_MIRROR_BIGSCREEN";
        string mirrorWebviewButtonHintKey = "STRING_BTNHINT_MIRROR_WEBVIEW";
        /// <summary>
        /// Copies of the press callbacks; the listener itself is attached in CreateBtn.
        /// </summary>
        private UnityAction mirrorBigScreenBtnEvent;
        private UnityAction mirrorWebviewBtnEvent;

        [SerializeField]
        private Transform controlPanelRoot;

        [SerializeField]
        private Transform topPanelRoot;

        [SerializeField]
        private Transform mirrorBigScreenRoot;

        [SerializeField]
        private Transform mirrorWebviewRoot;

        [SerializeField]
        private Mesh mirrorBigScreenBtnMesh;

        [SerializeField]
        private Mesh mirrorWebviewBtnMesh;

        [SerializeField]
        private Transform mirrorMenuRoot;

        /// <summary>
        /// Null until the matching Create…Btn call. The null checks use this both to build each
        /// button once and to make the state setters do nothing before then.
        /// </summary>
        private ContentButtonController mirrorBigScreenButtonController;
        private ContentButtonController mirrorWebviewButtonController;

        private GenieVRButton mirrorBigScreenButton;
        private GenieVRButton mirrorWebviewButton;

        public void CreateMirrorBigScreenBtn(UnityAction mirrorBigScreenBtnEvent)
        {
            // A repeated call returns early, so a different callback passed later is ignored and
            // the first listener stays attached.
            if(mirrorBigScreenButtonController != null)
            {
                return;
            }

            this.mirrorBigScreenBtnEvent = mirrorBigScreenBtnEvent;
            CreateBtn(mirrorBigScreenBtnEvent, mirrorBigScreenRoot, mirrorBigScreenBtnMesh, BtnBounceType.NoUnpress, mirrorBigScreenButtonHintKey, 
                out mirrorBigScreenButtonController, out mirrorBigScreenButton);
        }

        public void CreateMirrorWebviewBtn(UnityAction mirrorWebviewBtnEvent)
        {
            if(mirrorWebviewButtonController != null)
            {
                return;
            }

            this.mirrorWebviewBtnEvent = mirrorWebviewBtnEvent;
            CreateBtn(mirrorWebviewBtnEvent, mirrorWebviewRoot, mirrorWebviewBtnMesh, BtnBounceType.NoUnpress, mirrorWebviewButtonHintKey,
                out mirrorWebviewButtonController, out mirrorWebviewButton);
        }

        /// <summary>
        /// Instantiates the template under root and attaches pressCb. It then sets the mesh, bounce
        /// type and hint key, and returns the GenieVRButton found in the clone's children and the
        /// ContentButtonController on the clone root through the out parameters.
        /// </summary>
        private void CreateBtn(UnityAction pressCb, Transform root, Mesh btnMesh, BtnBounceType bounceType, string hintKey,
            out ContentButtonController btnController, out GenieVRButton btn)
        {
            GameObject clone = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtn3TemplatePrefab, root, false);
            btn = clone.GetComponentInChildren<GenieVRButton>();
            // AddListener adds to the event's existing listeners rather than replacing them.
            btn.OnPressedEvent.AddListener(pressCb);
            btn.SetMesh(btnMesh);
            btnController = clone.GetComponent<ContentButtonController>();
            btnController.BtnBounceType = bounceType;
            var hintInfo = clone.GetComponent<GenieButtonMenuView>();
            hintInfo.HintKey = hintKey;
        }

        public BigScreenMirrorMenuController CreateBigScreenMirrorMenu()
        {
            // GetComponent returns null when the instantiated root has no
            // BigScreenMirrorMenuController, so the caller receives null rather than an exception.
            BigScreenMirrorMenuController BigScreenMirrorMenuController = Instantiate(VRMeetingPrefabManager.instance.MenuPrefabsCategory.bigScreenMirrorMenuPrefab, mirrorMenuRoot).GetComponent<BigScreenMirrorMenuController>();
            return BigScreenMirrorMenuController;
        }

        public WebViewMirrorMenuController CreateWebViewMirrorMenu()
        {
            WebViewMirrorMenuController WebViewMirrorMenuController = Instantiate(VRMeetingPrefabManager.instance.MenuPrefabsCategory.webViewMirrorMenuPrefab, mirrorMenuRoot).GetComponent<WebViewMirrorMenuController>();
            return WebViewMirrorMenuController;
        }

        public void SetBigScreenButtonStateClicked()
        {
            // The state check skips SetBtnState when the button is already Clicked, and the null
            // check makes this a no-op before the button exists.
            if (null != mirrorBigScreenButtonController && mirrorBigScreenButtonController.BtnState != BtnState.Clicked)
            {
                mirrorBigScreenButtonController.SetBtnState(BtnState.Clicked);
            }
        }

        public void SetWebviewButtonStateClicked()
        {
            if (null != mirrorWebviewButtonController && mirrorWebviewButtonController.BtnState != BtnState.Clicked)
            {
                mirrorWebviewButtonController.SetBtnState(BtnState.Clicked);
            }
        }

        /// <summary>
        /// Mirrors the Clicked setters: it only calls SetBtnState when the button exists and is not
        /// already Normal.
        /// </summary>
        public void SetBigScreenButtonStateNormal()
        {
            if (null != mirrorBigScreenButtonController && mirrorBigScreenButtonController.BtnState != BtnState.Normal)
            {
                mirrorBigScreenButtonController.SetBtnState(BtnState.Normal);
            }
        }

        public void SetWebviewButtonStateNormal()
        {
            if (null != mirrorWebviewButtonController && mirrorWebviewButtonController.BtnState != BtnState.Normal)
            {
                mirrorWebviewButtonController.SetBtnState(BtnState.Normal);
            }
        }

        protected void Awake()
        {
            Transform controlPanelTransform = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.PanelPrefabsCategory.panelHologramPrefab, controlPanelRoot, false).transform;
            // Rolls each panel 90 degrees about the Z axis relative to its root.
            controlPanelTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);

            Transform topPanelTransform = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.PanelPrefabsCategory.panelPrefab, topPanelRoot, false).transform;
            topPanelTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
        }

    }
}
