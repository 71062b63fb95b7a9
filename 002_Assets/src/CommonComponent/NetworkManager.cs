using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// The app's network session: publishes the local player's info to the room (the player's properties).
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager instance;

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

        public void SetPlayerInfo(PlayerInfo playerInfo)
        {
            Debug.Log("[NetworkManager][SetPlayerInfo] player: " + playerInfo.playerId);
            if (PhotonNetwork.InRoom)
            {
                Hashtable props = new Hashtable();
                foreach (KeyValuePair<string, object> property in playerInfo.properties)
                {
                    props[property.Key] = property.Value;
                }
                PhotonNetwork.LocalPlayer.SetCustomProperties(props);
            }
        }
    }
}
