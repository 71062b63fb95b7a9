/*
 * ScriptableObject that seeds fake chat history from a DummyUsers asset. DebugFakeChats rebuilds
 * the chat and note lists, first ten private chats with users 0-9, then ten group chats that
 * together cover users 0-99. The referenced DummyUsers must already hold a current user and at
 * least 100 users, or the indexing fails.
 */
using System.Collections.Generic;
using UnityEngine;
using FriendGraph.Model;
using System;

namespace FriendGraph
{
    [CreateAssetMenu(fileName = "DummyChats", menuName ="Friend Graph Manager/DummyChats")]
    public class DummyChats : ScriptableObject
    {
        [SerializeField] private DummyUsers _dummyUsers;
        [SerializeField] public DataContainer<GroupChatInfo, IGroupChatInfo> _groupChatInfos = new ();
        [SerializeField] public GroupChatMemberResponse _groupChatMemberResponse = new ();
        [SerializeField] private List<Chat> _chatdatas = new List<Chat> ();
        [SerializeField] private List<Note> _notedatas = new List<Note> ();

        internal List<Chat> ChatDatas => _chatdatas;
        internal List<Note> Notedatas => _notedatas;

        [ContextMenu("DebugFakeChats")]
        public void DebugFakeChats () {
            // Both lists are cleared first so rerunning from the context menu replaces data
            // instead of duplicating it; ChatDatas is the same list as _chatdatas.
            ChatDatas.Clear ();
            Notedatas.Clear ();
            int chatCount = 10;
            for (int i = 0; i < chatCount; i++) {
                long time = DateTimeOffset.Now.ToUnixTimeMilliseconds ();
                var user = _dummyUsers.UserDatas[i];
                ChatMembers chatmembers = new ChatMembers (new List<UserRelationship> { user }, 1);
                string noteIri = "https://friends-api.example/notes/" + Guid.NewGuid ().ToString ();
                // Each note goes from the current user to the partner and embeds both user Iris
                // and its own note Iri. The ReadStatus below points to that same note Iri, and the
                // chat Iri reuses the partner's Iri.
                Note lastnote = new Note (_dummyUsers.CurrentUser.Iri + " to " + user.Iri + ", noteIri: " + noteIri, time, _dummyUsers.CurrentUser, user, noteIri);
                Notedatas.Add (lastnote);
                ReadStatus readedStatus = new ReadStatus (0, noteIri);
                string chatIri = user.Iri;
                Chat newchat = new Chat (chatmembers, user.Name, lastnote, "test", ChatType.Private_Chat, chatIri, readedStatus);
                _chatdatas.Add (newchat);
            }

            for (int i = 0; i < chatCount; i++) {
                List<UserRelationship> users = new List<UserRelationship> ();
                // Group i takes ten consecutive users, e.g. i = 3 takes users 30-39, so groups
                // never share members.
                for (int j = i * 10; j < i * 10 + 10; j++) {
                    var user = _dummyUsers.UserDatas[j];
                    users.Add (user);
                }
                ChatMembers group = new ChatMembers (users, users.Count);

                List<Note> lastnote = new List<Note> ();
                // One note per member, each added to Notedatas, so a full run ends with 20 chats
                // and 110 notes.
                for (int j = 0; j < users.Count; j++) {
                    var user = users[j];
                    string noteIri = "https://friends-api.example/notes/" + Guid.NewGuid ().ToString ();
                    string content = _dummyUsers.CurrentUser.Iri + " to " + user.Iri + ", noteIri: " + noteIri;
                    long time = DateTimeOffset.Now.ToUnixTimeMilliseconds ();
                    Note one = new Note (content, time, _dummyUsers.CurrentUser, user, noteIri);
                    lastnote.Add (one);
                    Notedatas.Add (one);
                }

                // The group's last note and read status both point to the note for its first
                // member, and its chat Iri is that member's Iri.
                ReadStatus readedStatus = new ReadStatus (0, lastnote[0].Iri);
                string chatIri = users[0].Iri;
                Chat group0 = new Chat (group, "Group_" + i, lastnote[0], "test", ChatType.Group_Chat, chatIri, readedStatus);
                _chatdatas.Add (group0);
            }
        }
    }
}
