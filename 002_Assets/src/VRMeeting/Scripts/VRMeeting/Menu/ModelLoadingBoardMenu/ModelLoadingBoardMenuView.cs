/*
 * Shows the floating hint board used while a 3D model is placed or downloaded. The board is in one
 * of three states. The placement setters change the hint text, colours and placeholder, while
 * SetRequestByName switches to a download message naming the requester, and UpdateNameText writes
 * the text for the current state. Awake picks the valid-placement hint key from the dominant
 * controller's render model and hand-tracking support, and it records the Inspector colours as the
 * valid colours. The board moves or turns only when a caller invokes SetFloorPosition or
 * UpdateViewTransform.
 */
using CommonComponent;
using UnityEngine;
using TMPro;
using SmartLocalization;
using VRMeeting.Events.NORVATEC;
using VRMeeting;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    public class ModelLoadingBoardMenuView : MenuView
    {
        /// <summary>
        /// Chosen once in Awake and null before that.
        /// </summary>
        private string StringKey_ValidPosition = null;
        private const string StringKey_ValidPosition_PAC = "STRING_ModelPlacingHint_ValidPosition_pac";
        private const string StringKey_ValidPosition_HandTracking = "STRING_ModelPlacingHint_ValidPosition_Trigger_and_HandTracking";
        private const string StringKey_ValidPosition_Trigger = "STRING_ModelPlacingHint_ValidPosition_Trigger";
        
        private const string StringKey_InvalidPosition = "STRING_ModelPlacingHint_InvalidPosition";

        /// <summary>
        /// Overwritten in Awake with nameText's own colour, so the black default remains only when
        /// nameText is unassigned.
        /// </summary>
        private Color validHintTextColor = Color.black;
        [SerializeField]
        private Color invalidHintTextColor = Color.white;

        /// <summary>
        /// Overwritten in Awake with hintBackgroundImage's colour, so the default remains only when
        /// no image is assigned.
        /// </summary>
        private Color validHintBgColor = Color.black;
        [SerializeField]
        private Color invalidHintBgColor = Color.red;

        private enum State
        {
            ValidPosition, InvalidPosition, Downloading
        }

        [SerializeField]
        private TextMeshPro loadingText;

        [SerializeField]
        private TMPro.TextMeshProUGUI nameText;

        [SerializeField]
        private Image hintBackgroundImage;

        [SerializeField]
        private GameObject placeHolder;

        [SerializeField]
        private GameObject loadingAnim;

        public static readonly float MenuHeight = 1.5f;

        Transform faceTarget;
        Transform followTarget;

        const string downloadKey = "STRING_LoadingMsg_Download";
        const string modelKey = "STRING_LoadingMsg_3dModel";
        const string requestedKey = "STRING_LoadingMsg_Requested";

        /// <summary>
        /// Starts as ValidPosition, the enum's first value, until one of the state setters runs.
        /// </summary>
        State currentState;

        string requestBy = string.Empty;

		private void Awake()
		{
			if(null != nameText)
			{
				validHintTextColor = nameText.color;
			}
			if(null != hintBackgroundImage)
			{
				validHintBgColor = hintBackgroundImage.color;
			}

            // Uses the right controller's render model when the right hand is dominant, otherwise
            // the left controller's.
            CommonComponent.VRControllerRenderModelType renderModelType = VRSystem.instance.RightControllerManager.isDominantHand
                ? VRSystem.instance.RightControllerManager.GetRenderModelType() : VRSystem.instance.LeftControllerManager.GetRenderModelType();

            Debug.Log("[ModelLoadingBoardMenuView][Awake] renderModelType " + renderModelType);

            // Phone render models get their own hint. Other controllers get the hand-tracking hint
            // when the device supports hand tracking, and the trigger-only hint otherwise.
            if (renderModelType == CommonComponent.VRControllerRenderModelType.Phone)
            {
                StringKey_ValidPosition = StringKey_ValidPosition_PAC;
            }
            else
            {
                if(VRSystem.instance.IsCurrentDeviceSupportHandTracking)
                {
                    StringKey_ValidPosition = StringKey_ValidPosition_HandTracking;
                }
                else
                {
                    StringKey_ValidPosition = StringKey_ValidPosition_Trigger;
                }
            }
            Debug.Log("[ModelLoadingBoardMenuView][Awake] StringKey_ValidPosition " + StringKey_ValidPosition);
        }

        private void OnEnable()
        {
            // The subscription exists only while the board is enabled. A language change made
            // while it is disabled shows up only when a later state setter calls UpdateNameText.
            EventBus.StartListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChanged);
        }

        private void OnNORVATECSettingsChanged(NORVATECSettingsChangedEvent theEvent)
        {
            // Only the language setting triggers a text refresh; other settings items are ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                ChangeLanguage();
            }
        }

        void ChangeLanguage()
        {
            UpdateNameText();
        }

        public void ChangeProgress(float progress = -1.0f)
        {
            if(null != loadingText)
            {
                // A negative value, including the default -1, clears the label. Otherwise the
                // value is clamped to 0..1 and truncated to a whole percent, so 0.456 gives "45%"
                // and 1.7 gives "100%".
                if(progress < 0f)
                {
                    loadingText.text = "";
                }
                else
                {
                    loadingText.text = ((int)(Mathf.Clamp01(progress) * 100)).ToString() + "%";
                }
            }
        }

        public void SetRequestByName(string by)
        {
            // This is the only place that enters Downloading; the placement setters switch back
            // out of it.
            currentState = State.Downloading;
            requestBy = by;
            UpdateNameText();
        }

        void UpdateNameText()
        {
            // Returns early without changing state, so the state set by the caller still holds for
            // the next refresh.
            if(null == nameText)
            {
				Debug.LogError("[ModelLoadingBoardMenuView][UpdateNameText][Leave] nameText is null");
                return;
            }
             
            string text = string.Empty;

            switch(currentState)
            {
                case State.InvalidPosition:
                    text = LanguageManager.Instance.GetTextValue(StringKey_InvalidPosition);
                    break;
                case State.ValidPosition:
                    text = LanguageManager.Instance.GetTextValue(StringKey_ValidPosition);
                    break;
                case State.Downloading:
                    text = GetDownloadMessage(requestBy);
                    break;
            }

            nameText.text = text;
        }

        public void SetFacingTarget(Transform faceTarget)
        {
            this.faceTarget = faceTarget;
        }

        public void SetFollowTarget(Transform followTarget)
        {
            this.followTarget = followTarget;
        }

        public void SetFloorPosition(Vector3 position)
        {
            if(null == followTarget)
            {
                // The board moves here only when no follow target is set, and it is raised
                // MenuHeight above the given point, so (2, 0, 3) puts it at (2, 1.5, 3).
                transform.position = position + Vector3.up * MenuHeight; 
            }
        }

        public void UpdateViewTransform()
        {
            if (faceTarget != null)
            {
                // Forward points from the face target towards the board, with the vertical
                // component removed so the board turns only around the vertical axis.
                Vector3 forward = transform.position - faceTarget.position;
                forward.y = 0;
                transform.forward = forward;
            }

            if (followTarget != null)
            {
                // Following overrides any position set by SetFloorPosition, placing the board
                // MenuHeight above the follow target on each call.
                Vector3 followPos = followTarget.position + Vector3.up * MenuHeight;
                transform.position = followPos;
            }
        }

        public void StopLoadingAnimation()
        {
            // The loading animation and the placeholder are swapped, and each activeSelf check
            // skips a SetActive call that would not change anything.
            if(loadingAnim.activeSelf)
            {
                loadingAnim.SetActive(false);
            }

            if(!placeHolder.activeSelf)
            {
                placeHolder.SetActive(true);
            }
        }

        public void StartLoadingAnimation()
        {
            if(placeHolder.activeSelf)
            {
                placeHolder.SetActive(false);
            }

            if(!loadingAnim.activeSelf)
            {
                loadingAnim.SetActive(true);
            }
        }

        public void SetValidPositionState()
        {
            currentState = State.ValidPosition;

            // Valid placement shows the placeholder and invalid placement hides it. Text and
            // colours are then switched to the matching pair.
            if(!placeHolder.activeSelf)
            {
                placeHolder.SetActive(true);
            }

            UpdateNameText();

            if(null != nameText)
            {
                nameText.color = validHintTextColor;
            }

            if(null != hintBackgroundImage)
            {
                hintBackgroundImage.color = validHintBgColor;
            }
        }

        public void SetInvalidPositionState()
        {
            currentState = State.InvalidPosition;

            if(placeHolder.activeSelf)
            {
                placeHolder.SetActive(false);
            }

            UpdateNameText();

            if(null != nameText)
            {
                nameText.color = invalidHintTextColor;
            }

            if(null != hintBackgroundImage)
            {
                hintBackgroundImage.color = invalidHintBgColor;
            }
        }

        string GetDownloadMessage(string _by)
        {
            // Builds two lines from three localized pieces: the download and 3D model texts, then
            // the requested text followed by the requester's name. An empty name leaves the second
            // line ending in a space.
            string text="";
            string downloadTxt = LanguageManager.Instance.GetTextValue(downloadKey);
            string modelTxt = LanguageManager.Instance.GetTextValue(modelKey);
            string requestedTxt = LanguageManager.Instance.GetTextValue(requestedKey);

            text += downloadTxt + " " + modelTxt;
            text += "\n" + requestedTxt + " " + _by;

            return text;
        }
    }
}
