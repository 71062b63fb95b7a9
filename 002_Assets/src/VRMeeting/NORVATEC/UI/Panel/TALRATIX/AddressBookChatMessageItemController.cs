/*
 * Shows one conversation entry in a scrolling list cell. SetNote sorts the note into a date line,
 * a system note or a user's note, turns on only the matching root, fills the texts and marks the
 * signed-in user's own notes. SetUser can later swap in another sender and rewrites only the name.
 * ChangeLanguage re-reads a system note's localized text and can run again when the language
 * switches. Pressing the entry hands the stored note to selectedCallback.
 */
using System;
using FriendGraph;
using PolyAndCode.UI;
using SmartLocalization;
using TMPro;
using VRMeeting.AddressBook;
using UnityEngine;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>
    /// A conversation row: a user's note (sender, text, time; the signed-in user's own on their side), a system note
    /// of the chat, or a date line.
    /// </summary>
    public class AddressBookChatMessageItemController : MonoBehaviour, ICell
    {
        /// <summary>
        /// A note whose Iri equals this value is drawn as a date line, with its Content as the date
        /// text.
        /// </summary>
        public const string DateLineIri = "DateLine";

        [SerializeField] private GameObject messageRoot;
        [SerializeField] private GameObject myMessageMark;
        [SerializeField] private TextMeshProUGUI senderNameText;
        [SerializeField] private TextMeshProUGUI contentText;
        [SerializeField] private TextMeshProUGUI timeText;
        [SerializeField] private GameObject systemMessageRoot;
        [SerializeField] private TextMeshProUGUI systemMessageText;
        [SerializeField] private GameObject dateLineRoot;
        [SerializeField] private TextMeshProUGUI dateLineText;

        public Action<INote> selectedCallback;

        private INote note;

        public AddressBookChatMessageItemType ItemType { get; private set; }
        public string Iri { get { return note?.Iri; } }
        public string SenderIri { get { return note?.Sender?.Iri; } }
        public IUser Member { get; private set; }

        public void SetNote(IChat chat, INote theNote)
        {
            note = theNote;
            Member = theNote.Sender;
            if (theNote.Iri == DateLineIri)
            {
                ItemType = AddressBookChatMessageItemType.DateLine;
            }
            else if (theNote.Sender != null && theNote.Receiver != null && theNote.Sender.Iri == chat.TargetIri && theNote.Receiver.Iri == chat.TargetIri)
            {
                // A note counts as a system note only when both sender and receiver exist and both
                // carry the chat's TargetIri; for date lines the chat is never read.
                ItemType = AddressBookChatMessageItemType.System;
            }
            else
            {
                ItemType = AddressBookChatMessageItemType.User;
            }
            AddressBookCommonUtils.SetGameObjectActive(messageRoot, ItemType == AddressBookChatMessageItemType.User);
            AddressBookCommonUtils.SetGameObjectActive(systemMessageRoot, ItemType == AddressBookChatMessageItemType.System);
            AddressBookCommonUtils.SetGameObjectActive(dateLineRoot, ItemType == AddressBookChatMessageItemType.DateLine);
            // Content goes to both the date-line text and the user text; only the root switched on
            // above is visible, so the other copy stays hidden.
            AddressBookCommonUtils.SetText(dateLineText, theNote.Content);
            AddressBookCommonUtils.SetText(contentText, theNote.Content);
            // CreateTime is read as milliseconds since the Unix epoch and shown as local 24-hour
            // time; for example, 0 is midnight UTC shifted to the device's offset.
            AddressBookCommonUtils.SetText(timeText, DateTimeOffset.FromUnixTimeMilliseconds(theNote.CreateTime).LocalDateTime.ToString("HH:mm"));
            // This needs the data manager's instance and its Me to be set; a null sender leaves
            // the mark off.
            AddressBookCommonUtils.SetGameObjectActive(myMessageMark, Member != null && Member.Iri == VRMeetingAddressBookDataManager.instance.Me.Iri);
            SetSenderName();
            ChangeLanguage();
        }

        public void SetUser(IUser user)
        {
            Member = user;
            SetSenderName();
        }

        private void SetSenderName()
        {
            // A non-empty nickname wins, else the plain name is used; with no member the label is
            // blanked.
            AddressBookCommonUtils.SetText(senderNameText, Member == null ? "" : string.IsNullOrEmpty(Member.NickName) ? Member.Name : Member.NickName);
        }

        /// <summary>A system note's text is a localization key where the language has it.</summary>
        public void ChangeLanguage()
        {
            // ItemType starts as User, so a call before SetNote changes nothing.
            if (ItemType == AddressBookChatMessageItemType.System)
            {
                // When the lookup gives null, the raw content is shown, so plain system text still
                // appears.
                AddressBookCommonUtils.SetText(systemMessageText, LanguageManager.Instance.GetTextValue(note.Content) ?? note.Content);
            }
        }

        public void OnMessagePressed()
        {
            selectedCallback?.Invoke(note);
        }
    }
}
