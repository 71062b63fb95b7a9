/*
 * Turns microphone input into speaking and not-speaking changes. StartVAD opens a looping
 * one-second recording. Each Update then reads every complete 320-sample frame recorded since the
 * last read, converts it to 16-bit PCM and asks WebRtcVad whether it holds speech. Listeners run
 * only when a frame's result differs from the one before. StopVAD resets the state without
 * notifying them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WebRtcVadSharp;

namespace CommonComponent.Vad
{
    /// <summary>
    /// Detects the local player speaking: records the microphone and classifies each 20 ms frame (WebRTC VAD); its
    /// listeners hear when speech starts and stops.
    /// </summary>
    public class VadUtil : MonoBehaviour
    {
        private const int Frequency = 16000;
        /// <summary>
        /// 16000 / 50 = 320 samples, one 20 ms frame; 16000 divides by 320 exactly, so frames line
        /// up with the buffer end.
        /// </summary>
        private const int FrameSamples = Frequency / 50;

        private readonly WebRtcVad vad = new WebRtcVad { SampleRate = SampleRate.Is16kHz, FrameLength = FrameLength.Is20ms };
        private Action<bool> onDetected;
        private AudioClip clip;
        private int readPosition;
        private bool isSpeaking;

        public bool IsSupportVadFeature => Microphone.devices.Length > 0;

        public void StartListeningToDetectedEvent(Action<bool> callback) => onDetected += callback;

        public void StopListeningToDetectedEvent(Action<bool> callback) => onDetected -= callback;

        public void StartVAD()
        {
            // This indexes the first device, so IsSupportVadFeature must be true first, or the
            // array access throws.
            clip = Microphone.Start(Microphone.devices[0], true, 1, Frequency);
            readPosition = 0;
        }

        public void StopVAD()
        {
            Microphone.End(Microphone.devices[0]);
            clip = null;
            isSpeaking = false;
        }

        public bool IsSpeaking() => isSpeaking;

        private void Update()
        {
            if (clip == null)
            {
                return;
            }
            // Counts the samples recorded since the last read, allowing for wrap. Position 100
            // with readPosition 15900 gives (100 - 15900 + 16000) % 16000 = 200, which is under
            // one frame, so nothing is read yet.
            int available = (Microphone.GetPosition(Microphone.devices[0]) - readPosition + clip.samples) % clip.samples;
            for (; available >= FrameSamples; available -= FrameSamples)
            {
                float[] frame = new float[FrameSamples];
                clip.GetData(frame, readPosition);
                readPosition = (readPosition + FrameSamples) % clip.samples;
                List<byte> pcm = new List<byte>();
                foreach (float sample in frame)
                {
                    // Clamps to [-1, 1] and scales to 16-bit; each sample becomes two bytes, 640
                    // per frame.
                    pcm.AddRange(BitConverter.GetBytes((short)(Mathf.Clamp(sample, -1f, 1f) * short.MaxValue)));
                }
                bool speech = vad.HasSpeech(pcm.ToArray());
                if (speech != isSpeaking)
                {
                    isSpeaking = speech;
                    onDetected?.Invoke(speech);
                }
            }
        }
    }
}
