// Stand-in for PUN: the app's one client of the in-process cloud, serviced every frame, and the callback base class.
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        static PhotonNetwork()
        {
            UnityEngine.StandIn.Player.Resetting += () => NetworkingClient = new LoadBalancingClient();
            UnityEngine.StandIn.Player.UpdateStarting += () => NetworkingClient.Service();
        }

        public static LoadBalancingClient NetworkingClient { get; private set; } = new LoadBalancingClient();

        public static bool InRoom => NetworkingClient.InRoom;

        public static Room CurrentRoom => NetworkingClient.CurrentRoom;

        public static Realtime.Player LocalPlayer => NetworkingClient.LocalPlayer;

        public static string NickName
        {
            get => NetworkingClient.NickName;
            set => NetworkingClient.NickName = value;
        }

        public static bool JoinOrCreateRoom(string roomName)
        {
            return NetworkingClient.OpJoinOrCreateRoom(new EnterRoomParams { RoomName = roomName });
        }

        public static bool LeaveRoom(bool becomeInactive = true)
        {
            return NetworkingClient.OpLeaveRoom(becomeInactive);
        }

        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            return NetworkingClient.OpRaiseEvent(eventCode, eventContent, raiseEventOptions, sendOptions);
        }

        public static void AddCallbackTarget(object target)
        {
            NetworkingClient.AddCallbackTarget(target);
        }

        public static void RemoveCallbackTarget(object target)
        {
            NetworkingClient.RemoveCallbackTarget(target);
        }
    }

    /// <summary>Receives the matchmaking and in-room callbacks while enabled.</summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviour, IMatchmakingCallbacks, IInRoomCallbacks
    {
        public virtual void OnEnable()
        {
            PhotonNetwork.AddCallbackTarget(this);
        }

        public virtual void OnDisable()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnLeftRoom()
        {
        }

        public virtual void OnPlayerEnteredRoom(Realtime.Player newPlayer)
        {
        }

        public virtual void OnPlayerLeftRoom(Realtime.Player otherPlayer)
        {
        }

        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
        }
    }
}
