// Stand-in for the Microsoft.CognitiveServices.Speech recognizers: continuous recognition of a pushed PCM stream, utterance by utterance.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CognitiveServices.Speech.Audio;

namespace Microsoft.CognitiveServices.Speech
{
    public class RecognitionResult
    {
        public string ResultId { get; internal set; }
        public ResultReason Reason { get; internal set; }
        public string Text { get; internal set; }
        public TimeSpan Duration { get; internal set; }
        public long OffsetInTicks { get; internal set; }
        public PropertyCollection Properties { get; } = new PropertyCollection();
    }

    public class SpeechRecognitionResult : RecognitionResult
    {
    }

    public class SessionEventArgs : EventArgs
    {
        public string SessionId { get; internal set; }
    }

    public class RecognitionEventArgs : SessionEventArgs
    {
        public ulong Offset { get; internal set; }
    }

    public class SpeechRecognitionEventArgs : RecognitionEventArgs
    {
        public SpeechRecognitionResult Result { get; internal set; }
    }

    public class SpeechRecognitionCanceledEventArgs : SpeechRecognitionEventArgs
    {
        public CancellationReason Reason { get; internal set; }
        public CancellationErrorCode ErrorCode { get; internal set; }
        public string ErrorDetails { get; internal set; }
    }

    public class AutoDetectSourceLanguageResult
    {
        public string Language { get; private set; }

        public static AutoDetectSourceLanguageResult FromResult(SpeechRecognitionResult result)
        {
            return new AutoDetectSourceLanguageResult { Language = result.Properties.GetProperty(PropertyId.SpeechServiceConnection_AutoDetectSourceLanguageResult) };
        }
    }

    public class PhraseListGrammar
    {
        private readonly Recognizer recognizer;

        private PhraseListGrammar(Recognizer recognizer)
        {
            this.recognizer = recognizer;
        }

        public static PhraseListGrammar FromRecognizer(Recognizer recognizer)
        {
            return new PhraseListGrammar(recognizer);
        }

        /// <summary>Kept with the recognizer; pocketsphinx's general model here takes no phrase hints.</summary>
        public void AddPhrase(string text)
        {
            recognizer.Phrases.Add(text);
        }
    }

    /// <summary>Reads the pushed stream on a worker thread, cuts it into utterances at silence and recognizes each.</summary>
    public abstract class Recognizer : IDisposable
    {
        private const int FrameBytes = SpeechService.SampleRate / 100 * 2; // 10 ms
        private const double SpeechRms = 300;
        private const int PreRollFrames = 30;

        internal readonly List<string> Phrases = new List<string>();
        private readonly SpeechConfig config;
        private readonly AudioConfig audio;
        private readonly string[] languages;
        private Thread worker;
        private volatile bool running;
        private readonly string sessionId = Guid.NewGuid().ToString("N");

        public string AuthorizationToken { get; set; }

        public event EventHandler<SessionEventArgs> SessionStarted;
        public event EventHandler<SessionEventArgs> SessionStopped;

        internal Recognizer(SpeechConfig config, AutoDetectSourceLanguageConfig autoDetect, AudioConfig audio)
        {
            this.config = config;
            this.audio = audio;
            languages = autoDetect?.Languages ?? new[] { config.SpeechRecognitionLanguage };
        }

        public Task StartContinuousRecognitionAsync()
        {
            // Here SessionStarted and any Canceled for a bad credential or missing input are
            // raised synchronously inside this call, before the returned task, whereas the Speech
            // SDK raises its events later from its own threads.
            SessionStarted?.Invoke(this, new SessionEventArgs { SessionId = sessionId });
            if (!SpeechService.IsAuthorized(config.Credential(AuthorizationToken)))
            {
                Cancel(CancellationErrorCode.AuthenticationFailure, "WebSocket upgrade failed: Authentication error (401). The credential was not issued by the caption hub or no longer holds.");
                return Task.CompletedTask;
            }
            // With no audio config this stub cancels at once with a runtime error, unlike the
            // Speech SDK, which then records from the default microphone.
            if (audio?.Stream == null)
            {
                Cancel(CancellationErrorCode.RuntimeError, "No audio input: the stand-in has no default microphone, push a stream.");
                return Task.CompletedTask;
            }
            running = true;
            worker = new Thread(ReadStream) { IsBackground = true };
            worker.Start();
            return Task.CompletedTask;
        }

        public Task StopContinuousRecognitionAsync()
        {
            running = false;
            if (worker != Thread.CurrentThread)
            {
                worker?.Join();
            }
            worker = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only the running flag is cleared here: the worker is not joined and nothing else is
        /// released, whereas the Speech SDK's Dispose frees the recognizer's native resources.
        /// </summary>
        public void Dispose()
        {
            running = false;
        }

        private void Cancel(CancellationErrorCode code, string details)
        {
            OnCanceled(code == CancellationErrorCode.NoError ? CancellationReason.EndOfStream : CancellationReason.Error, code, details);
            SessionStopped?.Invoke(this, new SessionEventArgs { SessionId = sessionId });
        }

        private void ReadStream()
        {
            List<byte> utterance = new List<byte>();
            Queue<byte[]> preRoll = new Queue<byte[]>();
            List<byte> pending = new List<byte>();
            long frames = 0;
            long utteranceStart = 0;
            int silenceMs = 0;
            int.TryParse(config.Properties.GetProperty(PropertyId.Speech_SegmentationSilenceTimeoutMs), out int segmentationMs);
            segmentationMs = segmentationMs > 0 ? segmentationMs : 500;
            bool ended = false;
            // After a stop, what was already pushed is still recognized.
            while (!ended)
            {
                byte[] chunk = audio.Stream.Read(running ? 50 : 0);
                if (chunk == null && !running)
                {
                    break;
                }
                ended = chunk != null && chunk.Length == 0;
                pending.AddRange(chunk ?? Array.Empty<byte>());
                for (; pending.Count >= FrameBytes; frames++)
                {
                    byte[] frame = pending.GetRange(0, FrameBytes).ToArray();
                    pending.RemoveRange(0, FrameBytes);
                    bool speech = Rms(frame) > SpeechRms;
                    if (utterance.Count == 0 && !speech)
                    {
                        preRoll.Enqueue(frame);
                        if (preRoll.Count > PreRollFrames)
                        {
                            preRoll.Dequeue();
                        }
                        continue;
                    }
                    if (utterance.Count == 0)
                    {
                        utteranceStart = frames - preRoll.Count;
                        utterance.AddRange(preRoll.SelectMany(f => f));
                        preRoll.Clear();
                        OnSpeechStart(utteranceStart);
                    }
                    utterance.AddRange(frame);
                    silenceMs = speech ? 0 : silenceMs + 10;
                    if (silenceMs >= segmentationMs)
                    {
                        Finish(utterance, utteranceStart);
                    }
                }
            }
            Finish(utterance, utteranceStart);
            if (ended)
            {
                Cancel(CancellationErrorCode.NoError, "");
            }
            else
            {
                SessionStopped?.Invoke(this, new SessionEventArgs { SessionId = sessionId });
            }
        }

        private void Finish(List<byte> utterance, long startFrame)
        {
            if (utterance.Count == 0)
            {
                return;
            }
            byte[] pcm = utterance.ToArray();
            utterance.Clear();
            if (!SpeechService.IsAuthorized(config.Credential(AuthorizationToken)))
            {
                Cancel(CancellationErrorCode.AuthenticationFailure, "Authentication error (401): the credential no longer holds.");
                running = false;
                return;
            }
            string text;
            try
            {
                text = SpeechService.Recognize(pcm);
            }
            catch (Exception e)
            {
                Cancel(CancellationErrorCode.RuntimeError, "pocketsphinx could not run: " + e.Message);
                running = false;
                return;
            }
            // pocketsphinx holds a US-English model only: speech is heard as English when English is among the languages.
            string language = languages.FirstOrDefault(l => l != null && l.StartsWith("en", StringComparison.OrdinalIgnoreCase));
            bool heard = text.Length > 0 && language != null;
            OnSpeechEnd(startFrame + pcm.Length / FrameBytes);
            RecognitionResult result = NewResult(heard, heard ? text : "", language);
            result.ResultId = Guid.NewGuid().ToString("N");
            result.Duration = TimeSpan.FromMilliseconds(pcm.Length / FrameBytes * 10);
            result.OffsetInTicks = TimeSpan.FromMilliseconds(startFrame * 10).Ticks;
            result.Properties.SetProperty(PropertyId.SpeechServiceConnection_AutoDetectSourceLanguageResult, language ?? "Unknown");
            OnRecognized(result);
        }

        private static double Rms(byte[] frame)
        {
            double sum = 0;
            for (int i = 0; i < frame.Length; i += 2)
            {
                double sample = BitConverter.ToInt16(frame, i);
                sum += sample * sample;
            }
            return Math.Sqrt(sum / (frame.Length / 2));
        }

        internal virtual void OnSpeechStart(long frame)
        {
        }

        internal virtual void OnSpeechEnd(long frame)
        {
        }

        internal abstract RecognitionResult NewResult(bool heard, string text, string language);

        internal abstract void OnRecognized(RecognitionResult result);

        internal abstract void OnCanceled(CancellationReason reason, CancellationErrorCode code, string details);
    }

    public sealed class SpeechRecognizer : Recognizer
    {
        /// <summary>
        /// Never raised in this stub, so there are no interim hypotheses; the Speech SDK raises
        /// Recognizing with partial text while an utterance is still in progress.
        /// </summary>
        public event EventHandler<SpeechRecognitionEventArgs> Recognizing;
        public event EventHandler<SpeechRecognitionEventArgs> Recognized;
        public event EventHandler<RecognitionEventArgs> SpeechStartDetected;
        public event EventHandler<RecognitionEventArgs> SpeechEndDetected;
        public event EventHandler<SpeechRecognitionCanceledEventArgs> Canceled;

        public SpeechRecognizer(SpeechConfig config) : base(config, null, null)
        {
        }

        public SpeechRecognizer(SpeechConfig config, AudioConfig audio) : base(config, null, audio)
        {
        }

        public SpeechRecognizer(SpeechConfig config, AutoDetectSourceLanguageConfig autoDetect) : base(config, autoDetect, null)
        {
        }

        public SpeechRecognizer(SpeechConfig config, AutoDetectSourceLanguageConfig autoDetect, AudioConfig audio) : base(config, autoDetect, audio)
        {
        }

        internal override void OnSpeechStart(long frame)
        {
            SpeechStartDetected?.Invoke(this, new RecognitionEventArgs { Offset = (ulong)TimeSpan.FromMilliseconds(frame * 10).Ticks });
        }

        internal override void OnSpeechEnd(long frame)
        {
            SpeechEndDetected?.Invoke(this, new RecognitionEventArgs { Offset = (ulong)TimeSpan.FromMilliseconds(frame * 10).Ticks });
        }

        internal override RecognitionResult NewResult(bool heard, string text, string language)
        {
            return new SpeechRecognitionResult { Reason = heard ? ResultReason.RecognizedSpeech : ResultReason.NoMatch, Text = text };
        }

        internal override void OnRecognized(RecognitionResult result)
        {
            Recognized?.Invoke(this, new SpeechRecognitionEventArgs { Result = (SpeechRecognitionResult)result });
        }

        internal override void OnCanceled(CancellationReason reason, CancellationErrorCode code, string details)
        {
            Canceled?.Invoke(this, new SpeechRecognitionCanceledEventArgs { Reason = reason, ErrorCode = code, ErrorDetails = details });
        }
    }
}

namespace Microsoft.CognitiveServices.Speech.Translation
{
    public class TranslationRecognitionResult : RecognitionResult
    {
        public IReadOnlyDictionary<string, string> Translations { get; internal set; }
    }

    public class TranslationRecognitionEventArgs : RecognitionEventArgs
    {
        public TranslationRecognitionResult Result { get; internal set; }
    }

    public class TranslationRecognitionCanceledEventArgs : TranslationRecognitionEventArgs
    {
        public CancellationReason Reason { get; internal set; }
        public CancellationErrorCode ErrorCode { get; internal set; }
        public string ErrorDetails { get; internal set; }
    }

    public sealed class TranslationRecognizer : Recognizer
    {
        private readonly SpeechTranslationConfig config;

        /// <summary>
        /// Never raised in this stub, whereas the Speech SDK raises Recognizing with partial text
        /// and translations during an utterance.
        /// </summary>
        public event EventHandler<TranslationRecognitionEventArgs> Recognizing;
        public event EventHandler<TranslationRecognitionEventArgs> Recognized;
        public event EventHandler<TranslationRecognitionCanceledEventArgs> Canceled;

        public TranslationRecognizer(SpeechTranslationConfig config) : this(config, null, null)
        {
        }

        public TranslationRecognizer(SpeechTranslationConfig config, AudioConfig audio) : this(config, null, audio)
        {
        }

        public TranslationRecognizer(SpeechTranslationConfig config, AutoDetectSourceLanguageConfig autoDetect) : this(config, autoDetect, null)
        {
        }

        public TranslationRecognizer(SpeechTranslationConfig config, AutoDetectSourceLanguageConfig autoDetect, AudioConfig audio) : base(config, autoDetect, audio)
        {
            this.config = config;
        }

        /// <summary>Translation stand-in: no translator here, so a target gets the text only when it is the language spoken.</summary>
        internal override RecognitionResult NewResult(bool heard, string text, string language)
        {
            Dictionary<string, string> translations = new Dictionary<string, string>();
            foreach (string target in config.TargetLanguages.Where(t => heard && language.Split('-')[0] == t.Split('-')[0]))
            {
                translations[target] = text;
            }
            return new TranslationRecognitionResult { Reason = heard ? ResultReason.TranslatedSpeech : ResultReason.NoMatch, Text = text, Translations = translations };
        }

        internal override void OnRecognized(RecognitionResult result)
        {
            Recognized?.Invoke(this, new TranslationRecognitionEventArgs { Result = (TranslationRecognitionResult)result });
        }

        internal override void OnCanceled(CancellationReason reason, CancellationErrorCode code, string details)
        {
            TranslationRecognitionResult result = new TranslationRecognitionResult { Reason = ResultReason.Canceled, Text = "", Translations = new Dictionary<string, string>() };
            Canceled?.Invoke(this, new TranslationRecognitionCanceledEventArgs { Result = result, Reason = reason, ErrorCode = code, ErrorDetails = details });
        }
    }
}
