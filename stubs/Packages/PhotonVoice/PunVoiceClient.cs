// Stand-in for Photon Voice's PUN client: a LoadBalancingClient of its own joins the voice room that goes with the PUN room
// in the in-process cloud, sends its primary recorder's frames to the others there and plays theirs through a Speaker each.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using Photon.Voice.Unity;
using UnityEngine;

namespace Photon.Voice.PUN
{
    public class PunVoiceClient : MonoBehaviour, IOnEventCallback, IInRoomCallbacks
    {
        /// <summary>The event code of an audio frame in the voice room: content { float[] samples, int frequency }.</summary>
        public const byte AudioFrameEventCode = 201;

        private const string VoiceRoomSuffix = "_voice_";

        private static PunVoiceClient instance;
        private readonly Dictionary<int, Speaker> speakers = new Dictionary<int, Speaker>();

        public bool AutoConnectAndJoin = true;

        public Recorder PrimaryRecorder;

        public static PunVoiceClient Instance => instance != null ? instance : instance = FindObjectOfType<PunVoiceClient>();

        public LoadBalancingClient Client { get; } = new LoadBalancingClient();

        /// <summary>A remote voice got its speaker (an object under the client with an AudioSource).</summary>
        public event Action<Speaker> SpeakerLinked;

        private void Awake()
        {
            instance = this;
            Client.AddCallbackTarget(this);
        }

        private void Update()
        {
            Client.Service();
        }

        private void OnDestroy()
        {
            Disconnect();
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>Joins the voice room of the PUN room the app is in; false when not in one or already in the voice room.</summary>
        public bool ConnectAndJoinRoom()
        {
            if (!PhotonNetwork.InRoom || Client.InRoom)
            {
                return false;
            }
            Client.UserId = PhotonNetwork.NetworkingClient.UserId;
            Client.NickName = PhotonNetwork.NickName;
            return Client.OpJoinOrCreateRoom(new EnterRoomParams { RoomName = PhotonNetwork.CurrentRoom.Name + VoiceRoomSuffix });
        }

        public void Disconnect()
        {
            Client.OpLeaveRoom(false);
            foreach (int actor in new List<int>(speakers.Keys))
            {
                DropSpeaker(actor);
            }
        }

        /// <summary>Sends a recorded frame to the others in the voice room (to listeners of the group, 0 is everyone).</summary>
        internal void Transmit(float[] frame, int frequency, byte interestGroup)
        {
            RaiseEventOptions options = new RaiseEventOptions { Receivers = ReceiverGroup.Others, InterestGroup = interestGroup };
            Client.OpRaiseEvent(AudioFrameEventCode, new object[] { frame, frequency }, options, SendOptions.SendReliable);
        }

        public void OnEvent(EventData photonEvent)
        {
            if (photonEvent.Code != AudioFrameEventCode || Client.CurrentRoom == null)
            {
                return;
            }
            object[] content = (object[])photonEvent.CustomData;
            if (!speakers.TryGetValue(photonEvent.Sender, out Speaker speaker))
            {
                GameObject speakerObj = new GameObject("Speaker " + photonEvent.Sender, typeof(AudioSource), typeof(Speaker));
                speakerObj.transform.SetParent(transform, false);
                speaker = speakerObj.GetComponent<Speaker>();
                speaker.Actor = Client.CurrentRoom.GetPlayer(photonEvent.Sender);
                speakers.Add(photonEvent.Sender, speaker);
                SpeakerLinked?.Invoke(speaker);
            }
            speaker.Play((float[])content[0], (int)content[1]);
        }

        public void OnPlayerLeftRoom(Realtime.Player otherPlayer)
        {
            DropSpeaker(otherPlayer.ActorNumber);
        }

        /// <summary>Unlinks the remote voice; its speaker object goes unless the app moved it out of the client to keep it.</summary>
        private void DropSpeaker(int actor)
        {
            if (speakers.TryGetValue(actor, out Speaker speaker))
            {
                speakers.Remove(actor);
                if (speaker != null && speaker.transform.parent == transform)
                {
                    Destroy(speaker.gameObject);
                }
            }
        }

        public void OnPlayerEnteredRoom(Realtime.Player newPlayer)
        {
        }

        public void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
        }

        public void OnPlayerPropertiesUpdate(Realtime.Player targetPlayer, Hashtable changedProps)
        {
        }
    }
}
