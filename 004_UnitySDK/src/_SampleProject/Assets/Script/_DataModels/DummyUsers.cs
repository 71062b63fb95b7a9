/*
 * ScriptableObject holding the fake user roster. DebugFakeUser creates a current user with a fixed
 * id plus 100 users with fresh GUIDs. Each user is built by filling a JSON template and
 * overwriting a new UserProfile from it. The other debug methods set every user's friendship
 * status at once.
 */
using System.Collections.Generic;
using UnityEngine;
using FriendGraph.Model;

namespace FriendGraph
{
    [CreateAssetMenu(fileName = "DummyUsers", menuName = "Friend Graph Manager/DummyUsers")]
    public class DummyUsers : ScriptableObject
    {
        /// <summary>
        /// Braces are doubled because the string goes through string.Format; slots 0-3 are the Iri,
        /// name, preferred username and status.
        /// </summary>
        readonly string _jsonTemplete =
@"
                {{
                    ""userIri"": ""{0}"",
                    ""name"": ""{1}"",
                    ""preferredUsername"": ""{2}"",
                    ""status"": ""{3}"",
                    ""headIconDataUrl"": ""http://images.example/head-icon.jpg"",
                    ""snapshotDataUrl"": ""http://images.example/snapshot.jpg""
                }}";
        [SerializeField] private List<UserProfile> _userDatas = new List<UserProfile> ();
        [SerializeField] public FriendGroupInfo _friendGroup;
        [SerializeField] public DataContainer<FriendGroup, IFriendGroup> _friendGroups = new ();
        [SerializeField] public DataContainer<UserOnLineInfoStatus, IUserOnLineInfoStatus> _favoriteFriendsList = new ();

        [SerializeField] private UserProfile _currentUser;

        public List<UserProfile> UserDatas => _userDatas;
        public UserProfile CurrentUser => _currentUser;

        [ContextMenu("DebugFakeUser")]
        public void DebugFakeUser()
        {
            string currentUserName = "FakeUser";                                                        // CurrentUser
            // The fixed id keeps the current user's Iri the same across runs, while the other
            // users get new Iris each time.
            _currentUser = CreateUserAndProfile (currentUserName, "144ed2b8-c17d-4f61-a11c-63049e7e5aff");

            _userDatas.Clear();
            // DummyChats indexes up to user 99, so lowering this count breaks its group seeding.
            int userCount = 100;
            for (int i = 0; i < userCount; i++) {
                string name = "User_" + i.ToString();                                                   // UserName
                var user = CreateUserAndProfile (name, System.Guid.NewGuid ().ToString ());
                _userDatas.Add(user);
            }
        }

        private UserProfile CreateUserAndProfile (string name, string accountID)
        {
            string id = accountID;
            string iri = "https://friends-api.example/users/" + id;
            // The preferred username is the raw id, and the status slot gets the name of
            // FriendshipStatus.None.
            string jsonstr = string.Format(_jsonTemplete, iri, name, id, FriendshipStatus.None);
            var user = new UserProfile();
            JsonUtility.FromJsonOverwrite(jsonstr, user);
            return user;
        }
        [ContextMenu("DebugSet10UsersFriend")]
        public void DebugSet10UsersFriend ()
        {
            // Sets every user in the list to Friend, however many there are.
            for (int i = 0; i < _userDatas.Count; i++) {                                              // SetFriend
                _userDatas[i].Status = FriendshipStatus.Friend;
            }
        }
        [ContextMenu ("DebugSetAllUsersUnFriend")]
        public void DebugSetAllUsersUnFriend ()
        {
            for (int i = 0; i < _userDatas.Count; i++) {
                _userDatas[i].Status = FriendshipStatus.None;
            }
        }
    }
}
