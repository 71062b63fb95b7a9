using System.Collections.Generic;
using BRARIBEX.Speech;
using Xunit;

namespace Tests.Speech
{
    public class CaptionTests
    {
        private readonly List<bool> inits = new List<bool>();
        private readonly List<string> errors = new List<string>();
        private readonly List<SttStatus> stt = new List<SttStatus>();

        private CaptionAIManagerWrapper NewWrapper(bool cloudSS)
        {
            CaptionAIManagerWrapper wrapper = new CaptionAIManagerWrapper(ok => inits.Add(ok));
            wrapper.RegisterErrorEvent((name, data) => errors.Add(name));
            wrapper.RegisterSttStatusEvent(status => { lock (stt) { stt.Add(status); } });
            wrapper.SetProperty("microphoneSource", "pushStream");
            wrapper.SetProperty("silenceDetector", "disable");
            wrapper.SetProperty("CloudSS", cloudSS ? "enable" : "disable");
            return wrapper;
        }

        [Fact]
        public void SP4_SpokenWordsReachAnotherMembersCaptions()
        {
            using SpeechHub hub = new SpeechHub();
            hub.Join("room-1", "en");
            hub.Register("alice", "alice-token");
            CaptionAIManagerWrapper alice = NewWrapper(false);
            alice.Init("alice", "Alice", "alice-token", "tw", false);
            alice.SetupMicrophone(MicStatus.UNMUTE);
            alice.JoinRoom("room-1");

            SpeechHub.Write(alice.WriteAudioData, hub.Speak("hello world"));

            Assert.True(SpeechHub.WaitFor(() => hub.Captions.Count > 0));
            Caption caption = Newtonsoft.Json.JsonConvert.DeserializeObject<Caption>(hub.Captions[0]);
            alice.DisposeSync(true);
            Assert.Equal(new[] { true }, inits);
            Assert.Equal("alice", caption.uid);
            Assert.Equal("hello world", caption.translation["en"]);
            Assert.Equal("hello world", caption.text);
        }
    }
}
