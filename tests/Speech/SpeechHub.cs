/*
 * Wraps the native caption-ai-client library for the speech tests. The CAC_ functions drive one
 * client handle per room member, while the CAH_ functions act on the hub directly by its URL. Join
 * creates, connects and seats a member and makes it the current one. Caption, Send, AzureToken and
 * Speak all go through that current member, so a member must have joined first. Dispose releases
 * every client that Join created.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using BRARIBEX.Speech;

namespace Tests.Speech
{
    /// <summary>The in-process caption hub for the speech tests: its admin side and a second room member at the native level.</summary>
    public sealed class SpeechHub : IDisposable
    {
        /// <summary>
        /// Native code calls back through this delegate, so the instance passed in must stay
        /// reachable; the onCaption field keeps it alive for the hub's lifetime.
        /// </summary>
        public delegate void EventCallback(string eventName, string data);

        [DllImport("caption-ai-client")] static extern IntPtr CAC_createCaptionAIClient();
        [DllImport("caption-ai-client")] static extern int CAC_connect(IntPtr c, string url, string uid, string name, string key, string value, string authType, int attempts, uint delay);
        [DllImport("caption-ai-client")] static extern int CAC_joinRoom(IntPtr c, string rid);
        [DllImport("caption-ai-client")] static extern int CAC_enableCaption(IntPtr c, string locale);
        [DllImport("caption-ai-client")] static extern int CAC_disableCaption(IntPtr c);
        [DllImport("caption-ai-client")] static extern void CAC_registerEventCb(IntPtr c, string eventName, EventCallback cb);
        [DllImport("caption-ai-client")] static extern int CAC_sendMyCaption(IntPtr c, string json);
        [DllImport("caption-ai-client")] static extern int CAC_requestAzureToken(IntPtr c, StringBuilder buffer, int length);
        [DllImport("caption-ai-client")] static extern void CAC_releaseCaptionAIClient(IntPtr c);
        [DllImport("caption-ai-client")] static extern int CAH_registerViveToken(string url, string uid, string token);
        [DllImport("caption-ai-client")] public static extern int CAH_expireSession(string url, string uid);
        [DllImport("caption-ai-client")] static extern int CAH_getCloudSS(string url, string uid, StringBuilder buffer, int length);

        /// <summary>
        /// A fresh GUID, formatted as 32 hex digits without hyphens, gives each hub a distinct URL.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:5080/caption-hub/" + Guid.NewGuid().ToString("N");
        /// <summary>
        /// Filled from the native notifyCaption callback, which may run on another thread, hence
        /// the lock.
        /// </summary>
        public readonly List<string> Captions = new List<string>();
        private readonly EventCallback onCaption;
        private readonly List<IntPtr> members = new List<IntPtr>();
        private IntPtr member;

        public SpeechHub()
        {
            onCaption = (name, data) => { lock (Captions) { Captions.Add(data); } };
            // serverUrl is static, so this points every later reader of it at this hub.
            CaptionAIManagerWrapper.serverUrl = Url;
        }

        public void Register(string uid, string viveToken)
        {
            CAH_registerViveToken(Url, uid, viveToken);
        }

        /// <summary>A member ("bob" by default) joins the room, with captions in the locale when one is given.</summary>
        public void Join(string room, string locale, string uid = "bob")
        {
            // The token is the uid plus "-token", e.g. "bob-token" for the default member, and
            // CAC_connect below is given the same value.
            Register(uid, uid + "-token");
            members.Add(member = CAC_createCaptionAIClient());
            CAC_connect(member, Url, uid, uid, "viveToken", uid + "-token", "viveport", 0, 0);
            CAC_registerEventCb(member, "notifyCaption", onCaption);
            CAC_joinRoom(member, room);
            // A null locale joins without captions.
            if (locale != null)
            {
                CAC_enableCaption(member, locale);
            }
        }

        public void Caption(string locale)
        {
            if (locale == null)
            {
                CAC_disableCaption(member);
            }
            else
            {
                CAC_enableCaption(member, locale);
            }
        }

        public void Send(string text, string locale)
        {
            // Builds the JSON by concatenation with the uid fixed to bob. For example, Send("hi",
            // "en") sends {"uid":"bob","userName":"Bob","text":"hi","translation":{"en":"hi"}}.
            CAC_sendMyCaption(member, "{\"uid\":\"bob\",\"userName\":\"Bob\",\"text\":\"" + text + "\",\"translation\":{\"" + locale + "\":\"" + text + "\"}}");
        }

        /// <summary>A speech-service token the hub issues to the member.</summary>
        public string AzureToken()
        {
            StringBuilder result = new StringBuilder(512);
            CAC_requestAzureToken(member, result, result.Capacity);
            // Takes the first element of the reply's result array as the token, so a reply whose
            // result is missing or empty throws here.
            return Newtonsoft.Json.Linq.JObject.Parse(result.ToString())["result"][0].ToString();
        }

        public string CloudSS(string uid)
        {
            StringBuilder result = new StringBuilder(8192);
            CAH_getCloudSS(Url, uid, result, result.Capacity);
            return result.ToString();
        }

        /// <summary>
        /// Polls every 20 ms until the condition holds or timeoutMs passes. It then evaluates the
        /// condition once more, so a condition that turns true right at the deadline still counts.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(20);
            }
            return condition();
        }

        /// <summary>16 kHz PCM of the phrase, spoken through the engine layer's synthesis (espeak-ng behind the Speech SDK stand-in).</summary>
        public byte[] Speak(string text)
        {
            SpeechConfiguration configuration = new SpeechConfiguration();
            configuration.setSpeechMode(SpeechConfiguration.SpeechMode.SYNTHESIS);
            configuration.setSpeechProvider(SpeechConfiguration.SpeechProvider.MICROSOFT_AZURE);
            configuration.setSynthesisVoiceName("en-US-AvaNeural");
            // The key comes from the hub, which is why Speak needs a joined member.
            configuration.setAzureSubscriptionKey(AzureToken());
            StreamingRecognizer synthesizer = new StreamingRecognizer();
            synthesizer.initialize(configuration);
            Handler handler = new Handler();
            synthesizer.SetEventListener(handler);
            synthesizer.Start();
            synthesizer.MakeSpeech(text);
            synthesizer.Stop();
            // Holds the last buffer onSynthesisResult reported, or null if none arrived.
            return handler.Audio;
        }

        /// <summary>Writes PCM followed by a second of silence, in 20 ms pieces as a microphone would.</summary>
        public static void Write(Action<byte[]> write, byte[] pcm)
        {
            // 32000 zero bytes are one second of silence at 16 kHz 16-bit mono (16000 × 2).
            byte[] all = new byte[pcm.Length + 32000];
            Array.Copy(pcm, all, pcm.Length);
            // 640 bytes are 20 ms at that rate. The last chunk is shorter when the total is not a
            // multiple: 1000 bytes of speech give 33000 in all, which is 51 full chunks and a
            // final chunk of 360.
            for (int i = 0; i < all.Length; i += 640)
            {
                write(all.AsSpan(i, Math.Min(640, all.Length - i)).ToArray());
            }
        }

        public void Dispose()
        {
            members.ForEach(CAC_releaseCaptionAIClient);
        }

        public class Handler : IEventHandler
        {
            public readonly List<Dictionary<string, string>> Translations = new List<Dictionary<string, string>>();
            public byte[] Audio;

            public void onTranscribe(string s) { }
            public void onTranscribePartial(string s) { }
            public void onTranslate(string s) { }
            /// <summary>
            /// Stores the second dictionary, which tests index by target language. The lock is
            /// there because recognizer callbacks may run on other threads.
            /// </summary>
            public void onTranslate(Dictionary<string, string> result, Dictionary<string, string> s) { lock (Translations) { Translations.Add(s); } }
            public void onTranslatePartial(string s) { }
            public void onTranslatePartial(Dictionary<string, string> result, Dictionary<string, string> s) { }
            public void onSynthesisCompleted() { }
            public void onSynthesisResult(byte[] result) { Audio = result; }
            public void onError(string s) { }
        }
    }
}
