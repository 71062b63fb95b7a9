/*
 * Mirrors a model's current settings onto the buttons of its context menu, and shows the model's
 * scale ratio as a percentage label. RefreshButtonStatus reads ModelControl and its gizmoManager
 * and passes each value to SetButtonPressedState. That method updates whichever of InteractButton
 * and SwitchButtonCtrl a button carries, so the same code serves both button kinds. Whether the
 * unload button is refreshed, and which way the hide-gizmo state is shown, depend on
 * UseTalratixNewContextMenu. SetTransformMenuActive shows or hides the transform sub-menu.
 */
using System;
using VRMeeting.Gizmo3D;
using UnityEngine;
using CommonComponent;
using TMPro;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Menu.ContextMenu
{
    public class ModelContextMenuView : MenuView
    {
        public GameObject CloseContextMenuBtn;
        public GameObject UnloadBtn;
        public GameObject HideGizmoBtn;
        public GameObject ResetBtn;
        public GameObject AutoRotateBtn;
        public GameObject SnapGridBtn;
        public GameObject WorldSpaceBtn;

        public GameObject Scale_1_16_Btn;
        public GameObject Scale_1_2_Btn;
        public GameObject Scale_1_8_Btn;
        public GameObject Scale_1_Btn;
        public GameObject Scale_2_Btn;
        /// <summary>
        /// Label written by SetRatioText; when it is unassigned, SetRatioText does nothing.
        /// </summary>
        public TextMeshProUGUI ratioText;

        /// <summary>
        /// SetTransformMenuActive does nothing when this is unassigned.
        /// </summary>
        public GameObject transformMenu;

        public void SetTransformMenuActive(bool isActive)
        {
            if (transformMenu)
            {
                transformMenu.SetActive(isActive);
            }
        }

        public void RefreshButtonStatus(ModelControl modelControl)
        {
            RefreshAutoRotateBtnStatus(modelControl);
            SetButtonPressedState(WorldSpaceBtn, modelControl.gizmoManager.isUseWorldSpace);
            SetButtonPressedState(SnapGridBtn, modelControl.gizmoManager.isSpanToGrid);
            // The unload button is refreshed only on this path. On the other path the hide-gizmo
            // button shows the inverse of isHideGizmo, so there pressed means the gizmo is
            // visible.
            if (!modelControl.UseTalratixNewContextMenu())
            {
                RefreshUnloadBtnStatus(modelControl);
                SetButtonPressedState(HideGizmoBtn, modelControl.isHideGizmo);
            }
            else
            {
                SetButtonPressedState(HideGizmoBtn, !modelControl.isHideGizmo);
            }
        }

        private void RefreshUnloadBtnStatus(ModelControl modelControl)
        {
            // CanRemoveModel decides whether unloading is offered; when it returns false the
            // button is disabled, not hidden.
            bool isEnabled = modelControl.CanRemoveModel();
            Debug.Log("[ModelContextMenuView][RefreshUnloadBtnStatus] isUnloadBtnEnabled " + isEnabled.ToString());
            UnloadBtn.GetComponent<InteractButton>().SetBtnEnable(isEnabled);
        }

        private void RefreshAutoRotateBtnStatus(ModelControl modelControl)
        {
            InteractButton interactButton = AutoRotateBtn.GetComponent<InteractButton>();
            if (interactButton != null)
            {
                // Auto-rotate can be toggled only while the model has no co-owners; the pressed
                // state still reflects IsAutoRotating either way.
                bool isEnabled = modelControl.modelCoOwnerData.IsCoOwnerEmpty();
                interactButton.SetBtnEnable(isEnabled);
                interactButton.ForceBtnStateToPressed(modelControl.IsAutoRotating);
            }
            SwitchButtonCtrl switchButtonCtrl = AutoRotateBtn.GetComponent<SwitchButtonCtrl>();
            // A disabled SwitchButtonCtrl is left alone, so only the active button kind is
            // updated.
            if (switchButtonCtrl != null && switchButtonCtrl.enabled)
            {
                switchButtonCtrl.SetDefaultValue(modelControl.IsAutoRotating);
            }
        }

        /// <summary>
        /// A button may carry an InteractButton, a SwitchButtonCtrl or both; each enabled one gets
        /// the same pressed value, and a button with neither is left unchanged.
        /// </summary>
        private void SetButtonPressedState(GameObject btn, bool pressed)
        {
            InteractButton interactButton = btn.GetComponent<InteractButton>();
            if (interactButton != null && interactButton.enabled)
            {
                interactButton.ForceBtnStateToPressed(pressed);
            }
            SwitchButtonCtrl switchButtonCtrl = btn.GetComponent<SwitchButtonCtrl>();
            if (switchButtonCtrl != null && switchButtonCtrl.enabled)
            {
                switchButtonCtrl.SetDefaultValue(pressed);
            }
        }

        public void SetRatioText(float ratio)
        {
            if (null != ratioText)
            {
                string ratioStr = string.Empty;

                // Exact matches for 2, 1 and 0.5 give whole percentages. Above 1 the value is
                // truncated, so 1.257 becomes 125. From 0.1 up to 1 one decimal is kept, so 0.25
                // gives 25.0; below 0.1 two decimals are kept, so 0.0625 gives 6.25.
                if (2f == ratio)
                {
                    ratioStr = "200";
                }
                else if (1f == ratio)
                {
                    ratioStr = "100";
                }
                else if (0.5f == ratio)
                {
                    ratioStr = "50";
                }
                else if (ratio > 1f)
                {
                    ratioStr = ((int)(ratio * 100f)).ToString();
                }
                else if (ratio < 1f & ratio >= 0.1f)
                {
                    ratioStr = String.Format("{0:0.0}", ratio * 100f);
                }
                else
                {
                    ratioStr = String.Format("{0:0.00}", ratio * 100f);
                }
                ratioText.text = string.Format("{0}%", ratioStr);
            }
        }
    }
}
