// Stand-in for WebRtcVadSharp: a voice activity detector that classifies 16-bit PCM frames by their energy.
using System;

namespace WebRtcVadSharp
{
    public enum OperatingMode
    {
        HighQuality = 0,
        LowBitrate = 1,
        Aggressive = 2,
        VeryAggressive = 3,
    }

    public enum SampleRate
    {
        Is8kHz = 8000,
        Is16kHz = 16000,
        Is32kHz = 32000,
        Is48kHz = 48000,
    }

    public enum FrameLength
    {
        Is10ms = 10,
        Is20ms = 20,
        Is30ms = 30,
    }

    public class WebRtcVad : IDisposable
    {
        // RMS a frame must pass to count as speech, higher for the more aggressive modes.
        private static readonly double[] SpeechRms = { 150, 250, 400, 600 };

        public OperatingMode OperatingMode { get; set; } = OperatingMode.HighQuality;
        public SampleRate SampleRate { get; set; } = SampleRate.Is8kHz;
        public FrameLength FrameLength { get; set; } = FrameLength.Is10ms;

        /// <summary>
        /// Decides by the frame's RMS against a threshold per mode, unlike WebRtcVadSharp, which
        /// runs WebRTC's native statistical detector; a 10 ms frame at 8 kHz is 80 samples, 160
        /// bytes.
        /// </summary>
        public bool HasSpeech(byte[] audioFrame)
        {
            int samples = (int)SampleRate * (int)FrameLength / 1000;
            if (audioFrame == null || audioFrame.Length != samples * 2)
            {
                throw new ArgumentException($"A frame of {FrameLength} at {SampleRate} holds {samples * 2} bytes.", nameof(audioFrame));
            }
            double sum = 0;
            for (int i = 0; i < audioFrame.Length; i += 2)
            {
                double sample = BitConverter.ToInt16(audioFrame, i);
                sum += sample * sample;
            }
            return Math.Sqrt(sum / samples) > SpeechRms[(int)OperatingMode];
        }

        public void Dispose()
        {
        }
    }
}
