// Stand-in for Photon Voice's Unity components: the Recorder (microphone or clip frames of 20 ms, post-processors, voice
// detection, transmission through the PUN voice client), the Speaker of a remote voice, and the WebRTC audio DSP settings.
using System;
using System.Collections.Generic;
using Photon.Realtime;
using Photon.Voice.PUN;
using UnityEngine;

namespace Photon.Voice
{
    public interface IProcessor<T> : IDisposable
    {
        T[] Process(T[] buf);
    }
}

namespace Photon.Voice.Unity
{
    public class Recorder : MonoBehaviour
    {
        public enum InputSourceType
        {
            Microphone,
            AudioClip
        }

        public enum MicType
        {
            Unity,
            Photon
        }

        private const int Frequency = 16000;
        private const int FrameSamples = Frequency / 50;

        private readonly List<IProcessor<float>> postProcessors = new List<IProcessor<float>>();
        private AudioClip source;
        private int readPosition;
        private double clipStart;
        private float lastVoiceTime = float.MinValue;

        public InputSourceType SourceType { get; set; }

        public AudioClip AudioClip { get; set; }

        /// <summary>
        /// The Photon value is not acted on: this stub always records through Unity's Microphone,
        /// whereas Photon Voice then uses its own native capture.
        /// </summary>
        public MicType MicrophoneType { get; set; }

        /// <summary>The Unity microphone device recorded (empty: the default one).</summary>
        public string MicrophoneDevice { get; set; } = "";

        public bool TransmitEnabled { get; set; } = true;

        public bool RecordingEnabled { get; private set; }

        public bool VoiceDetection { get; set; } = true;

        /// <summary>The peak level (0..1) a frame must pass to count as voice.</summary>
        public float VoiceDetectionThreshold { get; set; } = 0.01f;

        public byte InterestGroup { get; set; }

        /// <summary>Voice went out within the last half second.</summary>
        public bool IsCurrentlyTransmitting => RecordingEnabled && Time.time - lastVoiceTime < 0.5f;

        public void AddPostProcessor(params IProcessor<float>[] processors)
        {
            postProcessors.AddRange(processors);
        }

        public void StartRecording()
        {
            if (RecordingEnabled)
            {
                return;
            }
            RecordingEnabled = true;
            readPosition = 0;
            if (SourceType == InputSourceType.Microphone)
            {
                source = Microphone.Start(MicrophoneDevice, true, 1, Frequency);
            }
            else
            {
                source = AudioClip;
                clipStart = Time.timeAsDouble;
            }
        }

        public void StopRecording()
        {
            if (RecordingEnabled && SourceType == InputSourceType.Microphone)
            {
                Microphone.End(MicrophoneDevice);
            }
            RecordingEnabled = false;
        }

        public void RestartRecording()
        {
            StopRecording();
            StartRecording();
        }

        private void Update()
        {
            if (!RecordingEnabled || source == null)
            {
                return;
            }
            int position = SourceType == InputSourceType.Microphone
                ? Microphone.GetPosition(MicrophoneDevice)
                : (int)((Time.timeAsDouble - clipStart) * source.frequency) % Math.Max(1, source.samples);
            int available = (position - readPosition + source.samples) % source.samples;
            for (; available >= FrameSamples; available -= FrameSamples)
            {
                float[] frame = new float[FrameSamples];
                source.GetData(frame, readPosition);
                readPosition = (readPosition + FrameSamples) % source.samples;
                OnFrame(frame);
            }
        }

        private void OnFrame(float[] frame)
        {
            foreach (IProcessor<float> processor in postProcessors)
            {
                frame = processor.Process(frame);
            }
            float peak = 0f;
            foreach (float sample in frame)
            {
                peak = Math.Max(peak, Math.Abs(sample));
            }
            if (!TransmitEnabled || (VoiceDetection && peak < VoiceDetectionThreshold))
            {
                return;
            }
            lastVoiceTime = Time.time;
            if (PunVoiceClient.Instance != null && PunVoiceClient.Instance.Client.InRoom)
            {
                PunVoiceClient.Instance.Transmit(frame, Frequency, InterestGroup);
            }
        }
    }

    /// <summary>Plays a remote voice: its frames stream into the AudioSource's clip; it plays while they come.</summary>
    [RequireComponent(typeof(AudioSource))]
    public class Speaker : MonoBehaviour
    {
        private AudioSource audioSource;
        private int writePosition;
        private float lastFrameTime;

        public Realtime.Player Actor { get; internal set; }

        public bool IsPlaying => audioSource != null && audioSource.isPlaying;

        internal void Play(float[] frame, int frequency)
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource.clip == null)
            {
                audioSource.clip = AudioClip.Create(name, frequency, 1, frequency, true);
            }
            audioSource.clip.SetData(frame, writePosition);
            writePosition = (writePosition + frame.Length) % frequency;
            lastFrameTime = Time.time;
            if (!audioSource.isPlaying)
            {
                audioSource.Play();
            }
        }

        private void Update()
        {
            if (IsPlaying && Time.time - lastFrameTime > 0.5f)
            {
                audioSource.Stop();
            }
        }
    }

    /// <summary>The WebRTC audio processing of the recorder on its object: which of its stages are on (the samples pass unchanged).</summary>
    public class WebRtcAudioDsp : MonoBehaviour
    {
        public bool AEC { get; set; } = true;

        public bool NoiseSuppression { get; set; } = true;

        public bool AGC { get; set; } = true;

        public bool VAD { get; set; } = true;
    }
}
