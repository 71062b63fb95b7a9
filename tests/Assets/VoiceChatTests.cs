/*
 * Tests voice between the signed-in app and a second Photon client, bob, that joins the voice room
 * directly. Bob treats the first element of every received event's data as a float audio frame.
 * The constructor feeds a tone to the microphone, signs in and waits for the voice session, so
 * each test starts connected. BobHearsAlice and BobSpeaks pump and raise this traffic by hand,
 * because bob's client receives nothing unless Service is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using Photon.Voice.PUN;
using Tests.FriendGraph;
using UnityEngine;
using VRMeeting;
using Xunit;
using Player = UnityEngine.StandIn.Player;

namespace Tests.Assets
{
    /// <summary>
    /// MS15: the voice chat of room 1001 once alice signs in, over the Photon Voice stand-in; the microphone records a tone;
    /// a second member (acc-bob) stands in the voice room and in the game room as clients of the in-process cloud.
    /// </summary>
    public class VoiceChatTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        private readonly LoadBalancingClient bob = new LoadBalancingClient { UserId = "acc-bob" };
        private readonly List<float[]> bobHeard = new List<float[]>();

        public VoiceChatTests(FriendGraphBackend backend) : base(backend)
        {
            Player.MicrophoneWav = WriteWav(Tone());
            Assert.True(SignIn("alice", "1001", "1234"));
            Assert.True(Player.RunUntil(() => Voice.IsJoinedVoiceChatSession(), 5f));
            // The cast assumes every event bob receives carries an object array whose first item
            // is a float array. An event of any other shape would throw here.
            bob.EventReceived += e => bobHeard.Add((float[])((object[])e.CustomData)[0]);
            bob.OpJoinOrCreateRoom(new EnterRoomParams { RoomName = "1001_voice_" });
        }

        private static VRMeetingVoiceChatManager Voice => VRMeetingVoiceChatManager.instance;

        private bool BobHearsAlice()
        {
            // Pumping once before Clear drops frames queued earlier, so only fresh audio is
            // judged.
            bob.Service();
            bobHeard.Clear();
            Player.RunUntil(() =>
            {
                bob.Service();
                return bobHeard.Count > 5;
            }, 1f);
            // A frame counts as heard when any sample exceeds 0.2. Muted or silent frames stay
            // below that.
            return bobHeard.Any(frame => frame.Max() > 0.2f);
        }

        private void BobSpeaks()
        {
            // 320 samples of a sine advancing 0.2 radians per sample, with peaks near 1.
            float[] frame = Enumerable.Range(0, 320).Select(i => (float)Math.Sin(i * 0.2)).ToArray();
            bob.OpRaiseEvent(PunVoiceClient.AudioFrameEventCode, new object[] { frame, 16000 }, new RaiseEventOptions(), SendOptions.SendReliable);
            // Running a tenth of a second lets the app receive the frame before its source is
            // queried.
            Player.Run(0.1f);
        }

        [Fact]
        public void MS15_TheVoiceChatCarriesEachMembersVoiceAndTheMuteGoesToTheRoom()
        {
            Assert.True(BobHearsAlice());

            BobSpeaks();
            AudioSource bobsVoice = Voice.GetOtherPlayerAudioSource("acc-bob");
            Assert.True(bobsVoice.isPlaying);
            Assert.Equal(Voice.GetOtherPlayerSessionAudioInfo("acc-bob").audioSource, bobsVoice);
            Player.Run(1f);
            // Bob's source stops playing within a second after his frames end.
            Assert.False(bobsVoice.isPlaying);

            LoadBalancingClient bobInGame = new LoadBalancingClient { UserId = "acc-bob" };
            bobInGame.OpJoinOrCreateRoom(new EnterRoomParams { RoomName = "1001" });
            Do("click Canvas/Launcher/ViewerControlBar", "click Canvas/ViewerInRoomControlBar/Bar/Mute");
            bobInGame.Service();
            Assert.True(Voice.IsLocalPlayerMute());
            // Mute reaches the game room as the isMute custom property on alice's player, which
            // bob's game client reads after one Service.
            Assert.Equal(true, bobInGame.CurrentRoom.Players.Values.Single(p => p.UserId == "acc-alice").CustomProperties["isMute"]);
            Assert.False(BobHearsAlice());
        }

        [Fact]
        public void TheVoiceRejoinsAfterTheCloudDropsItAndKeepsToItsGroupsAndDeafening()
        {
            // Leaving the voice room without the app asking for it makes the reconnect handler
            // rejoin, logging its first retry.
            PunVoiceClient.Instance.Client.OpLeaveRoom(false);
            Player.Run(0.5f);
            Assert.False(Voice.IsJoinedVoiceChatSession());
            Assert.True(Player.RunUntil(() => Logged("[VoiceChatManager][OnLocalPlayerRejoinedSession]"), 5f));
            Assert.True(Voice.IsJoinedVoiceChatSession());
            Assert.True(Logged("[ReconnectHandler][Reconnecting] retry 1"));

            Assert.True(Voice.CreateVoiceGroup(out byte group));
            // The first group created gets id 1.
            Assert.Equal(1, group);
            Voice.StartSpeakingToGroup(group);
            // Alice's voice reaches bob only after he subscribes to the group, stops when she
            // stops speaking to it, and returns when she speaks to all.
            Assert.False(BobHearsAlice());
            bob.OpChangeGroups(null, new[] { group });
            Assert.True(BobHearsAlice());
            Voice.StopSpeakingToGroup(group);
            Assert.False(BobHearsAlice());
            Voice.StartSpeakingToAll();
            Assert.True(BobHearsAlice());

            BobSpeaks();
            Voice.DeafeningLocalPlayer(true);
            Assert.True(Voice.GetOtherPlayerAudioSource("acc-bob").mute);
            Voice.LocallyMuteRemotePlayer("acc-bob", true);
            Voice.DeafeningLocalPlayer(false);
            // A local mute on bob outlasts the end of deafening, so his source stays muted.
            Assert.True(Voice.GetOtherPlayerAudioSource("acc-bob").mute);
        }
    }
}
