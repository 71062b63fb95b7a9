/*
 * Drives the speech engine layer end to end against an in-process caption hub. SpeechHub issues
 * the speech tokens and synthesizes the reference PCM, and Translation turns a token into a
 * recognizer configuration. SpeechHub.Write streams that PCM in 20 ms chunks into a recognizer or
 * translator, while SpeechHub.WaitFor polls lists that engine callbacks fill from their own
 * threads. Each test that needs a hub owns one through a using declaration, so the native clients
 * it creates are released when the test ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIBEX.Speech;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests.Speech
{
    public class EngineTests
    {
        /// <summary>
        /// Builds a continuous translation configuration over two source locales and two target
        /// languages. Callers vary the token and may override the provider afterwards; the provider
        /// test passes an empty token because it checks only what initialize returns.
        /// </summary>
        private static SpeechConfiguration Translation(string token)
        {
            SpeechConfiguration configuration = new SpeechConfiguration();
            configuration.setSpeechMode(SpeechConfiguration.SpeechMode.TRANSLATION);
            configuration.setSpeechProvider(SpeechConfiguration.SpeechProvider.MICROSOFT_AZURE);
            configuration.setMicrophoneSource("pushStream");
            configuration.setAzureLidMode(LID.LID_CONTINUOUS);
            configuration.setEndPoint("wss://local.stt.speech.microsoft.com/speech/universal/v2");
            configuration.setTranslationSourceLanguages(new[] { "zh-TW", "en-US" });
            // These codes become the keys of each translation dictionary the handler records,
            // which the tests index with "en".
            configuration.setTranslationTargetLanguages(new[] { "zh-Hant", "en" });
            configuration.setAzureToken(token);
            return configuration;
        }

        /// <summary>A translation recognizer with a hub-issued token, its handler, and 16 kHz speech of "hello world".</summary>
        private static StreamingRecognizer Recognizer(SpeechHub hub, SpeechHub.Handler handler, out byte[] speech)
        {
            // Joining must come first, because AzureToken and Speak both go through the member
            // client that Join creates.
            hub.Join("room-1", null);
            speech = hub.Speak("hello world");
            StreamingRecognizer recognizer = new StreamingRecognizer();
            // A refused configuration fails the test here, rather than later as a missing
            // translation.
            Assert.True(recognizer.initialize(Translation(hub.AzureToken())));
            recognizer.SetEventListener(handler);
            return recognizer;
        }

        /// <summary>
        /// Runs one translator three times. With the placeholder key it must log an
        /// AuthenticationFailure cancellation and produce nothing. After alice signs in with her
        /// registered token, it must yield a completed caption and audio. The third run checks that
        /// a deInit during translation does not stop a later init and start from working.
        /// </summary>
        [Fact]
        public void SP10_SpeechToSpeechTranslatorTurnsSpeechIntoTextAndAudioWithTheTokenIssuedAtSignInOnly()
        {
            Player.Reset();
            Host.Program.BuildScene();
            using SpeechHub hub = new SpeechHub();
            List<string> logs = new List<string>();
            // Log messages can arrive on other threads, so additions are locked.
            Application.logMessageReceivedThreaded += (message, stack, type) => { lock (logs) { logs.Add(message); } };
            List<Caption> texts = new List<Caption>();
            List<byte[]> audio = new List<byte[]>();
            hub.Join("room-1", null);
            byte[] speech = hub.Speak("hello world");
            SpeechToSpeechTranslator translator = new SpeechToSpeechTranslator();
            translator.setTranslationSourceLocale("en-US");
            translator.setTranslationTargetLocale("en", "en-US-AvaNeural");
            bool Refused() => logs.ToArray().Any(line => line.Contains("CANCELED: ErrorCode=AuthenticationFailure"));
            // Runs one full session on the shared translator: init with the callbacks, start,
            // stream the speech plus a second of silence, and wait up to 15 s for done. It then
            // stops and deInits so that the next call can init again.
            void Translate(Func<bool> done)
            {
                translator.init("alice", "Alice", caption => { lock (texts) { texts.Add(caption); } }, audio.Add);
                translator.startTranslation();
                SpeechHub.Write(translator.writeAudioData, speech);
                SpeechHub.WaitFor(done);
                translator.stopTranslation();
                translator.deInit();
            }

            // The first commit's placeholder key: the speech stand-in takes only hub-issued credentials.
            SpeechToSpeechTranslator.azureSubscriptionKey = "<AZURE_SUBSCRIPTION_KEY>";
            Translate(Refused);
            // Captured now, because the later successful session adds to texts and audio before
            // the assertions run.
            bool refused = Refused() && texts.Count == 0 && audio.Count == 0;
            // Registers the token that alice signs in with below.
            hub.Register("alice", "alice-token");
            CaptionAIManagerWrapper alice = new CaptionAIManagerWrapper(ok => { });
            alice.SetProperty("microphoneSource", "pushStream");
            alice.SetProperty("CloudSS", "disable");
            alice.Init("alice", "Alice", "alice-token", "tw", false);
            Translate(() => audio.Count > 0 && texts.ToArray().Any(caption => caption.isCompleted));
            // ended by deInit while translating, it translates again once initialised and started anew
            translator.init("alice", "Alice", caption => { }, bytes => { });
            translator.startTranslation();
            translator.deInit();
            // A separate list, so only audio from the restarted session counts.
            List<byte[]> again = new List<byte[]>();
            translator.init("alice", "Alice", caption => { }, again.Add);
            translator.startTranslation();
            SpeechHub.Write(translator.writeAudioData, speech);
            bool translatesAgain = SpeechHub.WaitFor(() => again.Count > 0);
            translator.deInit();
            alice.DeInit();

            Assert.True(refused);
            // Takes the last completed caption, because partial captions are recorded too.
            Assert.Equal("hello world", texts.Last(caption => caption.isCompleted).translation["en"]);
            // Expects exactly one buffer of over 16000 bytes. At 16 kHz 16-bit mono (32000 bytes
            // per second, as Write assumes), that is more than half a second.
            Assert.True(audio.Single().Length > 16000);
            Assert.True(translatesAgain);
        }

        [Fact]
        public void SP11_EngineLayerSpeaksAndRecognizesOneUtteranceOnStartOneshot()
        {
            using SpeechHub hub = new SpeechHub();
            SpeechHub.Handler handler = new SpeechHub.Handler();
            StreamingRecognizer recognizer = Recognizer(hub, handler, out byte[] speech);

            // The speech is written twice, yet a oneshot start must give exactly one translation.
            // The two-second sleep leaves time for a second result to arrive before the count is
            // asserted.
            recognizer.StartOneshot();
            SpeechHub.Write(recognizer.write, speech);
            SpeechHub.Write(recognizer.write, speech);
            Assert.True(SpeechHub.WaitFor(() => handler.Translations.Count == 1));
            System.Threading.Thread.Sleep(2000);
            recognizer.deInitialize();

            Assert.True(speech.Length > 16000);
            Assert.Single(handler.Translations);
            Assert.Equal("hello world", handler.Translations[0]["en"]);
            // The result must hold the English translation but no zh-Hant entry.
            Assert.False(handler.Translations[0].ContainsKey("zh-Hant"));
        }

        [Fact]
        public void RecognizerChoosesTheEngineByProviderAndRefusesAnUnknownOne()
        {
            SpeechConfiguration google = Translation("");
            google.setSpeechProvider(SpeechConfiguration.SpeechProvider.GOOGLE_CLOUD);
            SpeechConfiguration cloud = Translation("");
            cloud.setSpeechProvider(SpeechConfiguration.SpeechProvider.CLOUD_SS);

            // SuperRecognizer accepts GOOGLE_CLOUD, while both recognizers refuse CLOUD_SS.
            Assert.True(new SuperRecognizer().initialize(google));
            Assert.False(new StreamingRecognizer().initialize(cloud));
            Assert.False(new SuperRecognizer().initialize(cloud));
        }

        [Fact]
        public void RefreshTokenLetsRecognitionGoOnAfterTheFirstTokenExpired()
        {
            using SpeechHub hub = new SpeechHub();
            SpeechHub.Handler handler = new SpeechHub.Handler();
            StreamingRecognizer recognizer = Recognizer(hub, handler, out byte[] speech);
            recognizer.Start();

            // Expires bob's session at the hub. Carol's Join then makes her the current member, so
            // the refreshed token comes through her client.
            SpeechHub.CAH_expireSession(hub.Url, "bob");
            hub.Join("room-1", null, "carol");
            recognizer.refreshToken(Translation(hub.AzureToken()));
            SpeechHub.Write(recognizer.write, speech);
            Assert.True(SpeechHub.WaitFor(() => handler.Translations.Count == 1));
            recognizer.Stop();
            recognizer.deInitialize();

            Assert.Equal("hello world", handler.Translations.Single()["en"]);
        }
    }
}
