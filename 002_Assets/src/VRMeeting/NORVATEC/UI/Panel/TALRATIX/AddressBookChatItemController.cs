/*
 * SetChat copies an IChat into the row, stamps UpdatedTime and draws the row. UpdateChatItemUi
 * redraws only from the stored state, and it keeps the mute flag so later redraws can reuse it.
 * While enabled, the row listens for read-complete events and clears its own unread badge.
 * GenerateIChat builds a Chat from the row's current state. A press is passed to selectedCallback
 * with the row itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using FriendGraph;
using FriendGraph.Model;
using TMPro;
using UnityEngine;
using VRMeeting.Events;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    using Note = FriendGraph.Model.Note;

    /// <summary>A chat row: the chat's name, its last note and time, the unread count and the mute mark; pressing it selects the chat.</summary>
    public class AddressBookChatItemController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI chatNameText;
        [SerializeField] private TextMeshProUGUI lastNoteText;
        [SerializeField] private TextMeshProUGUI lastNoteTimeText;
        [SerializeField] private GameObject unreadCountRoot;
        [SerializeField] private TextMeshProUGUI unreadCountText;
        [SerializeField] private GameObject muteIcon;
        [SerializeField] private GameObject groupIcon;

        /// <summary>
        /// Called with this row when it is pressed; unset means pressing does nothing.
        /// </summary>
        public Action<AddressBookChatItemController> selectedCallback;

        private List<IUserRelationship> chatMembers = new List<IUserRelationship>();
        private int chatMemberTotal;
        private bool isMuted;

        public string ChatActorIri { get; private set; }
        public string ChatName { get; private set; }
        public string ChatType { get; private set; }
        public string ChatSummary { get; private set; }
        public List<IUserRelationship> ChatMembers { get { return chatMembers; } }
        public INote ChatNote { get; set; }
        public ReadStatus ChatReadStatus { get; private set; }
        public ChatItemMode ItemMode { get; private set; }
        /// <summary>
        /// Starts true and changes only through SetChatSurvival; nothing here reads it.
        /// </summary>
        public bool IsChatSurvival { get; private set; } = true;
        public long UpdatedTime { get; private set; }

        private void OnEnable()
        {
            // The row is subscribed only while enabled, so a disabled row misses read events and
            // keeps its old count.
            EventBus.StartListeningEvent<AddressbookReadNoteCompleteEvent>(OnAddressbookReadNoteComplete);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<AddressbookReadNoteCompleteEvent>(OnAddressbookReadNoteComplete);
        }

        public void SetChat(IChat chat, bool muted, ChatItemMode itemMode = ChatItemMode.General)
        {
            ChatActorIri = chat.TargetIri;
            ChatName = chat.Name;
            ChatType = chat.Type;
            ChatSummary = chat.Summary;
            // The member list is copied, so later changes to the chat's own list do not reach this
            // row.
            chatMembers = new List<IUserRelationship>(chat.Member.Data);
            chatMemberTotal = chat.Member.Total;
            ChatNote = chat.Note;
            // The row gets a separate ReadStatus, so clearing the count here does not write into
            // the chat object passed in.
            ChatReadStatus = new ReadStatus(chat.ReadStatus.UnreadCount, chat.ReadStatus.Iri);
            ItemMode = itemMode;
            // Holds the local time of this call in Unix milliseconds, not any time that comes from
            // the chat.
            UpdatedTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            UpdateChatItemUi(muted);
        }

        public void SetChatSurvival(bool survival)
        {
            IsChatSurvival = survival;
        }

        public void UpdateChatItemUi(bool muted)
        {
            isMuted = muted;
            // In a private chat, the member whose Iri matches the chat's target is shown by
            // nickname when one is set. Group chats, no match or an empty nickname fall back to
            // ChatName.
            IUserRelationship other = ChatType == FriendGraph.ChatType.Private_Chat ? chatMembers.Find(x => x.Iri == ChatActorIri) : null;
            AddressBookCommonUtils.SetText(chatNameText, other != null && !string.IsNullOrEmpty(other.NickName) ? other.NickName : ChatName);
            AddressBookCommonUtils.SetText(lastNoteText, ChatNote == null ? "" : ChatNote.Content);
            // CreateTime is read as Unix milliseconds and shown in local time. For example, 7
            // March at 14:05 shows as "03/07 14:05".
            AddressBookCommonUtils.SetText(lastNoteTimeText, ChatNote == null ? "" : DateTimeOffset.FromUnixTimeMilliseconds(ChatNote.CreateTime).LocalDateTime.ToString("MM/dd HH:mm"));
            // The badge shows only for counts above zero, while the text is still set, so "0"
            // stays hidden.
            AddressBookCommonUtils.SetGameObjectActive(unreadCountRoot, ChatReadStatus.UnreadCount > 0);
            AddressBookCommonUtils.SetText(unreadCountText, ChatReadStatus.UnreadCount.ToString());
            AddressBookCommonUtils.SetGameObjectActive(muteIcon, muted);
            AddressBookCommonUtils.SetGameObjectActive(groupIcon, ChatType == FriendGraph.ChatType.Group_Chat);
        }

        public void UpdateChatMemberData(int total, List<IUserRelationship> members)
        {
            chatMemberTotal = total;
            chatMembers = new List<IUserRelationship>(members);
        }

        /// <summary>A member's nickname changed.</summary>
        public void UpdateChatMemberData(IUser targetUser, string nickName)
        {
            // Only members that are UserInfo objects are renamed; other IUserRelationship types
            // keep their names.
            foreach (UserInfo member in chatMembers.OfType<UserInfo>().Where(x => x.Iri == targetUser.Iri))
            {
                member.NickName = nickName;
            }
            UpdateChatItemUi(isMuted);
        }

        /// <summary>The chat as the row holds it now.</summary>
        public IChat GenerateIChat()
        {
            // Only UserRelationship members go into the rebuilt chat, while the stored total is
            // passed unchanged. A note that is not a Note becomes null through the as cast.
            ChatMembers members = new ChatMembers(chatMembers.OfType<UserRelationship>().ToList(), chatMemberTotal);
            return new Chat(members, ChatName, ChatNote as Note, ChatSummary, ChatType, ChatActorIri, ChatReadStatus);
        }

        public void OnChatPressed()
        {
            selectedCallback?.Invoke(this);
        }

        private void OnAddressbookReadNoteComplete(AddressbookReadNoteCompleteEvent theEvent)
        {
            // The unread > 0 check stops repeated events for an already read chat from causing
            // redraws.
            if (theEvent.chatIri == ChatActorIri && ChatReadStatus.UnreadCount > 0)
            {
                ChatReadStatus.UnreadCount = 0;
                UpdateChatItemUi(isMuted);
            }
        }
    }
}
