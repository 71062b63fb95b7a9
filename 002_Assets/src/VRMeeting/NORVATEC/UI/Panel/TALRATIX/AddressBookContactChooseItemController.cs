/*
 * Drives one contact row in a selectable address-book list. SetUser pushes an IUserRelationship's
 * name, status, location, friendship and, optionally, head icon into the
 * AddressBookContactItemView cast from the base class's view field, and later calls adjust single
 * parts of that view. Selection runs through OnChecked, OnUnchecked and OnUserPressed, which pass
 * the stored user to the selectedCallback or deselectedCallback delegates. ShowSelectedBackground
 * changes the row's look and the isChosen flag without firing either delegate.
 * RefreshUserOnlineAndLocation starts one delayed coroutine that asks the data manager again for
 * this user's status and location, and the field holding that coroutine also serves as a pending
 * marker.
 */
using FriendGraph;
using System;
using System.Collections;
using UnityEngine;
using VRMeeting.AddressBook;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    public class AddressBookContactChooseItemController : AddressBookUserItemController
    {
        /// <summary>
        /// Optional in the inspector; EnableCollider checks it for null, so a row without it simply
        /// ignores collider toggling.
        /// </summary>
        [SerializeField]
        private Collider contactItemCollider;

        /// <summary>
        /// OnChecked and OnUserPressed both fire selectedCallback with the row's stored user, and
        /// only OnUnchecked fires deselectedCallback. The list owner assigns these public fields
        /// directly, and a null delegate is skipped.
        /// </summary>
        public Action<IUserRelationship> selectedCallback;
        public Action<IUserRelationship> deselectedCallback;
        public Action<IUserRelationship> hoverInCallback;

        /// <summary>
        /// Hover flags read by DisableButtons: the buttons are hidden only when neither the buttons
        /// nor the row are hovered. OnDisable and UpdateUserData clear both flags.
        /// </summary>
        private bool isHoverOnButton;
        private bool isHoverOnUserItem;

        /// <summary>
        /// Non-null while a refresh is waiting or awaiting its reply, which makes
        /// RefreshUserOnlineAndLocation ignore new requests. The success and failure callbacks and
        /// OnEnable set it back to null.
        /// </summary>
        private IEnumerator refreshUserOnlineAndLocationCoroutine;

        /// <summary>
        /// Starts true so the first DisplayHeadIcon call loads the real icon. DisplayHeadIcon and
        /// DisplayDefaultHeadIcon flip it, so repeated calls don't reload or reset the image.
        /// </summary>
        private bool isDefaultHeadIcon = true;

        /// <summary>
        /// Only the starting value; each RefreshUserOnlineAndLocation call that starts a coroutine
        /// overwrites it with its own delay.
        /// </summary>
        private float refreshUserOnlineAndLocationDelaySeconds = 3; // 延後更新階段時間

        /// <summary>
        /// Set by OnChecked, OnUnchecked and ShowSelectedBackground, and read through isUserChosen.
        /// </summary>
        private bool isChosen = false;

        private void OnEnable()
        {
            // Unity stops a coroutine when its GameObject is deactivated, so a refresh cut off
            // that way never reaches the callbacks that clear this field. Resetting it here keeps
            // the row from being locked out of later refreshes.
            refreshUserOnlineAndLocationCoroutine = null;
            ((AddressBookContactItemView)addressBookUserItemView).ChangeLanguage();  // view에 언어 변경을 조정 
        }

        private void OnDisable()
        {
            // Clear hover state and hide the buttons, then cancel any DisableButtons call
            // scheduled by name with Invoke so it cannot run after the row is enabled again.
            isHoverOnButton = false;
            isHoverOnUserItem = false;
            ((AddressBookContactItemView)addressBookUserItemView).DisplayButtons(false);
            CancelInvoke("DisableButtons");
        }
        private IEnumerator RefreshUserOnlineAndLocationCoroutine()
        {
            // Waits the delay stored by the last accepted RefreshUserOnlineAndLocation call, then
            // queries this single user. The current Unix time in milliseconds goes along as the
            // request time.
            yield return new WaitForSeconds(refreshUserOnlineAndLocationDelaySeconds);

            VRMeetingAddressBookDataManager.instance.GetUsersOnlineLocationsAndStatuses(new IUser[] { userRelationship },
                               "vvh",
                               DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                               (infos, reqTime) =>
                               {
                                   // The request names exactly one user, so any reply other than a
                                   // one-entry list (null, empty or several entries) is logged and
                                   // leaves the view as it was.
                                   if (infos != null && infos.Count == 1)
                                   {
                                       UserOnLineLocationInfo info = infos[0];

                                       // Only the Online value shows as online here. Every other
                                       // status, including busy or idle, and a null or empty
                                       // status show as offline, unlike the fuller mapping in
                                       // SetUser.
                                       if (!string.IsNullOrEmpty(info.OnlineStatus) && info.OnlineStatus.Equals(OnlineStatus.Online))
                                       {
                                           ((AddressBookContactItemView)addressBookUserItemView).SetStatusOnline();
                                       }
                                       else
                                       {
                                           ((AddressBookContactItemView)addressBookUserItemView).SetStatusOffline();
                                       }
                                       ((AddressBookContactItemView)addressBookUserItemView).SetLocationInfo(info.OnlineLocation);
                                   }
                                   else
                                   {
                                       Debug.LogError($"[AddressBookContactChooseItemController][RefreshUserOnlineAndLocationCoroutine][OnSuccess] info is null");
                                   }
                                   // Clear the pending marker after the reply so the next
                                   // RefreshUserOnlineAndLocation call can start a new query.
                                   refreshUserOnlineAndLocationCoroutine = null;
                               },
                               (session, requestTime, errorResponse) =>
                               {
                                   // Failure only logs, then clears the marker; the row keeps
                                   // whatever status and location it showed before.
                                   Debug.LogError($"[AddressBookContactChooseItemController][RefreshUserOnlineAndLocationCoroutine][OnFailed] {errorResponse.Msg}");
                                   refreshUserOnlineAndLocationCoroutine = null;
                               });
        }

        public void RefreshUserOnlineAndLocation(float delaySeconds)
        {
            // A request made while one is pending is dropped together with its delay. For example,
            // calling with 1 and then with 5 before the first finishes still yields a single query
            // after 1 second.
            if (refreshUserOnlineAndLocationCoroutine == null)
            {
                refreshUserOnlineAndLocationDelaySeconds = delaySeconds;
                refreshUserOnlineAndLocationCoroutine = RefreshUserOnlineAndLocationCoroutine();
                StartCoroutine(refreshUserOnlineAndLocationCoroutine);
            }
        }

        // 生成醒目提示文字
        public static string GenerateHighlightText(string name, string searchKeyword)
        {
            // Matching is case-insensitive and marks only the first occurrence. The marked slice
            // is cut from the original name, so its casing is kept. For name "Blue Team" and
            // keyword "te", pos is 5, baseText is "Blue am", highlight is "Te", and the result is
            // "Blue <mark=#FAAF3F6A>Te</mark>am".
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(searchKeyword) && name.Length >= searchKeyword.Length
                    && name.ToLower().IndexOf(searchKeyword.ToLower()) >= 0)
            {
                int pos = name.ToLower().IndexOf(searchKeyword.ToLower());
                string baseText = name.Remove(pos, searchKeyword.Length);
                string highlight = name.Substring(pos, searchKeyword.Length);
                string highlightText = $"<mark=#FAAF3F6A>{highlight}</mark>";
                string finalText = baseText.Insert(pos, highlightText);
                return finalText;
            }
            else
            {
                // A null or empty name or keyword, a keyword longer than the name, or no match
                // returns the name unchanged; a null name therefore comes back as null.
                return name;
            }
        }

        public void SetUser(IUserRelationship userRelationship, bool showName, bool downloadHeadIconImmediately, string searchKeyword = null)
        {
            // A null user is logged and ignored, so the row keeps showing the previous user.
            if (userRelationship == null)
            {
                Debug.LogError($"[AddressBookContactChooseItemController][SetUser] userRelationship is null.");
                return;
            }

            Debug.Log($"[AddressBookContactChooseItemController][SetUser] {SyncStringUtils.GetHideString(userRelationship.Name, 3)}");

            // Stored first because OnUserPressed, OnChecked, DisplayHeadIcon and the refresh
            // coroutine all read this field.
            this.userRelationship = userRelationship;

            // The display name prefers NickName and falls back to Name when NickName is null or
            // empty. Both the display name and PreferredUsername get the search highlight.
            if (showName)
                {
                ((AddressBookContactItemView)addressBookUserItemView).EnableName();
                ((AddressBookContactItemView)addressBookUserItemView).SetDisplayName(GenerateHighlightText(string.IsNullOrEmpty(this.userRelationship.NickName) ? this.userRelationship.Name : this.userRelationship.NickName, searchKeyword));
                ((AddressBookContactItemView)addressBookUserItemView).SetPreferredName(GenerateHighlightText(this.userRelationship.PreferredUsername, searchKeyword));
            }
            else
            {
                ((AddressBookContactItemView)addressBookUserItemView).DisableName();
            }

            // Each known status gets its own look. An unrecognised value logs a warning, and a
            // null one logs too; both show as offline.
            if (userRelationship.OnlineStatus != null)
            {
                switch (userRelationship.OnlineStatus)
                {
                    case OnlineStatus.Offline:
                        ((AddressBookContactItemView)addressBookUserItemView).SetStatusOffline();
                        break;
                    case OnlineStatus.Online:
                        ((AddressBookContactItemView)addressBookUserItemView).SetStatusOnline();
                        break;
                    case OnlineStatus.Busy:
                        ((AddressBookContactItemView)addressBookUserItemView).SetStatusBusy();
                        break;
                    case OnlineStatus.Idle:
                        ((AddressBookContactItemView)addressBookUserItemView).SetStatusIdle();
                        break;
                    case OnlineStatus.BeRightBack:
                        ((AddressBookContactItemView)addressBookUserItemView).SetStatusBeRightBack();
                        break;
                    case OnlineStatus.DoNotDisturb:
                        ((AddressBookContactItemView)addressBookUserItemView).SetStatusDoNotDistrub();
                        break;
                    default:
                        Debug.LogWarning($"[AddressBookContactChooseItemController][SetUser] unknown OnlineStatus == {userRelationship.OnlineStatus}");
                        ((AddressBookContactItemView)addressBookUserItemView).SetStatusOffline();
                        break;
                }
            }
            else
            {
                Debug.LogWarning($"[AddressBookContactChooseItemController][SetUser] user.OnlineStatus == null from BE");
                ((AddressBookContactItemView)addressBookUserItemView).SetStatusOffline();
            }

            ((AddressBookContactItemView)addressBookUserItemView).SetLocationInfo(userRelationship.OnlineLocation);

            // Without a friendship Status, friendship is looked up in the data manager by
            // PreferredUsername instead.
            if (userRelationship.Status != null)
            {
                ShowFriendIconOrAddFriendButton(userRelationship.Status.Equals(FriendshipStatus.Friend));
            }
            else
            {
                Debug.LogWarning($"{this.userRelationship.Name} userRelationship.Status is null");
                ShowFriendIconOrAddFriendButton(VRMeetingAddressBookDataManager.instance.IsUserMyFriend(userRelationship.PreferredUsername));
            }

            // The head icon URL is only inspected for logging here; an empty URL is logged, but
            // the rest of SetUser still runs.
            if (string.IsNullOrEmpty(this.userRelationship.HeadIconDataUrl))
            {
                Debug.LogError($"[AddressBookContactChooseItemController][SetUser] Head icon url of {SyncStringUtils.GetHideString(this.userRelationship.Name, 3)} is empty.");
            }
            else
            {
                try
                {
                    // Splitting on "/" and logging segment 4 when there are more than five
                    // segments is for diagnostics only. The try block keeps a parsing failure from
                    // stopping SetUser.
                    string[] parsedInfo = this.userRelationship.HeadIconDataUrl.Split("/");

                    if (parsedInfo.Length > 5)
                    {
                        Debug.Log($"[AddressBookContactChooseItemController][SetUser] Head icon avatar id of {SyncStringUtils.GetHideString(this.userRelationship.Name, 3)} is {parsedInfo[4]}");
                    }
                    else
                    {
                        Debug.Log("[AddressBookContactChooseItemController][SetUser] Can not dump head icon url");
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError($"[AddressBookContactChooseItemController][SetUser] Failed to parse head icon url. ex: {ex.Message}");
                }
            }

            // When the icon is not loaded now, it is loaded later through DisplayHeadIcon.
            if (downloadHeadIconImmediately)
            {
                ((AddressBookContactItemView)addressBookUserItemView).SetHeadIcon(this.userRelationship.HeadIconDataUrl);
            }
        }

        /// <summary>
        /// Sets the highlighted background, the selected icon and isChosen together but fires no
        /// callback, so restoring a row's look does not run selectedCallback or deselectedCallback
        /// again.
        /// </summary>
        public void ShowSelectedBackground(bool show)
        {
            ((AddressBookContactItemView)addressBookUserItemView).ShowSelectedBackground(show);
            ((AddressBookContactItemView)addressBookUserItemView).SetContactSelectedIcon(show);

            isChosen = show;
        }

        public bool isUserChosen()
        {
            return isChosen;
        }

        private void ShowFriendIconOrAddFriendButton(bool friend)
        {
            if (friend)
            {
                ((AddressBookContactItemView)addressBookUserItemView).SetRelationshipIcon(AddressBookContactItemView.RelationshipIcon.Friend);
            }
            else
            {
                ((AddressBookContactItemView)addressBookUserItemView).SetRelationshipIcon(AddressBookContactItemView.RelationshipIcon.None);
            }

            // Mutual friends and the plus button change only in the Search tab while the
            // add-friend UI is showing; elsewhere they keep their previous state. In that case the
            // plus button is shown only for non-friends.
            if (NORVATECPanelAddressBookController.CurrentActiveTab == NORVATECPanelAddressBookController.ActiveTab.Search
                           && NORVATECPanelAddressBookController.showingAddFriendUI)
            {
                ((AddressBookContactItemView)addressBookUserItemView).ShowMutualFriends(false);

                if (friend)
                {
                    ((AddressBookContactItemView)addressBookUserItemView).ShowPlusButton(false);
                }
                else
                {
                    ((AddressBookContactItemView)addressBookUserItemView).ShowPlusButton(true);
                }
            }
        }

        public void UpdateUserData(IUserRelationship userRelationship)
        {
            Debug.Log($"[AddressBoAddressBookContactChooseItemControllerokContactItemController][UpdateUserData] Preferred name: {SyncStringUtils.GetHideString(userRelationship.PreferredUsername, 3)}, new status: {userRelationship.Status}");

            // Any status other than ReceiveRequest resets hover state and hides the buttons at
            // once, cancelling a delayed DisableButtons call first. ReceiveRequest leaves the
            // buttons as they are.
            if (userRelationship != null)
            {
                if (userRelationship.Status != FriendshipStatus.ReceiveRequest)
                {
                    Debug.Log($"[AddressBookContactChooseItemController][UpdateUserData] Disable buttons");
                    isHoverOnUserItem = false;
                    isHoverOnButton = false;
                    CancelInvoke("DisableButtons");
                    DisableButtons();
                }
            }
            // Only the stored user changes. Names, status and icons on the view are not redrawn;
            // that takes SetUser.
            this.userRelationship = userRelationship;
        }

        public void OnUserPressed()
        {
            // Unlike OnChecked, this fires selectedCallback without setting isChosen.
            Debug.Log($"[AddressBookContactChooseItemController][OnUserPressed] Select {SyncStringUtils.GetHideString(userRelationship.PreferredUsername, 3)}");
            selectedCallback?.Invoke(userRelationship);
        }

        public void DisableButtons()
        {
            // Public so it can be scheduled by name. The CancelInvoke("DisableButtons") calls in
            // this class match that string, so renaming the method means changing them too.
            if (!isHoverOnButton && !isHoverOnUserItem)
            {
                ((AddressBookContactItemView)addressBookUserItemView).DisplayButtons(false);
            }
        }

        /// <summary>
        /// Makes the status indicator visible first, then chooses only between online and offline.
        /// </summary>
        public void SetOnlineStatus(bool online)
        {
            ((AddressBookContactItemView)addressBookUserItemView).EnableOnlineStatus(true);

            if (online)
            {
                ((AddressBookContactItemView)addressBookUserItemView).SetStatusOnline();
            }
            else
            {
                ((AddressBookContactItemView)addressBookUserItemView).SetStatusOffline();
            }
        }

        public void DisplayHeadIcon()
        {
            // Loads the real icon from the stored user's HeadIconDataUrl only on the first call
            // after a reset to the default.
            if (isDefaultHeadIcon)
            {
                isDefaultHeadIcon = false;
                ((AddressBookContactItemView)addressBookUserItemView).SetHeadIcon(userRelationship.HeadIconDataUrl);
            }
        }

        public void DisplayDefaultHeadIcon()
        {
            // Resets to the default image only if the real one was shown, so the next
            // DisplayHeadIcon call loads the real icon again.
            if (!isDefaultHeadIcon)
            {
                isDefaultHeadIcon = true;
                ((AddressBookContactItemView)addressBookUserItemView).SetHeadIconToDefault();
            }
        }

        public void EnableCollider(bool enable)
        {
            if (contactItemCollider != null)
            {
                contactItemCollider.enabled = enable;
            }
        }

        /// <summary>
        /// Marks the row chosen, then notifies. The view's check mark is driven separately by
        /// setCheckedButton.
        /// </summary>
        public void OnChecked()
        {
            Debug.Log($"[AddressBookContactChooseItemController][OnChecked] Select {SyncStringUtils.GetHideString(userRelationship.PreferredUsername, 3)}");
            isChosen = true;
            selectedCallback?.Invoke(userRelationship);
        }

        /// <summary>
        /// Clears isChosen, then fires deselectedCallback; setUncheckedButton updates the view
        /// separately.
        /// </summary>
        public void OnUnchecked()
        {
            Debug.Log($"[AddressBookContactChooseItemController][OnUnchecked] Unselect {SyncStringUtils.GetHideString(userRelationship.PreferredUsername, 3)}");
            isChosen = false;
            deselectedCallback?.Invoke(userRelationship);
        }

        public void setCheckedButton()
        {
            ((AddressBookContactItemView)addressBookUserItemView).setCheckedButton();
        }

        public void setUncheckedButton()
        {
            ((AddressBookContactItemView)addressBookUserItemView).setUncheckedButton();
        }
    }
}
