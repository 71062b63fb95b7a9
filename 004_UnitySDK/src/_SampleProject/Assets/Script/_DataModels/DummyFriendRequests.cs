/*
 * ScriptableObject that fakes pending friend requests by marking fixed slices of the referenced
 * DummyUsers list. Users 20-29 become received requests and users 30-39 become sent requests. Both
 * methods clear their list first and need at least 40 users.
 */
using System.Collections.Generic;
using UnityEngine;

using FriendGraph.Model;

namespace FriendGraph
{
    [CreateAssetMenu(fileName = "DummyFriendRequests", menuName = "Friend Graph Manager/DummyFriendRequests")]
    public class DummyFriendRequests : ScriptableObject
    {
        [SerializeField] private List<UserRelationship> _sendedFndReq = new List<UserRelationship>();
        [SerializeField] private List<UserRelationship> _receivedFndReq = new List<UserRelationship>();
        [SerializeField] private DummyUsers _dummyUsers;

        public List<UserRelationship> SendedFndReq => _sendedFndReq;
        public List<UserRelationship> ReceivedFndReq => _receivedFndReq;

        [ContextMenu("FakeReceivedFndReq")]
        public void FakeReceivedFndReq()
        {
            ReceivedFndReq.Clear();
            for (int i = 0; i < 10; i++) {
                var user = _dummyUsers.UserDatas[20 + i];
                // The status is set on the UserProfile object taken from the list, so the change
                // also shows through DummyUsers.UserDatas.
                user.Status = FriendshipStatus.ReceiveRequest;
                ReceivedFndReq.Add(user);
            }
        }
        [ContextMenu("FakeSendedFndReq")]
        public void FakeSendedFndReq()
        {
            SendedFndReq.Clear();
            for (int i = 0; i < 10; i++) {
                var user = _dummyUsers.UserDatas[30 + i];
                user.Status = FriendshipStatus.SendRequest;
                SendedFndReq.Add(user);
            }
        }
    }
}
