/*
 * Defines small payload classes that copy their constructor arguments into public fields and add
 * no behaviour or validation, so a null user, chat or string passes through unchanged. Most carry
 * a FriendGraph relationship or chat, some with a string; the first two carry a Users.User
 * instead, and MeetingRoomFullEvent carries nothing, so its type alone is the signal. Fields stay
 * public and writable after construction, so any code holding an instance can replace them.
 */
namespace VRMeeting
{
    public class DenySomeoneToMyOfficeEvent
    {
        public VRMeeting.Users.User theUser;

        public DenySomeoneToMyOfficeEvent(VRMeeting.Users.User user)
        {
            this.theUser = user;
        }
    }

    public class SomeoneCancelToMyOfficeEvent
    {
        public VRMeeting.Users.User theUser;

        public SomeoneCancelToMyOfficeEvent(VRMeeting.Users.User user)
        {
            this.theUser = user;
        }
    }

    public class MeetingRoomFullEvent
    {
        public MeetingRoomFullEvent()
        {
        }
    }

    public class InvitationSentEvent
    {
        public FriendGraph.IUserRelationship theUser;

        public InvitationSentEvent(FriendGraph.IUserRelationship user)
        {
            this.theUser = user;
        }
    }

    public class InvitationSentResponseEvent
    {
        public FriendGraph.IUserRelationship theUser;
        /// <summary>
        /// The key is kept as given; nothing here looks it up or checks it, so an unknown or null
        /// key reaches receivers unchanged.
        /// </summary>
        public string theMessageKey;

        public InvitationSentResponseEvent(FriendGraph.IUserRelationship user, string messageKey)
        {
            this.theUser = user;
            this.theMessageKey = messageKey;
        }
    }

    /// <summary>
    /// Has the same shape as InvitationSentResponseEvent: a relationship plus a message key, both
    /// stored unchecked.
    /// </summary>
    public class VisitFriendSpaceFullEvent
    {
        public FriendGraph.IUserRelationship theUser;
        public string theMessageKey;

        public VisitFriendSpaceFullEvent(FriendGraph.IUserRelationship user, string messageKey)
        {
            this.theUser = user;
            this.theMessageKey = messageKey;
        }
    }

    public class FriendRequestAcceptEvent
    {
        public FriendGraph.IUserRelationship theUser;
        
        public FriendRequestAcceptEvent(FriendGraph.IUserRelationship user)
        {
            this.theUser = user;
        }
    }

    public class FriendRequestRejectEvent
    {
        public FriendGraph.IUserRelationship theUser;
        
        public FriendRequestRejectEvent(FriendGraph.IUserRelationship user)
        {
            this.theUser = user;
        }
    }

    public class FriendRequestSentEvent
    {
        public FriendGraph.IUserRelationship theUser;
        
        public FriendRequestSentEvent(FriendGraph.IUserRelationship user)
        {
            this.theUser = user;
        }
    }

    public class FriendInviteCallbackEvent
    {
        public FriendGraph.IUserRelationship theUser;
        /// <summary>
        /// Any string is accepted; the constructor does not compare it against a set of known
        /// callback names.
        /// </summary>
        public string theCallbackName;

        public FriendInviteCallbackEvent(FriendGraph.IUserRelationship user, string callbackName)
        {
            this.theUser = user;
            this.theCallbackName = callbackName;
        }
    }

    public class FriendGraphChatMuteCallbackEvent
    {
        public FriendGraph.IChat theChat;
        /// <summary>
        /// The mute and unmute events hold a message field rather than a key field, and the
        /// constructor stores it verbatim.
        /// </summary>
        public string theMessage;

        public FriendGraphChatMuteCallbackEvent(FriendGraph.IChat chat, string message)
        {
            this.theChat = chat;
            this.theMessage = message;
        }
    }

    public class FriendGraphChatUnmuteCallbackEvent
    {
        public FriendGraph.IChat theChat;
        public string theMessage;

        public FriendGraphChatUnmuteCallbackEvent(FriendGraph.IChat chat, string message)
        {
            this.theChat = chat;
            this.theMessage = message;
        }
    }

    public class SelectChatRoomMemberFullEvent
    {
        /// <summary>
        /// This string is the only payload, so no user or chat travels with this event.
        /// </summary>
        public string theMessage;

        public SelectChatRoomMemberFullEvent(string message)
        {
            this.theMessage = message;
        }
    }

    public class FriendGraphChatSentInvitationCallbackEvent
    {
        public FriendGraph.IChat theChat;
        /// <summary>
        /// This event pairs the chat with a key, unlike the mute and unmute events, which pair it
        /// with a message.
        /// </summary>
        public string theMessageKey;

        public FriendGraphChatSentInvitationCallbackEvent(FriendGraph.IChat chat, string messageKey)
        {
            this.theChat = chat;
            this.theMessageKey = messageKey;
        }
    }
}
