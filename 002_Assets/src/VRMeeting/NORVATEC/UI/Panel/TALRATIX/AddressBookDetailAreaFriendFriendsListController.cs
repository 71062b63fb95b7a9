using System;
using FriendGraph;
using UnityEngine;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>A friend's friends, opened from their profile's "view more"; back returns to the profile.</summary>
    public class AddressBookDetailAreaFriendFriendsListController : MonoBehaviour
    {
        public Action<IUserRelationship> backCallback;

        private IUserRelationship targetFriend;

        public void SetTargetFriend(IUserRelationship friend)
        {
            targetFriend = friend;
        }

        public void ResetData()
        {
            backCallback = null;
        }

        public void OnBackButtonPress()
        {
            backCallback?.Invoke(targetFriend);
        }
    }
}
