/*
 * Holds the building panel's UI references and applies the layout and visibility changes that
 * SwitchBuildingPanelController asks for. Most setters return early when the target already has
 * the requested state. The canvas, loader, name text and buttons are null-checked; the content
 * rect, org menu root and grid are used directly.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.UsersProfile
{
    public class SwitchBuildingPanelView : MonoBehaviour
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private GameObject loadingObj;
        [SerializeField] private RectTransform contentRect;
        [SerializeField] private GameObject orgMenuRoot;
        [SerializeField] private GridLayoutGroup layoutGroup;
        [SerializeField] private TextMeshProUGUI orgNameText;
        [SerializeField] private InteractButton backBtn;
        [SerializeField] private InteractButton closeBtn;
        [SerializeField] private InteractButton mobileCloseBtn;

        /// <summary>
        /// Scales the view's own transform. The controller sets it to one when the panel is
        /// embedded as a child.
        /// </summary>
        public void SetRootScale(Vector3 scale)
        {
            gameObject.transform.localScale = scale;
        }

        public void SetCanvasScale(Vector3 scale)
        {
            if (canvas != null)
            {
                canvas.transform.localScale = scale;
            }
        }

        /// <summary>
        /// Toggles the view's own GameObject, calling SetActive only when the state actually
        /// changes.
        /// </summary>
        public void SetDialogEnable(bool isEnable)
        {
            if (gameObject.activeSelf == isEnable)
            {
                return;
            }
            gameObject.SetActive(isEnable);
        }
        
        /// <summary>
        /// A missing loader is ignored, so the controller can show or hide it at any point.
        /// </summary>
        public void SetLoadingObjEnable(bool isEnable)
        {
            if (loadingObj == null)
            {
                return;
            }

            if (loadingObj.activeSelf == isEnable)
            {
                return;
            }
            loadingObj.SetActive(isEnable);
        }

        /// <summary>
        /// Moves the content's vertical anchors and pivot together and keeps their x values.
        /// MiddleCenter uses 0.5 so a short list sits centred; UpperCenter uses 1 so a long list
        /// hangs from the top. Any other anchor leaves the rect unchanged.
        /// </summary>
        public void UpdateScrollViewAlignment(TextAnchor textAnchor)
        {
            switch (textAnchor)
            {
                case TextAnchor.MiddleCenter:
                    {
                        contentRect.anchorMax = new Vector2(contentRect.anchorMax.x, 0.5f);
                        contentRect.anchorMin = new Vector2(contentRect.anchorMin.x, 0.5f);
                        contentRect.pivot = new Vector2(contentRect.pivot.x, 0.5f);
                    }
                    break;
                case TextAnchor.UpperCenter:
                    {
                        contentRect.anchorMax = new Vector2(contentRect.anchorMax.x, 1f);
                        contentRect.anchorMin = new Vector2(contentRect.anchorMin.x, 1f);
                        contentRect.pivot = new Vector2(contentRect.pivot.x, 1f);
                    }
                    break;
            }
        }

        public void SetOrgMenuEnable(bool isEnable)
        {
            if (orgMenuRoot.activeSelf == isEnable)
            {
                return;
            }

            orgMenuRoot.SetActive(isEnable);
        }

        public void UpdateOrgMenuLayout(int orgCount)
        {
            // Columns equal the org count up to four: 2 orgs give 2 columns, 7 orgs give 4.
            layoutGroup.constraintCount = orgCount < 4 ? orgCount : 4;
        }

        public void SetOrgName(string orgName)
        {
            if (null != orgNameText)
            {
                orgNameText.text = orgName;
            }
        }

        /// <summary>
        /// The back, close and mobile close buttons are optional. Each setter ignores a missing
        /// button or an unchanged state.
        /// </summary>
        public void SetBackBtnActive(bool isActive)
        {
            if (backBtn == null || backBtn.gameObject.activeSelf == isActive)
            {
                return;
            }
            backBtn.gameObject.SetActive(isActive);            
        }

        public void SetCloseBtnActive(bool isActive)
        {
            if (closeBtn == null || closeBtn.gameObject.activeSelf == isActive)
            {
                return;
            }
            closeBtn.gameObject.SetActive(isActive);
        }
        public void SetMobileCloseBtnActive(bool isActive)
        {
            if (mobileCloseBtn == null || mobileCloseBtn.gameObject.activeSelf == isActive)
            {
                return;
            }
            mobileCloseBtn.gameObject.SetActive(isActive);
        }
    }
}
