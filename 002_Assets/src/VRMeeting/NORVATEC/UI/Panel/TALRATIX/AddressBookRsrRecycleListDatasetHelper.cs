using System;
using System.Collections.Generic;
using FriendGraph;
using PolyAndCode.UI;
using UnityEngine;

namespace VRMeeting.NORVATEC.UI.Panel.TALRATIX
{
    /// <summary>The conversation list's data: the open chat's notes and date lines, newest first, one cell each.</summary>
    public class AddressBookRsrRecycleListDatasetHelper : MonoBehaviour, IRecyclableScrollRectDataSource
    {
        public Action<INote> selectedCallback;

        private IChat chat;
        private List<INote> notes = new List<INote>();

        /// <summary>The chat's notes, all of them, newest first.</summary>
        public void UpdateList(IChat theChat, List<INote> theNotes)
        {
            chat = theChat;
            notes = new List<INote>(theNotes);
        }

        /// <summary>A new note (or date line) at the head of the list.</summary>
        public void UpdateList(IChat theChat, INote theNote)
        {
            chat = theChat;
            notes.Insert(0, theNote);
        }

        public int GetItemCount()
        {
            return notes.Count;
        }

        public void SetCell(ICell cell, int index)
        {
            AddressBookChatMessageItemController item = (AddressBookChatMessageItemController)cell;
            item.SetNote(chat, notes[index]);
            item.selectedCallback = selectedCallback;
        }
    }
}
