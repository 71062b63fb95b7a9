/*
 * Serializable user profile models. UserInfo holds identity fields: display name, domain,
 * preferred username, iri and nickname. UserStatus adds privacy and notification flags, contact
 * details, organisation ids and a usage flag. Most UserStatus values are read-only from outside.
 * ListFriend and MessageNotification are publicly settable, and UploadAccept can be set only
 * inside this assembly; other values come from deserialization or from subclasses through the
 * protected fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using FriendGraph.Business;

namespace FriendGraph.Model
{
    [Serializable]
    public class UserInfo : IUser, IBusinessUserInfo
    {
        [SerializeField]
        protected String name;

        [SerializeField]
        protected String domainName;
        
        [SerializeField]
        protected String preferredUsername;

        [SerializeField]
        protected String userIri;

        [SerializeField]
        protected String nickName;

        public new String Name
        {
            get { return name; }
            set { name = value; }
        }

        public new String PreferredUsername
        {
            get { return preferredUsername; }
            set { preferredUsername = value; }
        }

        public new String Iri
        {
            get { return userIri; }
            set { userIri = value; }
        }

        public new String NickName
        {
            get { return nickName; }
            set { nickName = value; }
        }

        /// <summary>
        /// No setter, so only deserialization or a subclass, through the protected field, can
        /// change it.
        /// </summary>
        public new String DomainName => domainName;
    }

    [Serializable]
    public class UserStatus : UserInfo, IUserStatus, IBusinessUserStatus, ICommunityServiceUsed
    {
        /// <summary>
        /// Exposed through IsUsed.
        /// </summary>
        [SerializeField]
        protected Boolean isused;
        
        [SerializeField]
        protected Boolean uploadAccept;

        [SerializeField]
        protected Boolean searchable;

        [SerializeField]
        protected Boolean listFriend;

        [SerializeField]
        protected Boolean messageNotification;

        [SerializeField]
        protected Boolean showOnlineLocation;

        [SerializeField]
        protected Boolean showOnlineStatus;

        [SerializeField]
        protected String summary;

        [SerializeField]
        protected String phone;

        [SerializeField]
        protected String title;

        [SerializeField]
        protected String email;

        [SerializeField]
        protected String userId;

        [SerializeField]
        protected String[] orgIds;
        
        /// <summary>
        /// Only code in this assembly can change it; everyone else can only read it.
        /// </summary>
        public new Boolean UploadAccept {
            get { return uploadAccept; }
            internal set { uploadAccept = value; }
        }

        public new Boolean ShowOnlineStatus
        {
            get { return showOnlineStatus; }
        }

        public new Boolean ShowOnlineLocation
        {
            get { return showOnlineLocation; }
        }

        public new Boolean Searchable
        {
            get { return searchable;  }
        }

        public new String Summary
        {
            get { return summary; }
        }

        public new Boolean ListFriend
        {
            get { return listFriend; }
            set { listFriend = value; }
        }

        public new Boolean MessageNotification
        {
            get { return messageNotification; }
            set { messageNotification = value; }
        }
        

        /// <summary>
        /// Returns the stored array itself, so element edits by callers change this object.
        /// </summary>
        public new String[] OrgIds
        {
            get { return orgIds; }
        }

        
        public new String Title
        {
            get { return title; }
        }

        public new String Email
        {
            get { return email; }
        }

        public new String Phone
        {
            get { return phone; }
        }

        public new String UserId
        {
            get { return userId; }
        }

        public new Boolean IsUsed
        {
            get { return isused; }
        }
    }
}
