// Stand-in for Unity's audio data and devices: AudioClip samples, the audio mixer, AudioSettings, and a Microphone that
// records the WAV file Player.MicrophoneWav names over and over, a second of silence between (silence without one); nothing is heard.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed partial class AudioClip : Object
    {
        internal float[] m_Data = new float[0];

        public int samples => m_Data.Length / channels;

        public int channels { get; private set; } = 1;

        public int frequency { get; private set; } = 44100;

        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Data = new float[lengthSamples * channels], channels = channels, frequency = frequency };
        }

        /// <summary>Copies samples from offsetSamples on, wrapping at the clip's end as a looping recording does.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) data[i] = m_Data[(offsetSamples * channels + i) % m_Data.Length];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) m_Data[(offsetSamples * channels + i) % m_Data.Length] = data[i];
            return true;
        }
    }

    public enum AudioSpeakerMode
    {
        Mono = 1,
        Stereo = 2
    }

    public struct AudioConfiguration
    {
        public AudioSpeakerMode speakerMode;
        public int sampleRate;
        public int dspBufferSize;
    }

    public sealed class AudioSettings
    {
        private static AudioConfiguration s_Configuration = Default();

        static AudioSettings()
        {
            Player.Resetting += () => { s_Configuration = Default(); Mobile.audioOutputStarted = true; };
        }

        private static AudioConfiguration Default() => new AudioConfiguration { speakerMode = AudioSpeakerMode.Stereo, sampleRate = 48000, dspBufferSize = 1024 };

        /// <summary>The audio clock: seconds of output since the start (game time here).</summary>
        public static double dspTime => Time.timeAsDouble;

        public static AudioConfiguration GetConfiguration() => s_Configuration;

        public static bool Reset(AudioConfiguration config)
        {
            s_Configuration = config;
            return true;
        }

        public static class Mobile
        {
            public static bool audioOutputStarted { get; internal set; } = true;

            public static void StopAudioOutput() => audioOutputStarted = false;

            public static void StartAudioOutput() => audioOutputStarted = true;
        }
    }

    /// <summary>The one microphone device: recording fills a looping clip at game-time pace from the WAV, repeated.</summary>
    public sealed class Microphone
    {
        private const string DeviceName = "Microphone";
        private static AudioClip s_Clip;
        private static float[] s_Source;
        private static double s_Start;
        private static long s_Written;
        private static bool s_Loop;

        static Microphone()
        {
            Player.Resetting += () => s_Clip = null;
        }

        public static string[] devices => new[] { DeviceName };

        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
        {
            minFreq = 16000;
            maxFreq = 16000;
        }

        public static bool IsRecording(string deviceName) => s_Clip != null;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            s_Clip = AudioClip.Create(DeviceName, lengthSec * frequency, 1, frequency, false);
            s_Source = ReadWav(Player.MicrophoneWav, frequency);
            s_Start = Time.timeAsDouble;
            s_Written = 0;
            s_Loop = loop;
            return s_Clip;
        }

        public static void End(string deviceName) => s_Clip = null;

        /// <summary>Where the recording has reached in its clip; the samples up to there are written first.</summary>
        public static int GetPosition(string deviceName)
        {
            if (s_Clip == null) return 0;
            long target = (long)((Time.timeAsDouble - s_Start) * s_Clip.frequency);
            if (!s_Loop) target = Math.Min(target, s_Clip.samples);
            for (; s_Written < target; s_Written++)
            {
                s_Clip.m_Data[s_Written % s_Clip.m_Data.Length] = s_Source.Length > 0 ? s_Source[s_Written % s_Source.Length] : 0f;
            }
            return (int)(s_Written % s_Clip.samples);
        }

        /// <summary>
        /// The first channel of a 16-bit PCM WAV file resampled to the frequency (linear), then a second of silence before it
        /// repeats (empty without a file).
        /// </summary>
        private static float[] ReadWav(string path, int frequency)
        {
            if (string.IsNullOrEmpty(path)) return new float[0];
            byte[] bytes = File.ReadAllBytes(path);
            int channels = BitConverter.ToInt16(bytes, 22), rate = BitConverter.ToInt32(bytes, 24);
            int at = 12;
            while (at + 8 <= bytes.Length && !(bytes[at] == 'd' && bytes[at + 1] == 'a' && bytes[at + 2] == 't' && bytes[at + 3] == 'a'))
            {
                at += 8 + BitConverter.ToInt32(bytes, at + 4);
            }
            int count = Math.Min(BitConverter.ToInt32(bytes, at + 4), bytes.Length - at - 8) / 2 / channels;
            Func<int, float> sample = i => BitConverter.ToInt16(bytes, at + 8 + Math.Min(i, count - 1) * 2 * channels) / 32768f;
            float[] result = new float[(int)((long)count * frequency / rate) + frequency];
            for (int i = 0; i < result.Length - frequency; i++)
            {
                double position = (double)i * rate / frequency;
                int before = (int)position;
                result[i] = (float)(sample(before) + (sample(before + 1) - sample(before)) * (position - before));
            }
            return result;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    /// <summary>A mixer asset: every group path it is asked for is one of its groups; its exposed parameters start at 0 dB.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, AudioMixerGroup> m_Groups = new Dictionary<string, AudioMixerGroup>();

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            if (!m_Groups.TryGetValue(subPath, out AudioMixerGroup group))
            {
                m_Groups[subPath] = group = new AudioMixerGroup { name = subPath, audioMixer = this };
            }
            return new[] { group };
        }

        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            return true;
        }
    }
}

namespace UnityEngine.StandIn
{
    public static partial class Player
    {
        /// <summary>The WAV file (16-bit PCM) that the microphone stand-in records, repeated; none records silence.</summary>
        public static string MicrophoneWav { get; set; }
    }
}
