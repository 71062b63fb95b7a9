/*
 * Bridges Photon PUN room callbacks to plain C# delegates registered through the
 * StartListen/StopListen pairs. OnJoinedRoom, OnLeftRoom and OnPlayerEnteredRoom convert Photon
 * players to PlayerInfo and invoke them. The local PlayerInfo is stored in localPlayerInfo and
 * written into the local player's custom properties, at once when in a room and again in
 * OnJoinedRoom. That way, info set before joining still reaches the room. ToPlayerInfo reads those
 * properties back, splitting the mute flag from the other entries.
 */
using System;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The app's multiplayer network (Photon): tells its listeners when the local player joined or left the game room, lost
    /// the network, or another player joined, and shares each player's PlayerInfo through the room's player properties.
    /// </summary>
    public class NetworkManager : MonoBehaviourPunCallbacks
    {
        /// <summary>
        /// The last object to wake wins; the field is cleared only when that same object is
        /// destroyed.
        /// </summary>
        public static NetworkManager instance;

        /// <summary>
        /// The property key under which the mute flag travels; ToPlayerInfo moves it into isMute,
        /// so it never shows up in PlayerInfo.properties.
        /// </summary>
        private const string MuteKey = "isMute";

        [SerializeField] private NetworkType networkType = NetworkType.Photon;

        private PlayerInfo localPlayerInfo;
        private Action<PlayerInfo[]> onJoinedGame;
        private Action onLeftGame;
        private Action<NetworkConnectionErrorCode> onDisconnectedFromNetwork;
        private Action<PlayerInfo> onPlayerConnected;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public NetworkType GetNetworkType()
        {
            return networkType;
        }

        /// <summary>The client of the network that other services (the voice chat) follow into its rooms.</summary>
        public object GetNetworkSolution(NetworkType type)
        {
            // Only Photon has a client here; NetworkType.None yields null.
            return type == NetworkType.Photon ? PhotonNetwork.NetworkingClient : null;
        }

        public void StartListenOnJoinedGameEvent(Action<PlayerInfo[]> callback) => onJoinedGame += callback;

        public void StopListenOnJoinedGameEvent(Action<PlayerInfo[]> callback) => onJoinedGame -= callback;

        public void StartListenOnLeftGameEvent(Action callback) => onLeftGame += callback;

        public void StopListenOnLeftGameEvent(Action callback) => onLeftGame -= callback;

        public void StartListenOnDisconnectedFromNetworkEvent(Action<NetworkConnectionErrorCode> callback) => onDisconnectedFromNetwork += callback;

        public void StopListenOnDisconnectedFromNetworkEvent(Action<NetworkConnectionErrorCode> callback) => onDisconnectedFromNetwork -= callback;

        public void StartListenOnPlayerConnectedEvent(Action<PlayerInfo> callback) => onPlayerConnected += callback;

        public void StopListenOnPlayerConnectedEvent(Action<PlayerInfo> callback) => onPlayerConnected -= callback;

        /// <summary>Shares the local player's info with the room (kept until the player is in one).</summary>
        public void SetPlayerInfo(PlayerInfo playerInfo)
        {
            localPlayerInfo = playerInfo;
            // Outside a room there is no local Photon player to write to, so the info waits in
            // localPlayerInfo until OnJoinedRoom.
            if (PhotonNetwork.InRoom && playerInfo != null)
            {
                Hashtable props = new Hashtable();
                props[MuteKey] = playerInfo.isMute;
                // Properties are laid over the mute flag, so a property named like MuteKey
                // replaces the isMute value.
                foreach (var property in playerInfo.properties)
                {
                    props[property.Key] = property.Value;
                }
                // SetCustomProperties merges these keys into the player's existing ones; a key
                // dropped from PlayerInfo.properties stays in the room.
                PhotonNetwork.LocalPlayer.SetCustomProperties(props);
            }
        }

        /// <summary>The network id of the player in the room, -1 when not there.</summary>
        public int GetPlayerNetworkId(string playerId)
        {
            // Matches on UserId, so the first player with that id wins. ActorNumber is Photon's
            // per-room number for the player.
            Photon.Realtime.Player player = PhotonNetwork.InRoom ? PhotonNetwork.CurrentRoom.Players.Values.FirstOrDefault(p => p.UserId == playerId) : null;
            return player != null ? player.ActorNumber : -1;
        }

        public PlayerInfo GetRemotePlayerInfo(int networkId)
        {
            Photon.Realtime.Player player = PhotonNetwork.InRoom ? PhotonNetwork.CurrentRoom.GetPlayer(networkId) : null;
            // Yields null for the local player, for an unknown number and outside a room.
            return player != null && !player.IsLocal ? ToPlayerInfo(player) : null;
        }

        public override void OnJoinedRoom()
        {
            // Re-sends the info set before joining; with none set, SetPlayerInfo just stores null
            // and sends nothing.
            SetPlayerInfo(localPlayerInfo);
            // The array includes the local player, unlike GetRemotePlayerInfo.
            onJoinedGame?.Invoke(PhotonNetwork.CurrentRoom.Players.Values.Select(ToPlayerInfo).ToArray());
        }

        public override void OnLeftRoom()
        {
            onLeftGame?.Invoke();
        }

        public override void OnPlayerEnteredRoom(Photon.Realtime.Player newPlayer)
        {
            // Only players entering after the local join arrive here; those already present come
            // in OnJoinedRoom's array.
            onPlayerConnected?.Invoke(ToPlayerInfo(newPlayer));
        }

        private static PlayerInfo ToPlayerInfo(Photon.Realtime.Player player)
        {
            // Copies the id, name and actor number. A non-string property key, or a non-bool mute
            // value, makes the casts below throw InvalidCastException.
            PlayerInfo info = new PlayerInfo { playerId = player.UserId, playerName = player.NickName, networkId = player.ActorNumber };
            foreach (var property in player.CustomProperties)
            {
                if ((string)property.Key == MuteKey)
                {
                    info.isMute = (bool)property.Value;
                }
                else
                {
                    info.properties[(string)property.Key] = property.Value;
                }
            }
            return info;
        }
    }
}
