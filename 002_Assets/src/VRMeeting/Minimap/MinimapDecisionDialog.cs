/*
 * Confirms a room entry from the minimap. SetRoomInformation stores the room's portal and running
 * session and writes the room name into the localized title and body. The Enter button may save
 * the skip-confirmation choice, then builds a fresh portal model placed at the dialog and raises
 * the transit event before the close-minimap event. Cancel only hides the dialog.
 */
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using VRMeeting.Events.Minimap;

namespace VRMeeting.Minimap
{
    /// <summary>
    /// Asks before the minimap enters a room: Enter opens the room's portal (into its running session, if one is given)
    /// and closes the minimap; "don't show again" makes the minimap enter rooms without asking.
    /// </summary>
    public class MinimapDecisionDialog : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI contentText;
        [SerializeField] private Toggle dontShowAgainToggle;

        /// <summary>
        /// Kept from SetRoomInformation. Enter reads only its room id, token, password and scene
        /// key into a new model, so this object's own fields are never changed here.
        /// </summary>
        private AltatroSuperAppPortalModel portalData;
        private DynamicSessionData sessionData;

        public void SetRoomInformation(string roomToken, string roomName, AltatroSuperAppPortalModel portalData, DynamicSessionData dynamicSessionData)
        {
            Debug.Log("[MinimapDecisionDialog][SetRoomInformation] " + roomName + " (" + roomToken + ")");
            this.portalData = portalData;
            sessionData = dynamicSessionData;
            // Each localized string is a format pattern, and the room name fills its first
            // placeholder in both the title and the body.
            titleText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Title"), roomName);
            contentText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Content"), roomName);
            // Reset on every call, so a reused dialog doesn't carry the previous room's choice.
            dontShowAgainToggle.isOn = false;
        }

        public void OnEnterButtonClicked()
        {
            Debug.Log("[MinimapDecisionDialog][OnEnterButtonClicked] don't show again: " + dontShowAgainToggle.isOn);
            // Only a ticked box writes the flag, and an unticked box leaves an earlier true as it
            // was.
            if (dontShowAgainToggle.isOn)
            {
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.MapSkipConfirmDialog = true;
            }
            // A new model takes the open position and rotation from the dialog's own transform, so
            // the portal opens where the dialog stands.
            AltatroSuperAppPortalModel portal = new AltatroSuperAppPortalModel();
            portal.RoomId = portalData.RoomId;
            portal.RoomToken = portalData.RoomToken;
            portal.Password = portalData.Password;
            portal.sceneKey = portalData.sceneKey;
            portal.OpenOnPosition = transform.position;
            portal.OpenOnRotation = transform.rotation.eulerAngles;
            // The dialog hides itself before the events go out. The transit event carries the
            // stored session as given, which may be null when no session was passed in.
            gameObject.SetActive(false);
            EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(portal, sessionData));
            EventBus.TriggerEvent(new CloseMinimapEvent());
        }

        public void OnCancelButtonClicked()
        {
            Debug.Log("[MinimapDecisionDialog][OnCancelButtonClicked]");
            gameObject.SetActive(false);
        }
    }
}
