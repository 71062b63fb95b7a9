/*
 * Exposes entry points for inviting, checking and cancelling invitations for lists of
 * IUserRelationship contacts. It holds inspector references to an AddressBookDialogManager and a
 * NORVATECPanelAddressBookController.
 */
using FriendGraph;
using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.AddressBook;
using VRMeeting.AgoraRtm;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    public class AddressBookMultipleInviteController : MonoBehaviour
    {
        [SerializeField]
        private AddressBookDialogManager addressBookDialogManager;

        [SerializeField]
        private NORVATECPanelAddressBookController norvaTecPanelAddressBookController;

        /// <summary>
        /// Returns at once without calling completedCallback, so callers cannot rely on it to
        /// signal completion.
        /// </summary>
        public void inviteMultipleFriends(List<FriendGraph.IUserRelationship> groupMemberList, bool fromGroup, Action<bool> completedCallback)
        {
        }

        public void checkInvitedMultipleFriendsStatus(List<FriendGraph.IUserRelationship> groupMemberList, bool fromGroup, Action<bool> completedCallback)
        {
        }

        public void CancelAllInvite()
        {
        }

        public void CancelInvite(List<IUserRelationship> groupMemberList)
        {
        }

        /// <summary>
        /// Returns null, so callers must check the result before iterating it.
        /// </summary>
        public List<InvitationData> getPendingInvitationData()
        {
            return null;
        }

        /// <summary>
        /// Returns false for every user.
        /// </summary>
        public bool checkUserPendingInvitationState(IUserRelationship user)
        {
            return false;
        }

        /// <summary>
        /// Returns null regardless of the list passed in, as do checkMemberIsFriend and
        /// checkMemberIsOnline.
        /// </summary>
        private List<IUserRelationship> checkMemberNotWithMe(List<FriendGraph.IUserRelationship> groupMemberList)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every user.
        /// </summary>
        private bool AreIAndFriendAtSameRoom(IUserRelationship user)
        {
            return false;
        }

        private List<IUserRelationship> checkMemberIsFriend(List<FriendGraph.IUserRelationship> groupMemberList)
        {
            return null;
        }

        private List<IUserRelationship> checkMemberIsOnline(List<FriendGraph.IUserRelationship> groupMemberList)
        {
            return null;
        }

        private void showNoFriendsOrOnlineDlg()
        {
        }

        private void showEveryOneWithMeDlg()
        {
        }

        private void showUnableToSendOneUserMeDlg()
        {
        }

        private void showUnableToSendMoreUsersMeDlg(int numbers)
        {
        }

        private void showFirstTimeInvitationSomeFailedDlg()
        {
        }

        private void OnDlgOkPress()
        {
        }

        private void showNotification(int numbers)
        {
        }
    }
}
