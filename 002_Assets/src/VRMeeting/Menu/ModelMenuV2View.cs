/*
 * Creates the model menu's buttons from one shared content template under buttonsRoot and keeps
 * each one by name in a dictionary. It also shows the shared model's name and its scale as a
 * percentage. RefreshButtonStatus reads the model's ModelControl to mark the Hide, Space, Snap and
 * AutoRot switches clicked or normal. The enable and disable calls apply to every created button
 * at once. SetModelName must run before a refresh can do anything, since the model is stored only
 * there.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Gizmo3D;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The model menu (V2) in the tablet's middle panel: the shared model's name and size, its scale, auto-rotate and
    /// unshare buttons, and the gizmo's hide, space, snap and reset buttons (each under Buttons by its name).
    /// </summary>
    public class ModelMenuV2View : MenuView
    {
        [SerializeField]
        private Transform buttonsRoot;

        [SerializeField]
        private TextMeshPro modelNameText;

        [SerializeField]
        private TextMeshPro sizeText;

        private GameObject model;

        /// <summary>
        /// Keyed by the name passed to CreateBtn. Creating a button again under the same name
        /// replaces the entry, and the older object stays in the scene but is no longer reached by
        /// enable, disable or refresh.
        /// </summary>
        private readonly Dictionary<string, VRMeetingButtonController> buttons = new Dictionary<string, VRMeetingButtonController>();

        public void SetModelName(GameObject model)
        {
            this.model = model;
            modelNameText.text = model.name;
        }

        public void SetSizeText(float scale)
        {
            // A scale of 1 shows as 100%, 0.5 as 50% and 0.0625 as 6.25%. The invariant culture
            // keeps the decimal point a dot, and 0.## drops trailing zeros.
            sizeText.text = (scale * 100f).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "%";
        }

        public void CreateScale2xBtn(UnityAction pressCb)
        {
            CreateBtn("Scale2x", pressCb, BtnBounceType.HandExit, string.Empty);
        }

        public void CreateScale1xBtn(UnityAction pressCb)
        {
            CreateBtn("Scale1x", pressCb, BtnBounceType.HandExit, string.Empty);
        }

        public void CreateScale1_2xBtn(UnityAction pressCb)
        {
            CreateBtn("Scale1_2x", pressCb, BtnBounceType.HandExit, string.Empty);
        }

        public void CreateScale1_16xBtn(UnityAction pressCb)
        {
            CreateBtn("Scale1_16x", pressCb, BtnBounceType.HandExit, string.Empty);
        }

        public void CreateAutoRotBtn(UnityAction pressCb)
        {
            // AutoRot, Hide, Space and Snap use NoUnpress and are the buttons RefreshButtonStatus
            // sets; the others use HandExit.
            CreateBtn("AutoRot", pressCb, BtnBounceType.NoUnpress, string.Empty);
        }

        public void CreateUnshareBtn(UnityAction pressCb)
        {
            CreateBtn("Unshare", pressCb, BtnBounceType.HandExit, "STRING_BtnHint_Unshare");
        }

        public void CreateHideBtn(UnityAction pressCb)
        {
            CreateBtn("Hide", pressCb, BtnBounceType.NoUnpress, string.Empty);
        }

        public void CreateSpaceBtn(UnityAction pressCb)
        {
            CreateBtn("Space", pressCb, BtnBounceType.NoUnpress, string.Empty);
        }

        public void CreateSnapBtn(UnityAction pressCb)
        {
            CreateBtn("Snap", pressCb, BtnBounceType.NoUnpress, string.Empty);
        }

        public void CreateResetBtn(UnityAction pressCb)
        {
            CreateBtn("Reset", pressCb, BtnBounceType.HandExit, string.Empty);
        }

        /// <summary>The switch buttons show the model's gizmo and rotation settings (clicked when on).</summary>
        public void RefreshButtonStatus()
        {
            // Until SetModelName has run no model is known, so the buttons keep their current
            // states.
            if (null == model)
            {
                return;
            }
            ModelControl modelControl = model.GetComponent<ModelControl>();
            SetSwitchState("Hide", modelControl.isHideGizmo);
            SetSwitchState("Space", modelControl.gizmoManager.isUseWorldSpace);
            SetSwitchState("Snap", modelControl.gizmoManager.isSpanToGrid);
            SetSwitchState("AutoRot", modelControl.IsAutoRotating);
        }

        public void DisableMidSubLayerButtons()
        {
            foreach (VRMeetingButtonController button in buttons.Values)
            {
                button.SetBtnState(BtnState.Disabled);
            }
        }

        public void EnableMidSubLayerButtons()
        {
            foreach (VRMeetingButtonController button in buttons.Values)
            {
                button.SetBtnState(BtnState.Normal);
            }
            // Enabling first sets every button to Normal, so the switch states are restored from
            // the model right after.
            RefreshButtonStatus();
        }

        private void SetSwitchState(string buttonName, bool isOn)
        {
            VRMeetingButtonController button;
            // A button not yet created is skipped, and a disabled one stays disabled, so a refresh
            // never re-enables buttons that DisableMidSubLayerButtons turned off.
            if (buttons.TryGetValue(buttonName, out button) && BtnState.Disabled != button.BtnState)
            {
                button.SetBtnState(isOn ? BtnState.Clicked : BtnState.Normal);
            }
        }

        private void CreateBtn(string buttonName, UnityAction pressCb, BtnBounceType bounceType, string hintKey)
        {
            VRMeetingButtonController btnController;
            VRMeeting.UI.VRMeetingButton btn;
            MenuUtil.CreateBtn(VRMeetingPrefabManager.instance.InMeetingPrefab.BtnPrefabsCategory.contentBtnTemplatePrefab, pressCb, buttonsRoot, null, bounceType, hintKey,
                out btnController, out btn);
            btnController.name = buttonName;
            buttons[buttonName] = btnController;
        }
    }
}
