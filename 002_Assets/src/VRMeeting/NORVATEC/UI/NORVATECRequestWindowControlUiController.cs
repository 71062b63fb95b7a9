/*
 * Lets a window's owner answer a room member's request for control. The member is shown by name,
 * accepting makes them co-owner through the parent window, and rejecting sends a message that the
 * requester's device matches to its own id. The parent stack object and the requester id must both
 * be set before either button is pressed.
 */
using TMPro;
using UnityEngine;
using VRMeeting.Multiplayer;
using VRMeeting.NORVATEC.UI.ContentWindow;
using VRMeeting.Users;

namespace VRMeeting.NORVATEC.UI
{
    /// <summary>
    /// The owner's answer to a room member asking for control of a published window: accepting makes the member the
    /// window's co-owner, rejecting tells the member so.
    /// </summary>
    public class NORVATECRequestWindowControlUiController : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI requesterNameText;

        private NORVATECUiStackObj parentUi;
        private string requesterId = string.Empty;

        public void SetParentUiRef(NORVATECUiStackObj inParentUi)
        {
            parentUi = inParentUi;
        }

        public void SetRequesterIdAndShowInfo(string inRequesterId)
        {
            requesterId = inRequesterId;
            User tempRequester = VRMeetingDataManager.instance.UsersData.GetOnlineUser(inRequesterId);
            // A user found online shows by profile name; a requester not found online shows by id
            // instead.
            requesterNameText.text = null != tempRequester ? tempRequester.Profile.Name : inRequesterId;
        }

        public void Show(bool inShow)
        {
            gameObject.SetActive(inShow);
        }

        public void OnAcceptBtnClick()
        {
            Debug.Log("[NORVATECRequestWindowControlUiController][OnAcceptBtnClick] requester : " + requesterId);
            Show(false);
            ((NORVATECContentWindowBaseController)parentUi).SetCoOwner(requesterId);
        }

        public void OnRejectBtnClick()
        {
            Debug.Log("[NORVATECRequestWindowControlUiController][OnRejectBtnClick] requester : " + requesterId);
            Show(false);
            // Guid and owner id name the window, and the requester id lets that member's device
            // clear its waiting UI.
            VRMeetingMultiplayerManager.instance.SendNORVATECRejectRequestControlContentWindowMessage(
                parentUi.MyPublishedContentWindowData.guid,
                parentUi.MyPublishedContentWindowData.ownerId,
                requesterId);
        }
    }
}
