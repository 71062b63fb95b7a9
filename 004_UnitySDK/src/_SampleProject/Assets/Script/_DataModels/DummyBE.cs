/*
 * Scene singleton that seeds an in-memory fake backend on Awake. It fills the user, friend-request
 * and chat assets in a fixed order and exposes them to the sample. Editor context-menu actions
 * then change user statuses or fire SDK delegates to mimic server events.
 */
using System.Collections.Generic;
using UnityEngine;
using FriendGraph.Model;
using Cysharp.Threading.Tasks;
using System;
using static FriendGraph.Utility;

namespace FriendGraph
{
    public class DummyBE : Singleton<DummyBE>
    {
        [SerializeField] private DummyUsers _dummyUsers;
        [SerializeField] private DummyChats _dummyChats;
        [SerializeField] private DummyFriendRequests _dummyFndReqs;

        /// <summary>
        /// Serialized, so a scene saved with this true makes Initialize skip seeding. It also stops
        /// a second seeding when both Awake and the context menu run.
        /// </summary>
        [SerializeField] bool _initialized = false;

        public Dictionary<string, byte[]> _uploadedFile;

        public DummyUsers DummyUsers => _dummyUsers;
        public DummyChats DummyChats => _dummyChats;
        public DummyFriendRequests DummyFndReqs => _dummyFndReqs;

        private void Awake ()
        {
            Initialize();
        }
        [ContextMenu("Initialize")]
        public void Initialize()
        {
            if(_initialized) { return; }
            // Order matters: users must exist before anything indexes them. All users are set to
            // Friend before the two request fakes, so those fakes can overwrite users 20-29 and
            // 30-39 without being undone.
            DummyUsers.DebugFakeUser();         // _dummyUsers
            DummyUsers.DebugSet10UsersFriend(); // _dummyUsers
            _dummyFndReqs.FakeReceivedFndReq(); // Req
            _dummyFndReqs.FakeSendedFndReq();   // Req
            DummyChats.DebugFakeChats();        // _dummyChats
            _uploadedFile = new Dictionary<string, byte[]> ();

            _initialized = true;
        }

        [ContextMenu("SetAllUserToFriend")]
        public void SetAllUserToFriend ()
        {
            for (int i = 0; i < _dummyUsers.UserDatas.Count; i++) {
                UserProfile user = _dummyUsers.UserDatas[i];
                // Only pending received requests are promoted; users in SendRequest or None keep
                // their status.
                if (user.Status == FriendshipStatus.ReceiveRequest) {
                    user.Status = FriendshipStatus.Friend;
                }
            }
        }

        [ContextMenu("SimulateNoteReadNumChanged")]
        public void SimulateNoteReadNumChanged ()
        {
            FriendGraphManager.Instance.InvorkDelegate<INotesChangedDelegate> (d => {
                // Fired with a null sender and default event args, so listeners must not rely on
                // either.
                d?.OnNoteReadNumUpdate (null, new NoteReadNotificationEventArgs ());
            });
        }

        public async UniTask SimulateReceiveFndReq (FriendGraphSession session)
        {
            UserProfile user = _dummyUsers.UserDatas[0];
            user.Status = FriendshipStatus.ReceiveRequest;
            // The received list is replaced, not appended to, leaving user 0 as the only pending
            // request.
            DummyFndReqs.ReceivedFndReq.Clear();
            DummyFndReqs.ReceivedFndReq.Add (user);
            await UniTask.Delay (1000);
            await UniTask.Yield ();
            FriendGraphManager.Instance.InvorkDelegate<IFriendRequestsDelegate> (d => {
            });
        }
    }
}
