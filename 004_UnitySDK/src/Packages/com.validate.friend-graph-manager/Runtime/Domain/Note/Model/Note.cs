/*
 * One chat message: content, creation time, sender and receiver, iri, read count and attachment
 * list. Interface views return the same stored objects typed as IUser or IBusinessUserInfo.
 * Attachments are set only by SetFiles or by deserialization, since the constructor does not take
 * them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using FriendGraph.Business;

namespace FriendGraph.Model
{
    [Serializable]
    public class Note : INote, IBusinessNote
    {
        /// <summary>
        /// Sets five fields only; readNum stays 0 and files stays null until something else sets
        /// them.
        /// </summary>
        public Note(String content, Int64 createTime, UserInfo receiver, UserInfo sender, String noteIri)
        {
            this.content = content;
            this.createTime = createTime;
            this.receiver = receiver;
            this.sender = sender;
            this.noteIri = noteIri;
        }

        [SerializeField]
        internal String content;

        [SerializeField]
        internal String noteIri;

        [SerializeField]
        internal Int64 createTime;

        [SerializeField]
        internal UserInfo receiver;

        [SerializeField]
        internal UserInfo sender;

        [SerializeField]
        internal Int32 readNum;

        [SerializeField]
        internal File[] files;

        public new String Content
        {
            get
            {
                return content;
            }
        }

        public new Int64 CreateTime
        {
            get
            {
                return createTime;
            }
        }

        public new IUser Receiver
        {
            get
            {
                return receiver;
            }
        }

        public new IUser Sender
        {
            get
            {
                return sender;
            }
        }

        public new String Iri
        {
            get
            {
                return noteIri;
            }
        }

        public new Int32 ReadNum
        {
            get
            {
                return readNum;
            }
        }

        public new INote.IFile[] Files
        {
            get
            {
                // Array covariance lets File[] be used as INote.IFile[] without copying, so
                // callers get the note's own array. Storing an element that is not a File into it
                // throws ArrayTypeMismatchException.
                INote.IFile[] a = files;
                return a;
            }
        }

        /// <summary>
        /// Business views of the same UserInfo objects that Receiver and Sender return.
        /// </summary>
        IBusinessUserInfo IBusinessNote.Receiver => receiver;

        IBusinessUserInfo IBusinessNote.Sender => sender;

        /// <summary>
        /// Keeps the caller's array reference, so later changes to that array show up in Files.
        /// </summary>
        public void SetFiles(File[] files)
        {
            this.files = files;
        }

        /// <summary>
        /// Attachment entry with settable name, type and url.
        /// </summary>
        [Serializable]
        public class File : INote.IFile
        {
            [SerializeField]
            private String name;

            [SerializeField]
            private String type;

            [SerializeField]
            private String url;

            public String Name
            {
                get { return name; }
                set { name = value; }
            }

            public String Type
            {
                get { return type; }
                set { type = value; }
            }

            public String Url
            {
                get { return url; }
                set { url = value; }
            }
        }
    }
}
