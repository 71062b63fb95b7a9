/*
 * Holds the local user and a map of online users keyed by profile id. Lookups fall back to Me, and
 * status changes to Me are broadcast on the event bus.
 */
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events;

namespace VRMeeting.Users
{
    /// <summary>
    /// The signed-in user (Me) and the users online with them, by account id.
    /// </summary>
    public class UsersData
    {
        private readonly Dictionary<string, User> onlineUsers = new Dictionary<string, User>();

        public User Me { get; } = new User();

        public User[] AllOnlineUsers
        {
            get { return onlineUsers.Values.ToArray(); }
        }

        public User GetOnlineUser(string userId)
        {
            User user;
            if (userId != null && onlineUsers.TryGetValue(userId, out user))
            {
                return user;
            }
            // Me is not in the map unless added, yet asking for one's own id still returns Me; a
            // null or unknown id gives null.
            return userId != null && userId == Me.Profile.Id ? Me : null;
        }

        public void SetOnlineUser(User user)
        {
            // Replaces any user with the same id; a null id throws.
            onlineUsers[user.Profile.Id] = user;
        }

        public void RemoveOnlineUser(string userId)
        {
            onlineUsers.Remove(userId);
        }

        public void SetMyStatus(UserStatus status)
        {
            Debug.Log("[UsersData][SetMyStatus] " + status);
            Me.Status = status;
            EventBus.TriggerEvent(new LocalUserStatusChangedEvent(status));
        }
    }
}
