/*
 * Status bar for PDF content windows, built on NORVATECStatusBarBaseView. It fills localized hints
 * for the page, zoom and presenter-window buttons. It changes a zoom button only when its enabled
 * state differs from the request, and shows the zoom scale as a percentage. SetPageText caches the
 * current and total page, writes the page labels, broadcasts the page text on EventBus, and
 * disables the previous button on the first page and the next button on the last.
 * SetOwnerControlableBtnsEnable applies the same rule from the cached pages. The open and close
 * presentation-window buttons swap visibility and set their colliders' depth. For Free and
 * Personal users, both presentation-window buttons are destroyed.
 */
using UnityEngine;
using TMPro;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Events.NORVATEC;
using VRMeeting.Events.UI;
using CommonComponent;

namespace VRMeeting.NORVATEC.UI
{
	public class NORVATECStatusBarForPdfWindowView : NORVATECStatusBarBaseView
	{
		/// <summary>
		/// Hint labels filled by SetupL10nHintTexts; any of them may be left unassigned.
		/// </summary>
		[SerializeField] private TextMeshProUGUI fitScreenBtnHintText = null;
		[SerializeField] private TextMeshProUGUI resetMoveBtnHintText = null;
		[SerializeField] private TextMeshProUGUI fitWidthBtnHintText = null;
		[SerializeField] private TextMeshProUGUI nextPageBtnHintText = null;
		[SerializeField] private TextMeshProUGUI prevPageBtnHintText = null;
		[SerializeField] private TextMeshProUGUI zoomOutBtnHintText = null;
		[SerializeField] private TextMeshProUGUI zoomInBtnHintText = null;
		[SerializeField] private TextMeshProUGUI openPresentationWindowBtnHintText = null;
		[SerializeField] private TextMeshProUGUI closePresentationWindowBtnHintText = null;

		[SerializeField] private InteractButton zoomOutBtn = null;
		[SerializeField] private InteractButton zoomInBtn = null;
		[SerializeField] private TextMeshProUGUI zoomValueText = null;

		[SerializeField] private InteractButton prevPageBtn = null;
		[SerializeField] private InteractButton nextPageBtn = null;
        /// <summary>
        /// RemovePresentationWindowBtns may destroy these buttons and set the fields to null; later
        /// null checks then skip them.
        /// </summary>
        [SerializeField] protected InteractButton openPresentationWindowBtn = null;
        [SerializeField] protected InteractButton closePresentationWindowBtn = null;


        /// <summary>
        /// Colliders whose local z the presentation-window switches set; their x and y are kept.
        /// </summary>
        [SerializeField] protected Collider openPresentationWindowBtnCollider = null;
        [SerializeField] protected Collider closePresentationWindowBtnCollider = null;


        [SerializeField] private TextMeshProUGUI pageText = null;
		[SerializeField] private GameObject pageInputRoot = null;
		[SerializeField] private TextMeshProUGUI pageInputPageText = null;
		[SerializeField] private TextMeshProUGUI pageInputTotalPageText = null;

		/// <summary>
		/// Cached by SetPageText for SetOwnerControlableBtnsEnable. While both are still 0,
		/// enabling owner buttons disables previous (0 &lt;= 1) and next (0 &gt;= 0).
		/// </summary>
		private int curPage = 0;
		private int totalPage = 0;

		//==============================================================================
		// Inherit Methods
		//==============================================================================
		protected override void Start()
		{
			// Only forwards to the base Start.
			base.Start();
		}

		protected override void SetupL10nHintTexts()
		{
			base.SetupL10nHintTexts();

			if (null != fitScreenBtnHintText)
			{
				fitScreenBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
						("STRING_ContentWindow_PDF_FitToScreenBtn_Hint");
			}

			if (null != resetMoveBtnHintText)
			{
				resetMoveBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
						("STRING_ContentWindow_PDF_RefreshBtn_Hint");
			}

			if (null != fitWidthBtnHintText)
			{
				fitWidthBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
						("STRING_ContentWindow_PDF_FillScreenBtn_Hint");
			}

			if (null != nextPageBtnHintText)
			{
				nextPageBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
						("STRING_ContentWindow_PDF_ForwardBtn_Hint");
			}

			if (null != prevPageBtnHintText)
			{
				prevPageBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
						("STRING_ContentWindow_PDF_BackBtn_Hint");
			}

			if (null != zoomOutBtnHintText)
			{
				zoomOutBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
						("STRING_ContentWindow_ZoomOutBtn_HintText");
			}

			if (null != zoomInBtnHintText)
			{
				zoomInBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
						("STRING_ContentWindow_ZoomInBtn_HintText");
			}

			if (null != openPresentationWindowBtnHintText)
			{
				openPresentationWindowBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
						("STRING_ContentWindow_PresenterWindow_Open_BtnHint");
			}

			if (null != closePresentationWindowBtnHintText)
			{
				closePresentationWindowBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
						("STRING_ContentWindow_PresenterWindow_Close_BtnHint");
			}
		}

		public void SetZoomOutBtnEnable(bool inEnable)
		{
			if (null != zoomOutBtn)
			{
				// SetBtnEnable is called only on a real change, so asking for the current state
				// does nothing.
				if (true == zoomOutBtn.IsEnable && false == inEnable)
				{
					zoomOutBtn.SetBtnEnable(false);
				}
				else if (false == zoomOutBtn.IsEnable && true == inEnable)
				{
					zoomOutBtn.SetBtnEnable(true);
				}
			}
		}

		public void SetZoomInBtnEnable(bool inEnable)
		{
			if (null != zoomInBtn)
			{
				// Same change-only rule as the zoom-out button.
				if (true == zoomInBtn.IsEnable && false == inEnable)
				{
					zoomInBtn.SetBtnEnable(false);
				}
				else if (false == zoomInBtn.IsEnable && true == inEnable)
				{
					zoomInBtn.SetBtnEnable(true);
				}
			}
		}

		public void SetZoomValue(float inScale)
		{
			if (null != zoomValueText)
			{
				// The "P1" format multiplies by 100 and keeps one decimal in the current culture's
				// percent pattern, so a scale of 1.25 shows as about 125.0 %.
				zoomValueText.text = inScale.ToString("P1");
			}
		}
        /// <summary>
        /// Only logs. The base version is not called.
        /// </summary>
        public override void ShowUpSellBtns()
        {
            Debug.Log("[NORVATECStatusBarForPdfWindowView][ShowUpSellBtns] Free user can use publish btn for PDF file");
        }

		#region Owner Disable Unable
		public override void SetOwnerControlableBtnsEnable(bool inEnable)
		{
			// The base buttons are set first. Then both page buttons are enabled or disabled and
			// shown or hidden together with inEnable.
			base.SetOwnerControlableBtnsEnable(inEnable);

			if (null != prevPageBtn)
			{
				prevPageBtn.SetBtnEnable(inEnable);
				prevPageBtn.gameObject.SetActive(inEnable);
			}
			if (null != nextPageBtn)
			{
				nextPageBtn.SetBtnEnable(inEnable);
				nextPageBtn.gameObject.SetActive(inEnable);
			}

			// When disabling, the page limits do not matter because both buttons are already off
			// and hidden.
			if (!inEnable)
			{
				return;
			}

			// The page limits use the cached values from SetPageText. Page 1 of 10 disables only
			// previous, page 10 of 10 disables only next, and page 1 of 1 disables both.
			if (curPage <= 1)
			{
				if (null != prevPageBtn)
				{
					Debug.Log("[NORVATECStatusBarForPdfWindowView][SetOwnerControlableBtnsEnable]"
							  + " it's first page now, disable prevPageBtn");
					prevPageBtn.SetBtnEnable(false);
				}
				else
				{
					Debug.LogError("[NORVATECStatusBarForPdfWindowView][SetOwnerControlableBtnsEnable]"
								   + " prevPageBtn is null");
				}
			}
			if (curPage >= totalPage)
			{
				if (null != nextPageBtn)
				{
					Debug.Log("[NORVATECStatusBarForPdfWindowView][SetOwnerControlableBtnsEnable]"
							  + " it's last page now, disable nextPageBtn");
					nextPageBtn.SetBtnEnable(false);
				}
				else
				{
					Debug.LogError("[NORVATECStatusBarForPdfWindowView][SetOwnerControlableBtnsEnable]"
								   + " nextPageBtn is null");
				}
			}
		}

        /// <summary>
        /// Shows the open button and hides the close button. When both colliders are assigned, it
        /// sets both colliders' z to -42 for a window co-owner and to -5.9 otherwise.
        /// SwitchToClosePresentationWindowBtn uses the same depths, so the depth depends only on
        /// co-ownership and not on which button is showing.
        /// </summary>
        public override void SwitchToOpenPresentationWindowBtn()
        {
            if (null != openPresentationWindowBtn)
            {
                openPresentationWindowBtn.gameObject.SetActive(true);
            }
            if (null != closePresentationWindowBtn)
            {
                closePresentationWindowBtn.gameObject.SetActive(false);
            }
            if(null!= openPresentationWindowBtnCollider && null!= closePresentationWindowBtnCollider)
            {
                // barController comes from the base class; its IsWindowCoOwner picks the depth.
                if (barController.IsWindowCoOwner)
                {
                    openPresentationWindowBtnCollider.transform.localPosition = new Vector3(openPresentationWindowBtnCollider.transform.localPosition.x, openPresentationWindowBtnCollider.transform.localPosition.y, -42f);
                    closePresentationWindowBtnCollider.transform.localPosition = new Vector3(closePresentationWindowBtnCollider.transform.localPosition.x, closePresentationWindowBtnCollider.transform.localPosition.y, -42f);
                }

                else
                {
                    openPresentationWindowBtnCollider.transform.localPosition = new Vector3(openPresentationWindowBtnCollider.transform.localPosition.x, openPresentationWindowBtnCollider.transform.localPosition.y, -5.9f);
                    closePresentationWindowBtnCollider.transform.localPosition = new Vector3(closePresentationWindowBtnCollider.transform.localPosition.x, closePresentationWindowBtnCollider.transform.localPosition.y, -5.9f);
                }
            }
        }

        /// <summary>
        /// Mirror of SwitchToOpenPresentationWindowBtn: the close button is shown and the open
        /// button hidden, with the same collider depths.
        /// </summary>
        public override void SwitchToClosePresentationWindowBtn()
        {
            if (null != openPresentationWindowBtn)
            {
                openPresentationWindowBtn.gameObject.SetActive(false);
            }
            if (null != closePresentationWindowBtn)
            {
                closePresentationWindowBtn.gameObject.SetActive(true);
            }
            if (null != openPresentationWindowBtnCollider && null != closePresentationWindowBtnCollider)
            {
                if (barController.IsWindowCoOwner)
                {
                    openPresentationWindowBtnCollider.transform.localPosition = new Vector3(openPresentationWindowBtnCollider.transform.localPosition.x, openPresentationWindowBtnCollider.transform.localPosition.y, -42f);
                    closePresentationWindowBtnCollider.transform.localPosition = new Vector3(closePresentationWindowBtnCollider.transform.localPosition.x, closePresentationWindowBtnCollider.transform.localPosition.y, -42f);
                }

                else
                {
                    openPresentationWindowBtnCollider.transform.localPosition = new Vector3(openPresentationWindowBtnCollider.transform.localPosition.x, openPresentationWindowBtnCollider.transform.localPosition.y, -5.9f);
                    closePresentationWindowBtnCollider.transform.localPosition = new Vector3(closePresentationWindowBtnCollider.transform.localPosition.x, closePresentationWindowBtnCollider.transform.localPosition.y, -5.9f);
                }
            }
        }

        /// <summary>
        /// Swaps to the close button first, then raises a UI ClickEvent. The close handler below
        /// does the reverse.
        /// </summary>
        public void OnOpenPresentationWindowBtnClick()
        {
            SwitchToClosePresentationWindowBtn();

            EventBus.TriggerEvent(new Events.UI.ClickEvent());
        }

        public override void OnClosePresentationWindowBtnClick()
        {
            SwitchToOpenPresentationWindowBtn();

            EventBus.TriggerEvent(new Events.UI.ClickEvent());
        }
		#endregion

		#region Owner Visible Uis
		/// <summary>
		/// The plain page text and the page input root are shown exclusively: inShow true shows the
		/// input root, false shows the plain text.
		/// </summary>
		public override void ShowOwnerVisibleUis(bool inShow)
		{
			Debug.Log("[NORVATECStatusBarForPdfWindowView][ShowOwnerVisibleUis]"
					  + " inShow : " + inShow);

			if (null != pageText)
			{
				pageText.gameObject.SetActive(!inShow);
			}

			if (null != pageInputRoot)
			{
				pageInputRoot.gameObject.SetActive(inShow);
			}
		}

		public override void SetPageText(int inCurPage, int inTotalPage)
		{
			Debug.Log("[NORVATECStatusBarForPdfWindowView][SetPageText]"
					  + " inCurPage : " + inCurPage
					  + ", inTotalPage : " + inTotalPage);

			// Cached before the labels are written so that SetOwnerControlableBtnsEnable sees the
			// latest pages.
			curPage = inCurPage;
			totalPage = inTotalPage;

			// A total of zero or less clears all three labels, but the event below is still raised
			// with the empty text.
			if (inTotalPage <= 0)
			{
				pageText.text = string.Empty;
				pageInputPageText.text = string.Empty;
				pageInputTotalPageText.text = string.Empty;
			}
			else
			{
				// For example, page 3 of 12 gives "3 / 12" on the plain label, "3" on the input
				// label and "12" on the total label.
				pageText.text = string.Format("{0} / {1}", inCurPage, inTotalPage);
				pageInputPageText.text = inCurPage.ToString();
				pageInputTotalPageText.text = inTotalPage.ToString();
			}
			// Broadcasts the parent UI stack object's GameObject together with the displayed page
			// text.
			EventBus.TriggerEvent(new NORVATECContentWindowChangePageEvent(barController.ParentUiStackObj.gameObject, pageText.text));
			// The limits apply only when both page buttons are active, that is while owner
			// controls are enabled. Both are enabled first, then the first and last page rules
			// disable them as needed, using the values passed in.
			if (prevPageBtn.gameObject.activeSelf && nextPageBtn.gameObject.activeSelf)
			{
				prevPageBtn.SetBtnEnable(true);
				nextPageBtn.SetBtnEnable(true);
				if (inCurPage <= 1)
				{
					Debug.Log("[NORVATECStatusBarForPdfWindowView][SetPageText]"
							  + " it's first page now, disable prevPageBtn");
					prevPageBtn.SetBtnEnable(false);
				}
				if (inCurPage >= inTotalPage)
				{
					Debug.Log("[NORVATECStatusBarForPdfWindowView][SetPageText]"
							  + " it's last page now, disable nextPageBtn");
					nextPageBtn.SetBtnEnable(false);
				}
			}
		}

		/// <summary>
		/// Returns an empty string when no page label is assigned.
		/// </summary>
		public override string GetPageText()
		{
			if (null != pageText)
			{
				return pageText.text;
			}

			return ("");
		}
		#endregion

		/// <summary>
		/// After the base setup, Free and Personal users lose the presentation-window buttons. All
		/// other paid types keep them.
		/// </summary>
		public override void SetupButtonsByPaidType()
		{
			base.SetupButtonsByPaidType();

			ESyncPaidType userPaidType = VRMeetingDataManager.instance.UsersData.Me.UserPaidType;
			if (ESyncPaidType.Free == userPaidType
				|| ESyncPaidType.Personal == userPaidType)
			{
				Debug.Log("[NORVATECStatusBarForPdfWindowView][SetupButtonsByPaidType]"
						  + " User paid type is " + userPaidType);
				RemovePresentationWindowBtns();
			}
		}

		/// <summary>
		/// Each button's GameObject is destroyed and its field set to null. The null checks in the
		/// switch methods then skip it, even before Unity finishes the destroy at the end of the
		/// frame.
		/// </summary>
		private void RemovePresentationWindowBtns()
		{
			if (null != openPresentationWindowBtn)
			{
				GameObject.Destroy(openPresentationWindowBtn.gameObject);
				openPresentationWindowBtn = null;
			}

			if (null != closePresentationWindowBtn)
			{
				GameObject.Destroy(closePresentationWindowBtn.gameObject);
				closePresentationWindowBtn = null;
			}
		}
    }
}
