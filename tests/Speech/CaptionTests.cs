/*
 * Drives the caption and speech-to-text client against an in-process SpeechHub. Most tests go
 * through CaptionAIManagerWrapper, and some use the CaptionAIManager beneath it. The shared lists
 * record what the init, error, speech-to-text status and meeting callbacks report, and each test
 * compares them with the sequence its steps should produce. Audio from hub.Speak is pushed in
 * through WriteAudioData, and waits poll with SpeechHub.WaitFor. The silence test shortens the
 * manager's static watchdogs by replacing them through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BRARIBEX.Speech;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Speech
{
    public class CaptionTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so these lists start empty
        /// every time.
        /// </summary>
        private readonly List<bool> inits = new List<bool>();
        private readonly List<string> errors = new List<string>();
        /// <summary>
        /// Speech-to-text statuses can arrive on other threads, so the writers lock this list.
        /// </summary>
        private readonly List<SttStatus> stt = new List<SttStatus>();
        private readonly List<string> meetings = new List<string>();

        private CaptionAIManagerWrapper NewWrapper(bool cloudSS, string silenceDetector = "disable")
        {
            CaptionAIManagerWrapper wrapper = new CaptionAIManagerWrapper(ok => inits.Add(ok));
            wrapper.RegisterErrorEvent((name, data) => errors.Add(name));
            wrapper.RegisterSttStatusEvent(status => { lock (stt) { stt.Add(status); } });
            wrapper.RegisterMeetingStatusListener((status, reason) => meetings.Add(status + "/" + reason));
            // With pushStream the test acts as the microphone and feeds audio through
            // WriteAudioData.
            wrapper.SetProperty("microphoneSource", "pushStream");
            wrapper.SetProperty("silenceDetector", silenceDetector);
            wrapper.SetProperty("CloudSS", cloudSS ? "enable" : "disable");
            return wrapper;
        }

        /// <summary>Alice, with local speech-to-text, joined to room-1 where bob wants English captions.</summary>
        private CaptionAIManagerWrapper AliceInRoom(SpeechHub hub, MicStatus mic, string silenceDetector = "disable")
        {
            // The hub's room wants English captions, so a member joining it with an unmuted
            // microphone starts speech-to-text.
            hub.Join("room-1", "en");
            hub.Register("alice", "alice-token");
            CaptionAIManagerWrapper alice = NewWrapper(false, silenceDetector);
            alice.Init("alice", "Alice", "alice-token", "tw", false);
            alice.SetupMicrophone(mic);
            alice.JoinRoom("room-1");
            return alice;
        }

        [Fact]
        public void SP1_InitConnectsWithAViveTokenTheHubKnowsOnly()
        {
            using SpeechHub hub = new SpeechHub();
            CaptionAIManagerWrapper alice = NewWrapper(true);

            alice.Init("alice", "Alice", "alice-token", "cn", false);
            hub.Register("alice", "alice-token");
            alice.Init("alice", "Alice", "alice-token", "cn", true);
            alice.DeInit();

            // The first Init fails with onConnectError because the hub does not know the token
            // yet; the second one succeeds after Register.
            Assert.Equal(new[] { false, true }, inits);
            Assert.Equal(new[] { "onConnectError" }, errors);
            Assert.True(alice.isDeInit);
        }

        [Fact]
        public void SP2_JoiningARoomThatWantsCaptionsStartsSpeechToTextAndLeavingStopsIt()
        {
            using SpeechHub hub = new SpeechHub();
            CaptionAIManagerWrapper alice = AliceInRoom(hub, MicStatus.UNMUTE);

            int left = alice.LeaveRoom();
            int leftAgain = alice.LeaveRoom();
            alice.DeInit();

            // LeaveRoom returns 0 on success and a nonzero code when alice has already left.
            Assert.Equal(0, left);
            Assert.NotEqual(0, leftAgain);
            Assert.Equal(new[] { SttStatus.START, SttStatus.STOP }, stt);
        }

        [Fact]
        public void SP3_CaptionsReachTheListenerInItsLocaleOnly()
        {
            using SpeechHub hub = new SpeechHub();
            // The room is opened with a null locale. The captions alice sees are selected only by
            // EnableCaption and ChangeLocale.
            hub.Join("room-1", null);
            hub.Register("alice", "alice-token");
            CaptionAIManagerWrapper alice = NewWrapper(true);
            alice.Init("alice", "Alice", "alice-token", "tw", false);
            alice.JoinRoom("room-1");
            List<string> shown = new List<string>();

            alice.EnableCaption("de", (name, caption) => shown.Add(caption.uid + ":" + caption.text));
            // Hub captions are sent as bob, and only those in the enabled locale are shown: de
            // before ChangeLocale, en after it, and nothing once DisableCaption is called.
            hub.Send("guten tag", "de");
            hub.Send("hello", "en");
            alice.ChangeLocale("en");
            hub.Send("good day", "en");
            alice.DisableCaption();
            hub.Send("bye", "en");
            alice.DisposeSync(true);

            Assert.Equal(new[] { "bob:guten tag", "bob:good day" }, shown);
        }

        [Fact]
        public void SP4_SpokenWordsReachAnotherMembersCaptions()
        {
            using SpeechHub hub = new SpeechHub();
            CaptionAIManagerWrapper alice = AliceInRoom(hub, MicStatus.UNMUTE);

            // Synthetic speech from the hub is written into alice's push stream, and the caption
            // is then read back from what the hub received.
            SpeechHub.Write(alice.WriteAudioData, hub.Speak("hello world"));

            Assert.True(SpeechHub.WaitFor(() => hub.Captions.Count > 0));
            Caption caption = Newtonsoft.Json.JsonConvert.DeserializeObject<Caption>(hub.Captions[0]);
            alice.DisposeSync(true);
            Assert.Equal(new[] { true }, inits);
            Assert.Equal("alice", caption.uid);
            // The room wants English, so an en translation is present.
            Assert.Equal("hello world", caption.translation["en"]);
            Assert.Equal("hello world", caption.text);
        }

        [Fact]
        public void SP5_CloudSpeechPathSendsConfigurationStatusAndSpeechAudioToTheHub()
        {
            using SpeechHub hub = new SpeechHub();
            hub.Join("room-1", "en");
            hub.Register("alice", "alice-token");
            CaptionAIManager alice = new CaptionAIManager();
            alice.registerSttStatusEvent(status => stt.Add(status));
            alice.setProperty("microphoneSource", "pushStream");
            // init returns 0 on success.
            Assert.Equal(0, alice.init("alice", "Alice", "alice-token", "tw", "viveport", "", hub.Url));
            alice.setCloudSSSpeechProvider(SpeechConfiguration.SpeechProvider.CLOUD_SS);
            alice.setSourceLanguage("ja-JP");
            alice.setCloudSSEnableTTS(true);
            alice.setupMicrophone(MicStatus.UNMUTE);
            alice.joinRoom("room-1");

            SpeechHub.Write(alice.writeAudioData, hub.Speak("hello world"));

            // Waits until the hub has received more than 16000 bytes of audio, then takes a
            // snapshot of the state before leaving the room.
            Assert.True(SpeechHub.WaitFor(() => (long)JObject.Parse(hub.CloudSS("alice"))["audioBytes"] > 16000));
            JObject state = JObject.Parse(hub.CloudSS("alice"));
            alice.leaveRoom();
            alice.deInit();
            // The ja-JP source language reaches the hub as the bare code ja.
            Assert.Equal("ja", (string)state["config"]["translationSourceLanguage"]);
            Assert.Equal("en-US-AvaNeural", (string)state["config"]["synthesisVoiceName"]);
            Assert.Equal(1, (int)state["status"]["micStatus"]);
            Assert.Equal(SttStatus.START, stt.First());
        }

        [Fact]
        public void SP6_MicrophoneAndTheRoomsCaptionStatusSwitchSpeechToText()
        {
            using SpeechHub hub = new SpeechHub();
            CaptionAIManagerWrapper alice = AliceInRoom(hub, MicStatus.MUTE);

            // Muted at join, speech-to-text stays off until the unmute. The hub then switches
            // captions off and back on, and the final mute stops it: START, STOP, START, STOP.
            alice.UnMuteMicrophone();
            hub.Caption(null);
            hub.Caption("en");
            alice.MuteMicrophone();
            alice.DisposeSync(true);

            Assert.Equal(new[] { SttStatus.START, SttStatus.STOP, SttStatus.START, SttStatus.STOP }, stt);
        }

        [Fact]
        public void SP7_SilenceRemindsThenStopsSpeechToTextUnlessTheUserReplies()
        {
            using SpeechHub hub = new SpeechHub();
            List<int> reminds = new List<int>();
            CaptionAIManagerWrapper alice = AliceInRoom(hub, MicStatus.MUTE, "enable");
            alice.RegisterSilenceDetectorEvent(code => { lock (reminds) { reminds.Add(code); } });
            // The watchdogs wait 30 s and 15 s; the test rebuilds them with the same callbacks and 0.3 s / 0.6 s.
            Assert.Equal(30000, Shorten("remindWatchdog", "sendRemind", 300));
            Assert.Equal(15000, Shorten("stopSTTWatchdog", "sendSTTStop", 600));
            // The inner manager is read from the wrapper's private field because replyActive is
            // called on it directly.
            CaptionAIManager manager = (CaptionAIManager)typeof(CaptionAIManagerWrapper).GetField("captionAIManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(alice);

            alice.UnMuteMicrophone();
            // The first reminder, code 0, arrives after the shortened reminder timeout.
            Assert.True(SpeechHub.WaitFor(() => reminds.Count == 1, 5000));
            manager.replyActive(true);
            // After the reply, a second reminder 0 and then a code 1 arrive, and speech-to-text
            // stops, leaving START then STOP.
            Assert.True(SpeechHub.WaitFor(() => reminds.Count == 3 && stt.Count == 2, 5000));
            alice.DisposeSync(true);

            Assert.Equal(new[] { 0, 0, 1 }, reminds);
            Assert.Equal(new[] { SttStatus.START, SttStatus.STOP }, stt);
        }

        /// <summary>
        /// Builds a new watchdog of the same type from the timeout, the same static callback and
        /// the field name, and stores it in the private static field. Returns the old timeout read
        /// from _timeoutMilliseconds. The replacement stays in the static field after the test
        /// ends.
        /// </summary>
        private static int Shorten(string field, string callback, int timeoutMs)
        {
            FieldInfo watchdogField = typeof(CaptionAIManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static);
            object watchdog = watchdogField.GetValue(null);
            int original = (int)watchdog.GetType().GetField("_timeoutMilliseconds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(watchdog);
            Action action = (Action)Delegate.CreateDelegate(typeof(Action), typeof(CaptionAIManager).GetMethod(callback, BindingFlags.NonPublic | BindingFlags.Static));
            watchdogField.SetValue(null, Activator.CreateInstance(watchdog.GetType(), timeoutMs, action, field));
            return original;
        }

        [Fact]
        public void SP8_MeetingStartStopAndSessionExpiryReachTheMeetingListener()
        {
            using SpeechHub hub = new SpeechHub();
            CaptionAIManagerWrapper alice = AliceInRoom(hub, MicStatus.MUTE);
            // An offset within range and one recipient, so every meeting call is accepted.
            MeetingConfig config = new MeetingConfig { timezoneOffset = 8, userList = new List<string> { "bob@example.com" } };

            Assert.Equal(0, alice.StartMeeting(config));
            Assert.Equal(0, alice.StopMeeting(config));
            Assert.Equal(0, alice.StartMeeting(config));
            // Expiring alice's session on the hub stops the running meeting with SESSION_EXPIRED
            // and reports onDisconnect.
            SpeechHub.CAH_expireSession(hub.Url, "alice");
            alice.DeInit();

            Assert.Equal(new[] { "STARTED/INTENDED", "STOPPED/INTENDED", "STARTED/INTENDED", "STOPPED/SESSION_EXPIRED" }, meetings);
            Assert.Equal(new[] { "onDisconnect" }, errors);
        }

        [Fact]
        public void MeetingConfigResetsAnOutOfRangeTimezoneAndRefusesMissingRecipients()
        {
            CaptionAIManager manager = new CaptionAIManager();
            // Offsets of 15 and -13 are reset to 0. An empty address, or a null recipient list,
            // makes the call return -2012.
            MeetingConfig empty = new MeetingConfig { timezoneOffset = 15, userList = new List<string> { "" } };
            MeetingConfig none = new MeetingConfig { timezoneOffset = -13, userList = null };

            Assert.Equal(-2012, manager.startMeeting(empty));
            Assert.Equal(-2012, manager.stopMeeting(none));
            // The offsets are reset even though both calls are refused.
            Assert.Equal(0, empty.timezoneOffset);
            Assert.Equal(0, none.timezoneOffset);
        }

        [Fact]
        public void SP9_ShorterVadSilenceStopsSpeechToTextSoonAfterSpeech()
        {
            using SpeechHub hub = new SpeechHub();
            hub.Join("room-1", "en");
            hub.Register("alice", "alice-token");
            CaptionAIManager alice = new CaptionAIManager();
            alice.registerSttStatusEvent(status => { lock (stt) { stt.Add(status); } });
            alice.setProperty("microphoneSource", "pushStream");
            alice.setProperty("CloudSS", "disable");
            // 20 ms frames, aggressive mode and 300 ms of silence make speech-to-text stop soon
            // after the spoken phrase ends.
            alice.setVadConfigFrameLength(VadFrameLength.Is20ms);
            alice.setVadConfigOperationMode(VadOperatingMode.Aggressive);
            alice.setVadSilenceDurationMs(300);
            alice.init("alice", "Alice", "alice-token", "tw", "viveport", "", hub.Url);
            alice.setupMicrophone(MicStatus.UNMUTE);
            alice.joinRoom("room-1");

            SpeechHub.Write(alice.writeAudioData, hub.Speak("hello world"));

            // Done once a caption exists and the latest status is STOP. Silence alone ended
            // speech-to-text while alice was still in the room.
            Assert.True(SpeechHub.WaitFor(() => hub.Captions.Count > 0 && stt.Last() == SttStatus.STOP));
            alice.leaveRoom();
            alice.deInit();
            // The VAD getters still return the configured values after deInit.
            Assert.Equal(VadFrameLength.Is20ms, alice.getVadConfigFrameLength());
            Assert.Equal(VadOperatingMode.Aggressive, alice.getVadConfigOperationMode());
            Assert.Contains("hello world", hub.Captions[0]);
        }
    }
}
