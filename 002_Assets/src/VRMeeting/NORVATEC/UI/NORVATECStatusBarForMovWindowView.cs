/*
 * Status bar for movie content windows, built on NORVATECStatusBarBaseView. It adds localized
 * hints for the playback buttons. It mirrors publish, cast and owner-name changes onto the control
 * view of Video360SphereManager, so that view shows the same state. It also tracks whether the
 * video is 360 degrees: when it is, every request-control override calls the base version first
 * and then forces both request buttons disabled. Switching between the requester bar and the
 * control bar hides or shows extra elements. The empty SetControlBarShow override makes show and
 * hide requests for the control bar do nothing.
 */
using CommonComponent;
using UnityEngine;
using TMPro;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Events.NORVATEC;
using VRMeeting.Events.UI;
using ControllerCode;

namespace VRMeeting.NORVATEC.UI
{
	public class NORVATECStatusBarForMovWindowView : NORVATECStatusBarBaseView
	{
        [SerializeField] private GameObject video360Btn = null;
        [SerializeField] private TextMeshProUGUI enter360ModeBtnHintText = null;
        [SerializeField] private TextMeshProUGUI replayBtnHintText = null;
		[SerializeField] private TextMeshProUGUI playBtnHintText = null;
		[SerializeField] private TextMeshProUGUI pauseBtnHintText = null;
		[SerializeField] private TextMeshProUGUI stopBtnHintText = null;
		[SerializeField] private TextMeshProUGUI muteBtnHintText = null;
		[SerializeField] private TextMeshProUGUI unmuteBtnHintText = null;
		/// <summary>
		/// Elements that SwitchToRequesterBar deactivates and SwitchToControlBar activates again.
		/// </summary>
		[SerializeField] private GameObject[] hideControlBarElementsOnRequestSide = null;
		#region Inherit Methods
		/// <summary>
		/// Set only by SetVideoIs360. The request-control overrides read it after their base call.
		/// </summary>
		bool is360Video=false;
		/// <summary>
		/// Runs the base hints first, then these. Each label is null-checked, so a prefab that
		/// lacks some labels still works.
		/// </summary>
		protected override void SetupL10nHintTexts()
		{
			base.SetupL10nHintTexts();
			
			if (null != enter360ModeBtnHintText)
			{
				enter360ModeBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
				("STRING_ContentWindow_WebViPlayer_Enter360ModeBtn_Hint");
			}
			
			if (null != replayBtnHintText)
			{
				replayBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
				("STRING_ContentWindow_WebViPlayer_ReplayBtn_Hint");
			}
			
			if (null != playBtnHintText)
			{
				playBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
				("STRING_ContentWindow_WebViPlayer_PlayBtn_Hint");
			}

			if (null != pauseBtnHintText)
			{
				pauseBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
				("STRING_ContentWindow_WebViPlayer_PauseBtn_Hint");
			}

			if (null != stopBtnHintText)
			{
				stopBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
				("STRING_ContentWindow_WebViPlayer_StopBtn_Hint");
			}

			if (null != muteBtnHintText)
			{
				muteBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
				("STRING_ContentWindow_WebViPlayer_MuteBtn_Hint");
			}

			if (null != unmuteBtnHintText)
			{
				unmuteBtnHintText.text = SmartLocalization.LanguageManager.Instance.GetTextValue
				("STRING_ContentWindow_WebViPlayer_UnmuteBtn_Hint");
			}
		}
        /// <summary>
        /// Only logs. The base version is not called.
        /// </summary>
        public override void ShowUpSellBtns()
        {
            Debug.Log("[NORVATECStatusBarForMovWindowView][ShowUpSellBtns] Free user can use publish btn for movie file");
        }
		/// <summary>
		/// UnCast特定螢幕不對外播放
		/// </summary>
        public void UnCastToScreenBtnToNormal(int screenIndex)
        {
            Debug.Log($"[NORVATECStatusBarForMovWindowView][UnCastToScreenBtnToNormal] screenIndex:{screenIndex}");
			castToScreenSubMenu.ShowCastBtn(screenIndex);
            castToScreenSubMenu.SwitchToOpenCastToScreenSubMenuBtn();
        }
		/// <summary>
		/// This override and the three after it follow the same order: base state first, then the
		/// same call on the 360-sphere control view.
		/// </summary>
		public override void SwitchToPublishBtn()
		{
			Debug.Log("[NORVATECStatusBarForMovWindowView][SwitchToPublishBtn]");
            base.SwitchToPublishBtn();
            JalveVik.Video360SphereManager.Instance.ControlView.SwitchToPublishBtn();
		}
		public override void SwitchToOpenCastToScreenSubMenuBtn()
		{
			Debug.Log("[NORVATECStatusBarForMovWindowView][SwitchToOpenCastToScreenSubMenuBtn]");
            base.SwitchToOpenCastToScreenSubMenuBtn();
            JalveVik.Video360SphereManager.Instance.ControlView.SwitchToOpenCastToScreenSubMenuBtn();
		}
		public override void SwitchToPublishBtnLock()
		{
			Debug.Log("[NORVATECStatusBarForMovWindowView][SwitchToPublishBtnLock]");

            base.SwitchToPublishBtnLock();
            JalveVik.Video360SphereManager.Instance.ControlView.SwitchToPublishBtnLock();
		}
		public override void SwitchToOpenCastToScreenSubMenuLock()
		{
			Debug.Log("[NORVATECStatusBarForMovWindowView][SwitchToOpenCastToScreenSubMenuLock]");
            base.SwitchToOpenCastToScreenSubMenuLock();
            JalveVik.Video360SphereManager.Instance.ControlView.SwitchToOpenCastToScreenSubMenuLock();
		}
		/// <summary>
		/// The owner name is also pushed to the 360-sphere control view.
		/// </summary>
		public override void SetOwnerName(string inStr)
        {
            base.SetOwnerName(inStr);
            JalveVik.Video360SphereManager.Instance.ControlView.SetOwnerName(inStr);
        }
		public override void ReEnableOwnerName()
		{
            base.ReEnableOwnerName();
            JalveVik.Video360SphereManager.Instance.ControlView.ReEnableOwnerName();
        }
        public void SetVideoIs360(bool is360Video)
        {
            Debug.Log($"[NORVATECStatusBarForMovWindowView][SetVideoIs360] is360Video:{is360Video}");
            this.is360Video = is360Video;
            // The 360 button is shown or hidden to match the flag.
            EnableVideo360Btn(is360Video);
            // Disables request control only when the video is 360. Setting false does not enable
            // the request buttons again, so the caller must call SetRequestControlBtnEnable(true)
            // for that.
            if(is360Video){
                SetRequestControlBtnEnable(false);
            }
        }
        public void EnableVideo360Btn(bool isEnable)
        {
            if (null != video360Btn)
            {
                video360Btn.SetActive(isEnable);
            }
        }
        /// <summary>
        /// The force-disable must come after the base call so that its disabled state wins. For
        /// example, SetRequestControlBtnEnable(true) on a 360 video lets the base enable the
        /// buttons, then disables both again.
        /// </summary>
        public override void SetRequestControlBtnEnable(bool inEnable)
        {
            base.SetRequestControlBtnEnable(inEnable);
            if(!is360Video){
                return;
            }
            Debug.Log($"[NORVATECStatusBarForMovWindowView][SetRequestControlBtnEnable] inEnable:{inEnable}, is360VideoMode:{is360Video}, force disable request btn");
            ForceDisableRequestBtn();
        }
        /// <summary>
        /// Same rule as SetRequestControlBtnEnable: base switch, then force-disable when the video
        /// is 360.
        /// </summary>
        public override void SwitchToRequestControlBtn()
        {
            Debug.Log("[NORVATECStatusBarForMovWindowView][SwitchToRequestControlBtn]");
            base.SwitchToRequestControlBtn();
            if(!is360Video){
                return;
            }
            Debug.Log($"[NORVATECStatusBarForMovWindowView][SwitchToRequestControlBtn] is360VideoMode:{is360Video}, force disable request btn");
            ForceDisableRequestBtn();
        }
        public override void SwitchToRequesterBar()
		{
			base.SwitchToRequesterBar();

			// The requester bar is looked up in controlBars by the ControlBarType.Requester index.
			// Both bar switches activate this same object and differ only in how they set
			// hideControlBarElementsOnRequestSide.
			GameObject requesterBarGo = controlBars[(int)ControlBarType.Requester];
			if (null == requesterBarGo)
			{
				Debug.Log("[NORVATECStatusBarForMovWindowView][SwitchToRequesterBar] controlBar is null");
				return;
			}

			requesterBarGo.SetActive(true);
		    foreach (GameObject Go in hideControlBarElementsOnRequestSide)
		    {
		        Go.SetActive(false);
			}
		}
        /// <summary>
        /// Same rule as SwitchToRequestControlBtn for the un-request button.
        /// </summary>
        public override void SwitchToUnRequestControlBtn()
        {
            Debug.Log("[NORVATECStatusBarForMovWindowView][SwitchToUnRequestControlBtn]");
            base.SwitchToUnRequestControlBtn();
            if(!is360Video){
                return;
            }
            Debug.Log($"[NORVATECStatusBarForMovWindowView][SwitchToUnRequestControlBtn] is360VideoMode:{is360Video}, force disable request btn");
            ForceDisableRequestBtn();
        }
        /// <summary>
        /// Shows the requester bar object as well, but brings back the elements that
        /// SwitchToRequesterBar hid.
        /// </summary>
        public override void SwitchToControlBar()
		{
			base.SwitchToControlBar();

			GameObject requesterBarGo = controlBars[(int)ControlBarType.Requester];
			if (null == requesterBarGo)
			{
				Debug.Log("[NORVATECStatusBarForMovWindowView][SwitchToControlBar] controlBar is null");
				return;
			}

			requesterBarGo.SetActive(true);
			foreach (GameObject Go in hideControlBarElementsOnRequestSide)
			{
				Go.SetActive(true);
			}
		}
		/// <summary>
		/// Left empty, so requests to show or hide the control bar have no effect on this bar.
		/// </summary>
		public override void SetControlBarShow(bool inShow)
        {
        }
        #endregion
		
		#region Methods
		/// <summary>
		/// Disables both request buttons but leaves them active, so they stay visible in a disabled
		/// state.
		/// </summary>
		private void ForceDisableRequestBtn()
		{
			Debug.Log("[NORVATECStatusBarForMovWindowView][ForceDisableRequestBtn][Enter]");
			if (null != requestControlBtn)
			{
				requestControlBtn.SetBtnEnable(false);
			}
			if (null != unRequestControlBtn)
			{
				unRequestControlBtn.SetBtnEnable(false);
			}

			Debug.Log("[NORVATECStatusBarForMovWindowView][ForceDisableRequestBtn][Leave]");
		}
		#endregion
	}
}
