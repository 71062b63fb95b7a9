/*
 * Chat list models that Unity's serializer fills through private [SerializeField] fields. Chats is
 * a paged container of Chat objects. Each Chat exposes the same stored objects through public
 * concrete-typed properties and through explicit interface views for the business layer.
 * ChatMembers holds one page of member relationships plus a separately stored total, and
 * ReadStatus pairs an unread count with the last note's iri.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using FriendGraph.Business;
using FriendGraph.Strategy;
using System.Collections.Generic;

namespace FriendGraph.Model
{
    [Serializable]
    public class Chats : RangedDataContainer<Chat, IChat>, IChats, IBusinessChats
    {
        /// <summary>
        /// Builds a new list on every read by casting each stored Chat. Adding to or removing from
        /// the returned list does not change the container.
        /// </summary>
        List<IBusinessChat> IDatas<IBusinessChat>.Data
        {
            get
            {
                return Data.ConvertAll((a) =>
                {
                    return a as IBusinessChat;
                });
            }
        }
    }

    [Serializable]
    public class Chat : IChat, IBusinessChat
    {
        [SerializeField]
        private ChatMembers member;

        [SerializeField]
        private string name;

        [SerializeField]
        private Note note;

        [SerializeField]
        private string summary;

        [SerializeField]
        private string type;

        /// <summary>
        /// Exposed as TargetIri, not under its own name.
        /// </summary>
        [SerializeField]
        private string actorIri;

        [SerializeField]
        private ReadStatus readStatus;

        /// <summary>
        /// Leaves every field at its default (null references), so the getters return null until
        /// the setters or deserialization fill them.
        /// </summary>
        public Chat() { }

        public Chat(ChatMembers member, string name, Note note, string summary, string type, string actorIri, ReadStatus readStatus)
        {
            this.member = member;
            this.name = name;
            this.note = note;
            this.summary = summary;
            this.type = type;
            this.actorIri = actorIri;
            this.readStatus = readStatus;
        }

        /// <summary>
        /// Returns the same ChatMembers object as ChatMembers and the explicit IChatBase view, so
        /// assigning ChatMembers changes what all three return.
        /// </summary>
        public IDatas<IUserRelationship> Member
        {
            get { return member; }
        }

        public new String Name
        {
            get { return name; }
            set { name = value; }
        }

        public new ChatMembers ChatMembers
        {
            get { return member; }
            set { member = value; }
        }

        /// <summary>
        /// Read-only interface view of the field that ChatNote gets and sets; both always return
        /// the same Note.
        /// </summary>
        public new INote Note
        {
            get
            {
                return note;
            }
        }

        public new Note ChatNote
        {
            get { return note; }
            set { note = value; }
        }

        public new String Summary
        {
            get { return summary; }
            set { summary = value; }
        }

        public new String Type
        {
            get { return type; }
            set { type = value; }
        }

        public new String TargetIri
        {
            get { return actorIri; }
            set { actorIri = value; }
        }

        public new ReadStatus ChatReadStatus
        {
            get { return readStatus; }
            set { readStatus = value; }
        }

        /// <summary>
        /// Read-only interface view of the same object that ChatReadStatus gets and sets.
        /// </summary>
        public new IReadStatus ReadStatus
        {
            get { return readStatus; }
        }

        IDatas<IBusinessUser> IChatBase<IBusinessUser>.Member
        {
            get
            {
                return member;
            }
        }

        /// <summary>
        /// Business-layer view of the same stored note, typed as IBusinessNote.
        /// </summary>
        IBusinessNote IBusinessChat.Note
        {
            get { return note; }
        }
    }

    [Serializable]
    public class ReadStatus : IReadStatus
    {
        [SerializeField]
        private int unreadCount;

        [SerializeField]
        private String lastNoteIri;

        public ReadStatus() { }

        public ReadStatus(int unreadCount, string lastNoteIri)
        {
            this.unreadCount = unreadCount;
            this.lastNoteIri = lastNoteIri;
        }

        public new int UnreadCount
        {
            get { return unreadCount; }
            set { unreadCount = value; }
        }

        public new String Iri
        {
            get { return lastNoteIri; }
            set { lastNoteIri = value; }
        }
    }

    [Serializable]
    public class ChatMembers : RangedDataContainer<UserRelationship, IUserRelationship>, IDatas<IBusinessUser>
    {
        public ChatMembers() { }

        /// <summary>
        /// The total is stored as given, not taken from data.Count. For example, a page of 20
        /// members out of 135 keeps Total at 135.
        /// </summary>
        public ChatMembers(List<UserRelationship> data, Int32 total)
        {
            this.data = data;
            this.total = total;
        }

        /// <summary>
        /// A fresh list is built on each read, with every relationship cast to IBusinessUser.
        /// </summary>
        List<IBusinessUser> IDatas<IBusinessUser>.Data
        {
            get
            {
                return data.ConvertAll((a) =>
                {
                    return a as IBusinessUser;
                });
            }
        }
    }
}
