/*
 * Exercises live captions and meeting transcription end to end. Each test either signs in or
 * raises a caption event directly, drives the scene with Player clicks and timed runs, and checks
 * the caption manager's state, the caption label and the events recorded from the event bus. A
 * SpeechHub made per test instance is the other end of the caption connection. It joins a room,
 * turns text into microphone audio, keeps what the client sends and sends captions of its own.
 * Dispose runs the base teardown, resets the static China SKU flag that one test sets, then
 * disposes the hub.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonComponent;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using Tests.FriendGraph;
using Tests.Speech;
using VRMeeting;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Events.Caption;
using VRMeeting.Events.LiveCaption;
using VRMeeting.Multiplayer;
using VRMeeting.Notification;
using Xunit;
using static Tests.FriendGraph.FriendGraphScene;
using Player = UnityEngine.StandIn.Player;

namespace Tests.Assets
{
    /// <summary>
    /// MS14: live captions and meeting transcription after alice signs in to room 1001 (org-1: captions on, transcription
    /// off), over the caption hub stand-in where a second member (bob) joins natively; the microphone records a WAV of
    /// spoken words (espeak-ng through the engine layer).
    /// </summary>
    public class LiveCaptionTests : AssetsScene, IClassFixture<FriendGraphBackend>
    {
        /// <summary>
        /// Scene path of the caption label; the tests read its text and active state through Text
        /// and IsActive.
        /// </summary>
        private const string CaptionText = "CaptionUI(Clone)/Panel/Text";
        private readonly SpeechHub hub;

        public LiveCaptionTests(FriendGraphBackend backend) : base(backend)
        {
            // xUnit builds a new class instance for each test, so each test gets its own hub and
            // none of its received captions carry over.
            hub = new SpeechHub();
        }

        public override void Dispose()
        {
            base.Dispose();
            // The flag is set through the type, so it outlives this instance; resetting it keeps
            // later tests on the default SKU.
            VRMeeting.Version.IsChinaSku = false;
            hub.Dispose();
        }

        /// <summary>
        /// Shorthand for the caption manager singleton that every assertion below queries.
        /// </summary>
        private static CaptionManager Captions => CaptionManager.instance;

        private void SignInAndWaitForTheSwitches()
        {
            Assert.True(SignIn("alice", "1001", "1234"));
            // Caption availability arrives after sign-in, so later steps wait up to 10 seconds for
            // it before touching captions or transcription.
            Assert.True(Player.RunUntil(() => Captions.IsCaptionAvailable(), 10f));
        }

        /// <summary>Leaves the meeting room and enters it again (the caption SDK leaves and joins with it).</summary>
        private static void ReenterRoom()
        {
            VRMeetingMultiplayerManager.instance.LeaveRoom();
            // The join must not start until Photon reports the client out of the room, or the
            // rejoin would overlap the leave.
            Assert.True(Player.RunUntil(() => !PhotonNetwork.InRoom, 5f));
            VRMeetingMultiplayerManager.instance.JoinRoom("1001");
            // Half a second lets the rejoin begin; callers then poll for the state they expect.
            Player.Run(0.5f);
        }

        [Fact]
        public void MS14_WhatTheRoomSaysReachesTheCaptionUI()
        {
            // The hub joins room 1001 with language en before sign-in, so another member is
            // already there when the client's caption SDK joins.
            hub.Join("1001", "en");
            // Speak renders the phrase as audio, and the scene's microphone reads the WAV file
            // that WriteWav stores.
            Player.MicrophoneWav = WriteWav(hub.Speak("hello world"));
            SignInAndWaitForTheSwitches();
            // Opens the caption UI through the viewer control bar, then its Tools button, then the
            // LiveCaption entry, in that order.
            Do("click Canvas/Launcher/ViewerControlBar", "click Canvas/ViewerInRoomControlBar/Bar/Tools", "click Canvas/ViewerInRoomControlBar/ToolsPanel/LiveCaption");
            Assert.True(Captions.IsCaptionUiOpened());

            // the user's words reach the room's members and the user's own captions
            Assert.True(Player.RunUntil(() => IsActive(CaptionText) && Text(CaptionText).Contains("Alice: hello world"), 30f), "no caption of the microphone");
            // The hub keeps the raw messages it received; the client's message must carry its
            // account id as uid together with the recognized words.
            Assert.Contains(hub.Captions.ToArray(), caption => caption.Contains("\"uid\":\"acc-alice\"") && caption.Contains("hello world"));

            // another member's caption
            hub.Send("good day", "en");
            // A caption sent by the hub appears under the other member's name.
            Assert.True(Player.RunUntil(() => Text(CaptionText).Contains("Bob: good day"), 5f));

            // leaving the room closes the captions and the SDK leaves the hub's room
            VRMeetingMultiplayerManager.instance.LeaveRoom();
            // Leaving the room must close the caption UI within five seconds.
            Assert.True(Player.RunUntil(() => !Captions.IsCaptionUiOpened(), 5f));
            hub.Send("after", "en");
            // Half a second gives a late caption time to arrive; its text must still be absent
            // from the label.
            Player.Run(0.5f);
            Assert.DoesNotContain("after", Text(CaptionText));
        }

        [Fact]
        public void TranscriptionFollowsTheOrgSwitchIsSharedInTheRoomIsMeteredAndIsOffForTheChinaSku()
        {
            // Sets the service token that the usage send and the usage query later in this test go
            // through.
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.SetServiceToken("svc-usage");
            SignInAndWaitForTheSwitches();
            // The first organisation has transcription off, so neither a running meeting nor its
            // availability is expected, and the StartTranscription button starts nothing within
            // two seconds.
            Assert.False(Captions.IsMeeting() || Captions.IsMeetingAvailable());
            Do("click Canvas/Launcher/StartTranscription");
            Assert.False(Player.RunUntil(() => Captions.IsMeeting(), 2f));

            // Records every availability update from here on; the org change below must produce
            // exactly one.
            List<MeetingAvailableStateUpdateEvent> available = Record<MeetingAvailableStateUpdateEvent>();
            VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId = "org-2";
            // The profile's new org takes effect only when the room is entered again, where
            // availability is evaluated anew.
            ReenterRoom();
            Assert.True(Player.RunUntil(() => Captions.IsMeetingAvailable(), 10f));
            Assert.Single(available);

            // A second Photon client joins room 1001 so the test can read the room's custom
            // properties as another member sees them.
            LoadBalancingClient bob = new LoadBalancingClient { UserId = "acc-bob" };
            bob.OpJoinOrCreateRoom(new EnterRoomParams { RoomName = "1001" });
            List<CaptionMeetingStateUpdateEvent> states = Record<CaptionMeetingStateUpdateEvent>();
            List<TalratixOwnerInfoBasic> owners = new List<TalratixOwnerInfoBasic> { new TalratixOwnerInfoBasic { acc_id = "acc-alice", email = "alice@example.com" } };
            // Starting with acc-alice as owner must set the meeting on, publish the starter's id
            // and display name as room properties and raise one state update.
            EventBus.TriggerEvent(new CaptionStartMeetingEvent(owners));
            Assert.True(Captions.IsMeeting());
            Assert.Equal("acc-alice", bob.CurrentRoom.CustomProperties["StartTranscribeUserId"]);
            Assert.Equal("Alice", bob.CurrentRoom.CustomProperties["StartTranscribeUserName"]);
            Assert.Single(states);

            // Two seconds of transcription; the usage check below expects about 2000, with 100
            // either way for timing.
            Player.Run(2f);
            EventBus.TriggerEvent(new CaptionStopMeetingEvent(owners));
            Assert.False(Captions.IsMeeting());
            // Stopping leaves the starter id key in place with an empty string value.
            Assert.Equal("", bob.CurrentRoom.CustomProperties["StartTranscribeUserId"]);
            // The usage is sent asynchronously, so the test waits for its completion log before
            // querying.
            Assert.True(Player.RunUntil(() => Logged("[VRMeetingVFBOMCManager][SendAIUsage] onCompleted called."), 10f));
            // Wait turns the callback pair into a return value; the error callback completes it
            // with null.
            QueryAIUsageResponse usage = Wait<QueryAIUsageResponse>(done => ManagerComponent<VRMeetingVFBOMCManager>.Instance.QueryAIUsage("org-2", 1, 0, 0, u => done(u), e => done(null)));
            Assert.InRange(usage.usage, 1900, 2100);

            // another member's transcription comes through the room's properties
            bob.CurrentRoom.SetCustomProperties(new Hashtable { ["StartTranscribeUserId"] = "acc-bob", ["StartTranscribeUserName"] = "Bob", ["StartTranscribeTimestamp"] = 1000L });
            Assert.True(Player.RunUntil(() => Captions.IsMeeting(), 5f));
            Assert.Equal("Bob", Captions.GetStartTranscribeUserName());
            // The second client leaves before the China SKU check.
            bob.OpLeaveRoom(false);

            VRMeeting.Version.IsChinaSku = true;
            ReenterRoom();
            // With the China SKU flag set, re-entering evaluates availability as false even for
            // org-2; the log line shows the update ran before the state is read.
            Assert.True(Player.RunUntil(() => Logged("UpdateMeetingAvailableState, new isMeetingAvailable=False"), 10f));
            Assert.False(Captions.IsMeetingAvailable());
        }

        [Fact]
        public void CaptionsCloseThemselvesAfterAnHour()
        {
            // Records notifications raised when the captions close on their own.
            List<CreateOmniCommonNotificationEvent> notifications = Record<CreateOmniCommonNotificationEvent>();
            // Opens the caption UI straight from the event, without signing in.
            EventBus.TriggerEvent(new CreateLiveCaptionEvent());
            Assert.True(Captions.IsCaptionUiOpened());

            // With timeScale 60, scaled time runs 60 times faster; the UI must still be open after
            // Run(59) and closed within two more seconds, on either side of the hour in the test
            // name.
            UnityEngine.Time.timeScale = 60f;
            Player.Run(59f);
            Assert.True(Captions.IsCaptionUiOpened());
            Assert.True(Player.RunUntil(() => !Captions.IsCaptionUiOpened(), 2f));
            Assert.False(Captions.IsCaptionUiOpened());
            // Exactly one notification is raised, and its message matches the text shown in the
            // notification object.
            Assert.Equal("Captions are turned off.", Assert.Single(notifications).message);
            Assert.Equal("Captions are turned off.", Text("AssetsManagers/OmniCommonNotification(Clone)/Message"));
        }
    }
}
