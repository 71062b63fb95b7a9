/*
 * Drives one contact row in the address book UI, turning user relationship data into name, status,
 * location, head icon and mutual-friend display on an AddressBookContactItemView. SetUser is the
 * entry point: it stores the relationship, fills the name fields with search highlighting, fetches
 * online status and location from VRMeetingAddressBookDataManager, and then fills tab-specific
 * mutual-friend and friendship details. Afterwards, status can change through a FriendGraph event
 * on the Chat tab, through an immediate fetch, or through a delayed refetch started by
 * RefreshUserOnlineAndLocation. Hover flags decide whether DisableButtons may hide the action
 * buttons, and isDefaultHeadIcon makes the icon-swap calls idempotent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using FriendGraph;
using UnityEngine;
using VRMeeting.AddressBook;
using VRMeeting.Events.FriendGraph;
using VRMeeting.Users;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>
    /// Contact row controller; it assumes the inherited view is an AddressBookContactItemView and
    /// casts it on every UI call.
    /// </summary>
    public class AddressBookContactItemController : AddressBookUserItemController
    {
        /// <summary>
        /// Optional; EnableCollider does nothing while it is unassigned.
        /// </summary>
        [SerializeField]
        private Collider contactItemCollider;

        public Action<IUserRelationship> acceptCallback;

        public Action<IUserRelationship> rejectCallback;

        /// <summary>
        /// Invoked by OnUserPressed with the relationship currently held by this row.
        /// </summary>
        public Action<IUserRelationship> selectedCallback;

        public Action<IUserRelationship> hoverInCallback;

        /// <summary>
        /// Starts true, so the first DisplayHeadIcon call loads the real icon and the first
        /// DisplayDefaultHeadIcon call does nothing.
        /// </summary>
        private bool isDefaultHeadIcon = true;

        /// <summary>
        /// The two hover flags gate DisableButtons: buttons are hidden only when both are false.
        /// </summary>
        private bool isHoverOnButton;

        private bool isHoverOnUserItem;

        /// <summary>
        /// Wait before the delayed refetch; RefreshUserOnlineAndLocation overwrites it on every
        /// call.
        /// </summary>
        private float refreshUserOnlineAndLocationDelaySeconds = 3f;

        /// <summary>
        /// Holds the pending delayed-refresh enumerator, and is null when none is pending; the
        /// request callbacks and OnEnable reset it.
        /// </summary>
        private IEnumerator refreshUserOnlineAndLocationCoroutine;

        /// <summary>
        /// SetUser replaces this list and may set it to null; the mutual-friend icon methods pass
        /// it to the view as it is.
        /// </summary>
        private List<string> mutulFriendsHeadIconUrls = new List<string>();

        private void OnEnable()
        {
            // Dropping any stale enumerator lets the next RefreshUserOnlineAndLocation call build
            // a fresh one after re-enable.
            refreshUserOnlineAndLocationCoroutine = null;
            ((AddressBookContactItemView)(object)base.addressBookUserItemView).ChangeLanguage();
            // Paired with the StopListeningEvent in OnDisable, so only enabled rows react to
            // status pushes.
            EventBus.StartListeningEvent<FriendGraphOtherUserOnlineStatusChanged>(OnFriendGraphOtherUserOnlineStatusChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<FriendGraphOtherUserOnlineStatusChanged>(OnFriendGraphOtherUserOnlineStatusChanged);
            // Resetting both hover flags here means a re-enabled row does not inherit a stale
            // hover state that would keep its buttons visible.
            isHoverOnButton = false;
            isHoverOnUserItem = false;
            (base.addressBookUserItemView as AddressBookContactItemView).DisplayButtons(show: false);
            ((MonoBehaviour)this).CancelInvoke("DisableButtons");
        }

        /// <summary>
        /// Applies a pushed status change only while the Chat tab is active and only when the
        /// event's user Iri equals this row's Iri, so events for other users are ignored.
        /// </summary>
        private void OnFriendGraphOtherUserOnlineStatusChanged(FriendGraphOtherUserOnlineStatusChanged arg1)
        {
            if (NORVATECPanelAddressBookController.isTab(NORVATECPanelAddressBookController.ActiveTab.Chat) && arg1 != null && (userRelationship as IUser) != null && ((IIri)userRelationship).Iri != null && arg1.userIri == ((IIri)userRelationship).Iri)
            {
                UpdateCurrentOnlineStautsAndLocationUI(arg1.onlineStatusType);
            }
        }

        /// <summary>
        /// Maps the enum form of a status onto the view; any value without a case is logged and
        /// shown as unknown. Location is left untouched here.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(UserStatus onlineStatusType)
        {
            switch (onlineStatusType)
            {
            case UserStatus.Online:
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusOnline();
                break;
            case UserStatus.Busy:
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusBusy();
                break;
            case UserStatus.Offline:
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusOffline();
                break;
            case UserStatus.BeRightBack:
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusBeRightBack();
                break;
            case UserStatus.DoNotDisturb:
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusDoNotDistrub();
                break;
            default:
                Debug.LogWarning($"[AddressBookContactItemController][UpdateCurrentOnlineStautsAndLocationUI] unsupport onlineStatusType == {onlineStatusType}");
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusUnknown();
                break;
            }
        }

        /// <summary>
        /// Delayed variant of UpdateUserOnlineAndLocation; it clears
        /// refreshUserOnlineAndLocationCoroutine in both callbacks so a later call can schedule a
        /// new refresh.
        /// </summary>
        private IEnumerator RefreshUserOnlineAndLocationCoroutine()
        {
            // The delay field is read when the coroutine first runs, which happens after
            // RefreshUserOnlineAndLocation has stored the new delay.
            yield return (object)new WaitForSeconds(refreshUserOnlineAndLocationDelaySeconds);
            // Requests data for this single user, with the current Unix time in milliseconds as
            // the request time.
            VRMeetingAddressBookDataManager.instance.GetUsersOnlineLocationsAndStatuses(new IUser[1] { userRelationship }, "vvh", DateTimeOffset.Now.ToUnixTimeMilliseconds(), delegate(List<UserOnLineLocationInfo> infos, long reqTime)
            {
                // Only a reply with exactly one entry is used, since exactly one user was
                // requested.
                if (infos != null && infos.Count == 1)
                {
                    UserOnLineLocationInfo userOnLineLocationInfo = infos[0];
                    UpdateCurrentOnlineStautsAndLocationUI(userOnLineLocationInfo.OnlineStatus, userOnLineLocationInfo.OnlineLocation);
                }
                else
                {
                    Debug.LogError((object)"[AddressBookContactItemController][RefreshUserOnlineAndLocationCoroutine][OnSuccess] info is null");
                    // Empty strings match no known status, so the row shows an unknown status and
                    // an empty location.
                    UpdateCurrentOnlineStautsAndLocationUI("", "");
                }
                refreshUserOnlineAndLocationCoroutine = null;
            }, delegate(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError((object)("[AddressBookContactItemController][RefreshUserOnlineAndLocationCoroutine][OnFailed] " + errorResponse.Msg));
                UpdateCurrentOnlineStautsAndLocationUI("", "");
                refreshUserOnlineAndLocationCoroutine = null;
            });
        }

        /// <summary>
        /// Immediate status and location fetch for this row, called by SetUser; unlike the delayed
        /// version it touches no coroutine state.
        /// </summary>
        private void UpdateUserOnlineAndLocation()
        {
            VRMeetingAddressBookDataManager.instance.GetUsersOnlineLocationsAndStatuses(new IUser[1] { userRelationship }, "vvh", DateTimeOffset.Now.ToUnixTimeMilliseconds(), delegate(List<UserOnLineLocationInfo> infos, long reqTime)
            {
                if (infos != null && infos.Count == 1)
                {
                    UserOnLineLocationInfo userOnLineLocationInfo = infos[0];
                    Debug.Log((object)("[AddressBookContactItemController][UpdateUserOnlineAndLocation] id:" + ((IUser)userRelationship).PreferredUsername + " info.OnlineStatus:" + userOnLineLocationInfo.OnlineStatus + " info.OnlineLocation:" + userOnLineLocationInfo.OnlineLocation));
                    UpdateCurrentOnlineStautsAndLocationUI(userOnLineLocationInfo.OnlineStatus, userOnLineLocationInfo.OnlineLocation);
                }
                else
                {
                    Debug.LogError((object)"[AddressBookContactItemController][UpdateUserOnlineAndLocation][OnSuccess] info is null");
                    UpdateCurrentOnlineStautsAndLocationUI("", "");
                }
            }, delegate(FriendGraphSession session, long requestTime, ErrorResponse errorResponse)
            {
                Debug.LogError((object)("[AddressBookContactItemController][UpdateUserOnlineAndLocation][OnFailed] " + errorResponse.Msg));
                UpdateCurrentOnlineStautsAndLocationUI("", "");
            });
        }

        /// <summary>
        /// Maps the backend status string onto the view with exact, case-sensitive comparisons. A
        /// null status is treated as offline with no location. The location is hidden for "offline"
        /// and shown for every other non-null value, including unknown ones.
        /// </summary>
        private void UpdateCurrentOnlineStautsAndLocationUI(string OnlineStatus, string OnlineLocation)
        {
            if (OnlineStatus != null)
            {
                if (OnlineStatus.Equals("offline"))
                {
                    ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusOffline();
                }
                else if (OnlineStatus.Equals("online"))
                {
                    ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusOnline();
                }
                else if (OnlineStatus.Equals("busy"))
                {
                    ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusBusy();
                }
                else if (OnlineStatus.Equals("idle"))
                {
                    ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusIdle();
                }
                else if (OnlineStatus.Equals("be-right-back"))
                {
                    ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusBeRightBack();
                }
                else if (OnlineStatus.Equals("do-not-disturb"))
                {
                    ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusDoNotDistrub();
                }
                else
                {
                    Debug.LogWarning((object)("[AddressBookContactItemController][UpdateCurrentOnlineStautsAndLocationUI] unknown OnlineStatus == " + OnlineStatus));
                    ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusUnknown();
                }
                // The location is cleared for offline users even when the backend sent one.
                if (OnlineStatus.Equals("offline"))
                {
                    (base.addressBookUserItemView as AddressBookContactItemView).SetLocationInfo("");
                }
                else
                {
                    (base.addressBookUserItemView as AddressBookContactItemView).SetLocationInfo(OnlineLocation);
                }
            }
            else
            {
                Debug.LogWarning((object)"[AddressBookContactItemController][UpdateCurrentOnlineStautsAndLocationUI] user.OnlineStatus == null  from BE");
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusOffline();
                (base.addressBookUserItemView as AddressBookContactItemView).SetLocationInfo("");
            }
        }

        /// <summary>
        /// Schedules a delayed status and location refetch; while one is still pending, the same
        /// enumerator object is passed to StartCoroutine again instead of a new one being created.
        /// </summary>
        public void RefreshUserOnlineAndLocation(float delaySeconds)
        {
            if (refreshUserOnlineAndLocationCoroutine == null)
            {
                refreshUserOnlineAndLocationCoroutine = RefreshUserOnlineAndLocationCoroutine();
            }
            // Must be set before StartCoroutine, because the coroutine reads the delay on its
            // first step.
            refreshUserOnlineAndLocationDelaySeconds = delaySeconds;
            ((MonoBehaviour)this).StartCoroutine(refreshUserOnlineAndLocationCoroutine);
        }

        /// <summary>
        /// Wraps a case-insensitive leading match of the keyword in mark tags, for example "Anna"
        /// with "an" gives "&lt;mark&gt;An&lt;/mark&gt;na"; any other input is returned unchanged.
        /// </summary>
        private static string MarkSearchKeywordOnName(string name, string searchKeyword)
        {
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(searchKeyword) && name.Length >= searchKeyword.Length && name.StartsWith(searchKeyword, ignoreCase: true, culture: null))
            {
                string text = name.Substring(0, searchKeyword.Length);
                string b = name.Substring(searchKeyword.Length);
                name = "<mark>" + text + "</mark>" + b;
            }
            return name;
        }

        /// <summary>
        /// Highlights the first case-insensitive occurrence of the keyword anywhere in the name,
        /// keeping the name's own casing. For example, "Alexander" with "XAN" finds index 2, Remove
        /// gives "Aleder", Substring gives "xan", and Insert gives
        /// "Ale&lt;mark=#FAAF3F6A&gt;xan&lt;/mark&gt;der". An empty keyword or no match returns the
        /// name unchanged.
        /// </summary>
        public static string GenerateHighlightText(string name, string searchKeyword)
        {
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(searchKeyword) && name.Length >= searchKeyword.Length && name.ToLower().IndexOf(searchKeyword.ToLower()) >= 0)
            {
                int num = name.ToLower().IndexOf(searchKeyword.ToLower());
                string arg = name.Remove(num, searchKeyword.Length);
                string arg2 = name.Substring(num, searchKeyword.Length);
                string arg3 = $"<mark=#FAAF3F6A>{arg2}</mark>";
                return arg.Insert(num, arg3);
            }
            return name;
        }

        /// <summary>
        /// Binds a relationship to the row; a null relationship is logged and leaves the previous
        /// data in place. Name fields are filled only when showName is true; status fetch and
        /// tab-specific UI always run afterwards.
        /// </summary>
        public void SetUser(IUserRelationship userRelationship, bool showName, bool downloadHeadIconImmediately, string searchKeyword = null, List<string> mutulFriendsHeadIconUrls = null)
        {
            if (userRelationship == null)
            {
                Debug.LogError((object)"[AddressBookContactItemController][SetUser] userRelationship is null.");
                return;
            }
            Debug.Log((object)("[AddressBookContactItemController][SetUser] " + SyncStringUtils.GetHideString(((IUser)userRelationship).Name, 3)));
            this.userRelationship = userRelationship;
            this.mutulFriendsHeadIconUrls = mutulFriendsHeadIconUrls;
            // The display name uses the nickname unless it equals "", in which case it falls back
            // to Name; the preferred username is highlighted with the same keyword.
            if (showName)
            {
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).EnableName();
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetDisplayName(GenerateHighlightText((((INickName)(object)this.userRelationship).NickName == "") ? ((IUser)this.userRelationship).Name : ((INickName)(object)this.userRelationship).NickName, searchKeyword));
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetPreferredName(GenerateHighlightText(((IUser)this.userRelationship).PreferredUsername, searchKeyword));
            }
            else
            {
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).DisableName();
            }
            UpdateUserOnlineAndLocation();
            ShowMutualFriendsUI(userRelationship, downloadHeadIconImmediately, mutulFriendsHeadIconUrls);
        }

        /// <summary>
        /// Fills tab-specific UI and then resolves the friendship status. Chat shows only the head
        /// icon. Search additionally shows location (only while the add-friend UI is open),
        /// mutual-friend text, and hides the mutual-friend block when the list is null or empty.
        /// </summary>
        private void ShowMutualFriendsUI(IUserRelationship userRelationship, bool downloadHeadIconImmediately, List<string> mutulFriendsHeadIconUrls = null)
        {
            if (NORVATECPanelAddressBookController.isTab(NORVATECPanelAddressBookController.ActiveTab.Chat))
            {
                if (downloadHeadIconImmediately)
                {
                    ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetHeadIcon(((IHeadIconDataUrl)(object)this.userRelationship).HeadIconDataUrl);
                }
            }
            else if (NORVATECPanelAddressBookController.isTab(NORVATECPanelAddressBookController.ActiveTab.Search))
            {
                if (NORVATECPanelAddressBookController.showingAddFriendUI)
                {
                    ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetLocationInfo(((IOnlineLocation)(object)userRelationship).OnlineLocation);
                }
                else
                {
                    ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetLocationInfo((string)null);
                }
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetMutualFriendsText(mutulFriendsHeadIconUrls);
                if (this.mutulFriendsHeadIconUrls == null || this.mutulFriendsHeadIconUrls.Count <= 0)
                {
                    ((AddressBookContactItemView)(object)base.addressBookUserItemView).ShowMutualFriends(show: false);
                }
                if (downloadHeadIconImmediately)
                {
                    ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetHeadIcon(((IHeadIconDataUrl)(object)this.userRelationship).HeadIconDataUrl);
                }
            }
            else
            {
                Debug.LogWarning((object)"[AddressBookContactItemController][SetUser] UI not support this tab yet");
            }
            // A non-null status, even an empty one, counts as already known and ends the method
            // here.
            if (((IFriendshipStatus)(object)userRelationship).Status != null)
            {
                RefreshFriendshipIcon(((IFriendshipStatus)(object)userRelationship).Status);
                return;
            }
            // Otherwise the status is copied from the favorites entry with the same Iri, if one
            // exists, and written back onto the relationship object.
            foreach (IUserRelationship favorite in VRMeetingAddressBookDataManager.instance.FavoriteList)
            {
                if (((IIri)favorite).Iri.Equals(((IIri)userRelationship).Iri))
                {
                    ((IFriendshipStatus)userRelationship).Status = ((IFriendshipStatus)favorite).Status;
                    break;
                }
            }
            // As a last resort, the status becomes Friend if the data manager reports this
            // preferred username as a friend, otherwise None.
            if (string.IsNullOrEmpty(((IFriendshipStatus)userRelationship).Status))
            {
                ((IFriendshipStatus)userRelationship).Status = (VRMeetingAddressBookDataManager.instance.IsUserMyFriend(((IUser)userRelationship).PreferredUsername) ? FriendshipStatus.Friend : FriendshipStatus.None);
            }
            RefreshFriendshipIcon(((IFriendshipStatus)userRelationship).Status);
        }

        public void ShowSelectedBackground(bool show)
        {
            ((AddressBookContactItemView)(object)base.addressBookUserItemView).ShowSelectedBackground(show);
        }

        public void RefreshFriendshipIcon(string relationshipStatus)
        {
        }

        /// <summary>
        /// Replaces the held relationship; when the new status is anything but ReceiveRequest, the
        /// action buttons are hidden at once.
        /// </summary>
        public void UpdateUserData(IUserRelationship userRelationship)
        {
            Debug.Log((object)("[AddressBookContactItemController][UpdateUserData] Preferred name: " + SyncStringUtils.GetHideString(((IUser)userRelationship).PreferredUsername, 3) + ", new status: " + ((IFriendshipStatus)userRelationship).Status));
            if ((userRelationship as IUser) != null && ((IFriendshipStatus)userRelationship).Status != FriendshipStatus.ReceiveRequest)
            {
                Debug.Log((object)"[AddressBookContactItemController][UpdateUserData] Disable buttons");
                // Both flags are cleared before DisableButtons runs, because its guard would
                // otherwise leave the buttons visible; the pending delayed call is cancelled so it
                // cannot fire later.
                isHoverOnUserItem = false;
                isHoverOnButton = false;
                ((MonoBehaviour)this).CancelInvoke("DisableButtons");
                DisableButtons();
            }
            this.userRelationship = userRelationship;
        }

        public void OnUserPressed()
        {
            Debug.Log((object)("[AddressBookContactItemController][OnUserPressed] Select " + SyncStringUtils.GetHideString(((IUser)userRelationship).PreferredUsername, 3)));
            selectedCallback?.Invoke(userRelationship);
        }

        /// <summary>
        /// Hides the action buttons only when the pointer is over neither the row nor a button; the
        /// method is also scheduled by name through Invoke, which OnDisable and UpdateUserData
        /// cancel.
        /// </summary>
        public void DisableButtons()
        {
            if (!isHoverOnButton && !isHoverOnUserItem)
            {
                (base.addressBookUserItemView as AddressBookContactItemView).DisplayButtons(show: false);
            }
        }

        /// <summary>
        /// Turns the status indicator on before setting it, so this works even if the view had it
        /// disabled.
        /// </summary>
        public void SetOnlineStatus(bool online)
        {
            ((AddressBookContactItemView)(object)base.addressBookUserItemView).EnableOnlineStatus(enabled: true);
            if (online)
            {
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusOnline();
            }
            else
            {
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetStatusOffline();
            }
        }

        /// <summary>
        /// Loads the relationship's head icon, plus mutual-friend icons when bShow is true, only on
        /// the switch from default; repeated calls do nothing until DisplayDefaultHeadIcon resets
        /// the flag.
        /// </summary>
        public void DisplayHeadIcon(bool bShow)
        {
            if (isDefaultHeadIcon)
            {
                isDefaultHeadIcon = false;
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetHeadIcon(((IHeadIconDataUrl)(object)userRelationship).HeadIconDataUrl);
                if (bShow)
                {
                    ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetMutualFriendIcon(mutulFriendsHeadIconUrls);
                }
            }
        }

        /// <summary>
        /// Mirror of DisplayHeadIcon: it reverts to default icons only when real ones are showing.
        /// </summary>
        public void DisplayDefaultHeadIcon(bool bShow)
        {
            if (!isDefaultHeadIcon)
            {
                isDefaultHeadIcon = true;
                ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetHeadIconToDefault();
                if (bShow)
                {
                    ((AddressBookContactItemView)(object)base.addressBookUserItemView).SetMutualFriendIconToDefault(mutulFriendsHeadIconUrls);
                }
            }
        }

        public void EnableCollider(bool enable)
        {
            // Unity's overloaded null comparison also treats a destroyed collider as null, so the
            // enable flag is only set on a live collider.
            if ((UnityEngine.Object)(object)contactItemCollider != (UnityEngine.Object)null)
            {
                contactItemCollider.enabled = enable;
            }
        }
    }
}
