/*
 * Serializable result models for group chats. GroupChatMemberResponse sorts member ids into
 * duplicate, failed and successful lists, and GroupChatInfo holds a group's iri, name and the
 * creation time of its last note.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace FriendGraph.Model
{
    [Serializable]
    public class GroupChatMemberResponse : IGroupChatMemberResponse
    {
	    /// <summary>
	    /// Each list starts empty, so a new response returns empty lists rather than null. The
	    /// getters hand out these same lists, so caller edits change the response.
	    /// </summary>
	    [SerializeField]
        private List<String> duplicate = new List<String>();
        
        [SerializeField]
        private List<String> fail = new List<String>();
        
        [SerializeField]
        private List<String> success = new List<String>();
        
        public List<String> Duplicate
        {
            get { return duplicate; }
        }

        public List<String> Fail
        {
            get { return fail; }
        }

        public List<String> Success
        {
            get { return success; }
        }
    }

    [Serializable]
    public class GroupChatInfo : IGroupChatInfo
    {
        [SerializeField]
        internal String groupIri;
        
        [SerializeField]
        internal String name;
        
        [SerializeField]
        internal Int64 lastNoteCreateTime;

        public String Name
        {
            get
            {
                return name;
            }
        }

        public Int64 LastNoteCreateTime
        {
            get
            {
                return lastNoteCreateTime;
            }
        }

        /// <summary>
        /// Read from the groupIri field.
        /// </summary>
        public String Iri
        {
            get
            {
                return groupIri;
            }
        }
    }
}
