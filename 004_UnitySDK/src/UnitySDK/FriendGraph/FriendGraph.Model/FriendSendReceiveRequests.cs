/*
 * Pairs two IUsers lists, Send and Receive, behind public auto-properties.
 */
using System;

namespace FriendGraph.Model
{
    [Serializable]
    public class FriendSendReceiveRequests : IFriendSendReceiveRequests
    {
        public IUsers Send { get; set; }
        public IUsers Receive { get; set; }
    }
}
