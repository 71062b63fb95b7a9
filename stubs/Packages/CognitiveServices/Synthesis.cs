// Stand-in for the Microsoft.CognitiveServices.Speech synthesizer, its results, audio data stream and connection.
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.CognitiveServices.Speech.Audio;

namespace Microsoft.CognitiveServices.Speech
{
    public class SpeechSynthesisResult
    {
        public string ResultId { get; internal set; }
        public ResultReason Reason { get; internal set; }
        public PropertyCollection Properties { get; } = new PropertyCollection();
        internal byte[] AudioData = Array.Empty<byte>();
        internal string ErrorDetails = "";
    }

    public class SpeechSynthesisEventArgs : EventArgs
    {
        public SpeechSynthesisResult Result { get; internal set; }
    }

    public class SpeechSynthesisCancellationDetails
    {
        public CancellationReason Reason { get; private set; }
        public string ErrorDetails { get; private set; }

        public static SpeechSynthesisCancellationDetails FromResult(SpeechSynthesisResult result)
        {
            return new SpeechSynthesisCancellationDetails { Reason = CancellationReason.Error, ErrorDetails = result.ErrorDetails };
        }

        public override string ToString()
        {
            return $"Reason:{Reason} ErrorDetails:<{ErrorDetails}>";
        }
    }

    public sealed class SpeechSynthesizer : IDisposable
    {
        private readonly SpeechConfig config;

        public string AuthorizationToken { get; set; }

        public event EventHandler<SpeechSynthesisEventArgs> SynthesisStarted;
        public event EventHandler<SpeechSynthesisEventArgs> SynthesisCompleted;
        public event EventHandler<SpeechSynthesisEventArgs> SynthesisCanceled;

        public SpeechSynthesizer(SpeechConfig config, AudioConfig audioConfig)
        {
            // The audio config is ignored, so nothing is played or written; the Speech SDK sends
            // the synthesized audio to that output.
            this.config = config;
        }

        /// <summary>Speaks the text with espeak-ng; the whole audio is in the result when the task completes.</summary>
        public Task<SpeechSynthesisResult> StartSpeakingTextAsync(string text)
        {
            SpeechSynthesisResult result = new SpeechSynthesisResult { ResultId = Guid.NewGuid().ToString("N") };
            if (!SpeechService.IsAuthorized(config.Credential(AuthorizationToken)))
            {
                result.Reason = ResultReason.Canceled;
                result.ErrorDetails = "Authentication error (401): the credential was not issued by the caption hub or no longer holds.";
                SynthesisCanceled?.Invoke(this, new SpeechSynthesisEventArgs { Result = result });
                return Task.FromResult(result);
            }
            SynthesisStarted?.Invoke(this, new SpeechSynthesisEventArgs { Result = result });
            Stopwatch watch = Stopwatch.StartNew();
            result.AudioData = SpeechService.Synthesize(text, config.SpeechSynthesisVoiceName);
            string elapsed = watch.ElapsedMilliseconds.ToString();
            // Both latencies get the same whole-synthesis time here, whereas the Speech SDK
            // reports the time to the first audio byte apart from the time to finish.
            result.Properties.SetProperty(PropertyId.SpeechServiceResponse_SynthesisFirstByteLatencyMs, elapsed);
            result.Properties.SetProperty(PropertyId.SpeechServiceResponse_SynthesisFinishLatencyMs, elapsed);
            result.Reason = ResultReason.SynthesizingAudioCompleted;
            SynthesisCompleted?.Invoke(this, new SpeechSynthesisEventArgs { Result = result });
            return Task.FromResult(result);
        }

        public Task StopSpeakingAsync()
        {
            // Does nothing in this stub, unlike the Speech SDK, where it stops the synthesis in
            // progress.
            return Task.CompletedTask;
        }

        public void Dispose()
        {
        }
    }

    public sealed class AudioDataStream
    {
        private readonly byte[] data;
        private int position;

        private AudioDataStream(byte[] data)
        {
            this.data = data;
        }

        public static AudioDataStream FromResult(SpeechSynthesisResult result)
        {
            return new AudioDataStream(result.AudioData);
        }

        public uint ReadData(byte[] buffer)
        {
            int count = Math.Min(buffer.Length, data.Length - position);
            Array.Copy(data, position, buffer, 0, count);
            position += count;
            return (uint)count;
        }
    }

    public class ConnectionEventArgs : SessionEventArgs
    {
    }

    public sealed class Connection
    {
        public event EventHandler<ConnectionEventArgs> Connected;
        public event EventHandler<ConnectionEventArgs> Disconnected;

        public static Connection FromSpeechSynthesizer(SpeechSynthesizer synthesizer)
        {
            return new Connection();
        }

        public void Open(bool forContinuousRecognition)
        {
            // Raises Connected at once and opens nothing, whereas the Speech SDK's Open connects
            // to the service ahead of use.
            Connected?.Invoke(this, new ConnectionEventArgs());
        }

        public void Close()
        {
            Disconnected?.Invoke(this, new ConnectionEventArgs());
        }
    }
}
