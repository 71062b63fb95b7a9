/*
 * Serializable payloads for websocket notifications. Each class keeps the action as a verb string,
 * which Operation parses into the Operation enum. EventArgs returns the object itself cast to its
 * notification interface, so one object is both the event arguments and the payload. Subclasses
 * map serialized field names such as targetActorIri, targetGroupIri and categoryId onto interface
 * properties with other names.
 */
using System;
using System.Collections.Generic;
using FriendGraph.Utils.Operation;
using FriendGraph.Model;
using FriendGraph.Utils;
using System.Linq;
using FriendGraph.Error;
using Agent = FriendGraph.Error.ErrorNotificationQueue.ExceptionListenerAgent<FriendGraph.ISDKErrorDelegate>;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace FriendGraph.Model
{
    interface INotificationEventArgs<T> : INotificationEventArgsBase, IOperationNotification where T : class
    {
        T EventArgs { get; }
    }

    abstract class ANotificationEventArgs<T> : FriendGraph.INotificationEventArgs<T> where T : class
    {
        [SerializeField]
        protected String verb;

        public Operation Operation
        {
            // Enum.Parse is case-sensitive. It throws if verb is null or does not name an
            // Operation member, so a verb that is missing or unknown fails here, not during
            // deserialization.
            get { return Enum.Parse<Operation>( verb ); }
            // Writes the member name, so a value that is set and then read back parses to the same
            // member.
            set { verb = value.ToString(); }
        }

        /// <summary>
        /// The as cast yields null for a subclass that does not implement T. Each subclass here
        /// implements its own T, so it returns itself.
        /// </summary>
        public T EventArgs => this as T;
    }

    [Serializable]
    class UsersListNotificationEventArgs : ANotificationEventArgs<IUsersListNotification>, IUsersListNotification, IConcreteDatas<UserRelationship>
    {
        [SerializeField]
        internal List<UserRelationship> objectUserList = new List<UserRelationship>();

        public IUserRelationship[] ObjectUserList
        {
            get
            {
                // Builds a new array on each read that holds the same UserRelationship objects;
                // array covariance turns it into IUserRelationship[].
                var a = objectUserList.ConvertAll((UserRelationship x) => { return x; }).ToArray();
                return a;
            }
        }

        /// <summary>
        /// Returns the live list, unlike ObjectUserList, which returns a copy.
        /// </summary>
        public List<UserRelationship> GetConcreteData()
        {
            return objectUserList;
        }

        public void SetConcreteData(List<UserRelationship> concretes)
        {
            objectUserList = concretes;
        }
    }

    [Serializable]
    class ChatNotificationEventArgs : ANotificationEventArgs<IChatNotification>, IChatNotification
    {
        [SerializeField]
        public String targetGroupIri;

        public String TargetChatIri => targetGroupIri;
    }

    [Serializable]
    class NoteNotificationEventArgs : ANotificationEventArgs<INoteNotification>, INoteNotification
    {
        [SerializeField]
        public String targetActorIri;

        [SerializeField]
        public FriendGraph.Model.Note note;

        public INote Note => note;

        /// <summary>
        /// Read from the targetActorIri field.
        /// </summary>
        public String TargetChatIri => targetActorIri;
    }

    [Serializable]
    class NoteReadNotificationEventArgs : ANotificationEventArgs<INoteReadNotification>, INoteReadNotification
    {
        internal class NoteRead : INoteReadNotification.INoteRead
        {
            [SerializeField]
            public string noteIri;

            [SerializeField]
            public Int32 readNum;

            public string NoteIri => noteIri;

            public int ReadNum => readNum;
        }

        [SerializeField]
        public string targetActorIri;

        [SerializeField]
        public NoteRead[] note;

        /// <summary>
        /// Returns the targetActorIri field.
        /// </summary>
        public string TargetNoteIri => targetActorIri;

        public INoteReadNotification.INoteRead[] Note
        {
            get
            {
                // Covariant view of the stored array with no copy made.
                INoteReadNotification.INoteRead[] a = note;
                return a;
            }
        }
    }
    
    [Serializable]
    class ChatProfileNotificationEventArgs : ANotificationEventArgs<IChatProfileNotification>, IChatProfileNotification
    {
        [SerializeField]
        public String targetGroupIri;
        
        [SerializeField]
        public String name;
        
        [SerializeField]
        public String summary;

        public String Summary => summary;

        public String Name => name;

        public String TargetChatIri => targetGroupIri;
    }
    
    [Serializable]
    class UserOnlineStatusNotificationEventArgs : ANotificationEventArgs<IOnlineStatus>, IOnlineStatus
    {
        [SerializeField]
        public String onlineStatus;
        
        public String OnlineStatus
        {
            get => onlineStatus;
            set => onlineStatus = value;
        }
    }

    [Serializable]
    class OtherUserOnlineStatusNotificationEventArgs : ANotificationEventArgs<IUserOnlineStatusChangeNotification>, IUserOnlineStatusChangeNotification
    {
        [SerializeField]
        private string targetActorIri;
        
        [SerializeField]
        private String onlineStatus;
        
        [SerializeField]
        private UserLocation[] locations;
        
        /// <summary>
        /// Same array as the field, viewed as IUserLocation[] through covariance.
        /// </summary>
        public IUserLocation[] Locations
        {
            get
            {
                IUserLocation[] a = locations;
                return a;
            }
        }

        public String Iri
        {
            get
            { 
                return targetActorIri;
            }
        }

        public String OnlineStatus
        {
            get { return onlineStatus; }
            set { onlineStatus = value; }
        }
    }

    [Serializable]
    class FriendGroupMemberChangeNotificationEventArgs : ANotificationEventArgs<IFriendGroupMemberChangeNotification>, IFriendGroupMemberChangeNotification
    {
        [SerializeField]
        internal string categoryId;
        
        [SerializeField]
        internal string[] members;

        public string[] Members => members;

        /// <summary>
        /// Read from the categoryId field.
        /// </summary>
        public string Iri => categoryId;
    }
}
