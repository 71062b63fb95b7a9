// Stand-in for the Agora RTM invitation service (VRMeeting.AgoraRtm): keeps the registered invitation handlers in-process (nothing in the repo sends an invitation).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VRMeeting.AgoraRtm
{
    /// <summary>An invitation to a user's channel.</summary>
    public class InvitationData
    {
    }
}

namespace VRMeeting.AgoraRtm.SyncRTMCore
{
    public class ConnectionStateChangedEventArgs : EventArgs
    {
    }

    /// <summary>The signed-in user's RTM connection: the handlers of invitation and channel events.</summary>
    public class SyncRTMUserManager
    {
        public static readonly SyncRTMUserManager instance = new SyncRTMUserManager();

        private readonly List<Delegate[]> inviteCallbacks = new List<Delegate[]>();

        public void RegisterInviteCallback(PropertyChangedEventHandler propertyChanged, EventHandler joinChannelSuccess, EventHandler joinChannelFail,
            EventHandler<ConnectionStateChangedEventArgs> connectionStateChanged, EventHandler leaveChannel, EventHandler connectionConnected,
            EventHandler connectionDisconnected, EventHandler<string> ownerLeftChannel)
        {
            inviteCallbacks.Add(new Delegate[] { propertyChanged, joinChannelSuccess, joinChannelFail, connectionStateChanged, leaveChannel, connectionConnected, connectionDisconnected, ownerLeftChannel });
        }

        public void UnRegisterInviteCallback(PropertyChangedEventHandler propertyChanged, EventHandler joinChannelSuccess, EventHandler joinChannelFail,
            EventHandler<ConnectionStateChangedEventArgs> connectionStateChanged, EventHandler leaveChannel, EventHandler connectionConnected,
            EventHandler connectionDisconnected, EventHandler<string> ownerLeftChannel)
        {
            Delegate[] handlers = { propertyChanged, joinChannelSuccess, joinChannelFail, connectionStateChanged, leaveChannel, connectionConnected, connectionDisconnected, ownerLeftChannel };
            inviteCallbacks.RemoveAll(x => x.SequenceEqual(handlers));
        }
    }
}
