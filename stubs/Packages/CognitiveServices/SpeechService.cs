// Stand-in for the Azure speech service: credentials issued by the caption hub, recognition by pocketsphinx, synthesis by espeak-ng.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.CognitiveServices.Speech
{
    internal static class SpeechService
    {
        internal const int SampleRate = 16000;

        [DllImport("caption-ai-client")]
        private static extern int CAH_isAzureTokenValid(string token);

        /// <summary>The service accepts only a credential that the caption hub issued and that still holds.</summary>
        internal static bool IsAuthorized(string credential)
        {
            return !string.IsNullOrEmpty(credential) && CAH_isAzureTokenValid(credential) == 1;
        }

        /// <summary>Recognizes 16 kHz 16-bit mono PCM with pocketsphinx's US-English model; "" when nothing was heard.</summary>
        internal static string Recognize(byte[] pcm)
        {
            string wav = Path.Combine(Path.GetTempPath(), "speech-" + Guid.NewGuid().ToString("N") + ".wav");
            try
            {
                File.WriteAllBytes(wav, Wav(pcm, SampleRate));
                // The text comes back as pocketsphinx prints it, in lowercase words without the
                // capitals and punctuation of Azure's display text, and the configured recognition
                // language plays no part.
                return Run("pocketsphinx_continuous", new[] { "-infile", wav, "-logfn", "/dev/null" }, out _).Trim();
            }
            finally
            {
                File.Delete(wav);
            }
        }

        /// <summary>Speaks text with espeak-ng in the voice's language, as 16 kHz 16-bit mono PCM.</summary>
        internal static byte[] Synthesize(string text, string voiceName)
        {
            // Only the first two dash-separated parts of an Azure voice name are kept (en-US-...
            // becomes en-us), so every voice of a language sounds alike at a fixed speed of 120; a
            // name without a dash falls back to en-us.
            string[] parts = (voiceName ?? "").Split('-');
            string voice = parts.Length >= 2 ? (parts[0] + "-" + parts[1]).ToLowerInvariant() : "en-us";
            Run("espeak-ng", new[] { "-v", voice, "-s", "120", "--stdout", text }, out byte[] wav);
            return Resample(wav);
        }

        private static string Run(string program, string[] arguments, out byte[] output)
        {
            ProcessStartInfo info = new ProcessStartInfo(program) { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (string argument in arguments)
            {
                info.ArgumentList.Add(argument);
            }
            using (Process process = Process.Start(info))
            using (MemoryStream buffer = new MemoryStream())
            {
                process.StandardOutput.BaseStream.CopyTo(buffer);
                process.WaitForExit();
                output = buffer.ToArray();
                return System.Text.Encoding.UTF8.GetString(output);
            }
        }

        private static byte[] Wav(byte[] pcm, int rate)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + pcm.Length);
                writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(rate);
                writer.Write(rate * 2);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                writer.Write(pcm.Length);
                writer.Write(pcm);
                return stream.ToArray();
            }
        }

        /// <summary>Reads espeak-ng's mono 16-bit WAV and resamples its samples linearly to 16 kHz.</summary>
        private static byte[] Resample(byte[] wav)
        {
            if (wav.Length < 44)
            {
                return Array.Empty<byte>(); // espeak-ng knew no such voice
            }
            int rate = BitConverter.ToInt32(wav, 24);
            int data = 12;
            while (data + 8 <= wav.Length && System.Text.Encoding.ASCII.GetString(wav, data, 4) != "data")
            {
                data += 8 + BitConverter.ToInt32(wav, data + 4);
            }
            data += 8;
            int count = (wav.Length - data) / 2;
            int outCount = (int)((long)count * SampleRate / rate);
            byte[] pcm = new byte[outCount * 2];
            for (int i = 0; i < outCount; i++)
            {
                double x = (double)i * rate / SampleRate;
                int j = (int)x;
                short a = BitConverter.ToInt16(wav, data + 2 * j);
                short b = j + 1 < count ? BitConverter.ToInt16(wav, data + 2 * j + 2) : a;
                BitConverter.TryWriteBytes(new Span<byte>(pcm, 2 * i, 2), (short)(a + (b - a) * (x - j)));
            }
            return pcm;
        }
    }
}
