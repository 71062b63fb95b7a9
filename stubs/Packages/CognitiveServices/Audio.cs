// Stand-in for Microsoft.CognitiveServices.Speech.Audio: audio input streams that the recognizers read 16 kHz 16-bit mono PCM from.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.CognitiveServices.Speech.Audio
{
    public class AudioConfig
    {
        internal PushAudioInputStream Stream { get; private set; }

        public static AudioConfig FromStreamInput(AudioInputStream audioStream)
        {
            // A pull stream becomes a config with a null Stream in this stub, since only push
            // streams are kept, unlike the Speech SDK, whose FromStreamInput also reads pull
            // streams.
            return new AudioConfig { Stream = audioStream as PushAudioInputStream };
        }
    }

    public abstract class AudioInputStream
    {
        public static PushAudioInputStream CreatePushStream()
        {
            return new PushAudioInputStream();
        }
    }

    public sealed class PushAudioInputStream : AudioInputStream
    {
        private readonly Queue<byte[]> chunks = new Queue<byte[]>();
        private bool closed;

        public void Write(byte[] dataBuffer)
        {
            lock (chunks)
            {
                chunks.Enqueue((byte[])dataBuffer.Clone());
                Monitor.PulseAll(chunks);
            }
        }

        public void Close()
        {
            lock (chunks)
            {
                closed = true;
                Monitor.PulseAll(chunks);
            }
        }

        /// <summary>Next chunk; null when none came within the wait, an empty array once closed and drained.</summary>
        internal byte[] Read(int waitMs)
        {
            lock (chunks)
            {
                if (chunks.Count == 0 && !closed)
                {
                    Monitor.Wait(chunks, waitMs);
                }
                if (chunks.Count > 0)
                {
                    return chunks.Dequeue();
                }
                return closed ? Array.Empty<byte>() : null;
            }
        }
    }

    public sealed class PullAudioInputStream : AudioInputStream
    {
    }

    public abstract class PullAudioInputStreamCallback
    {
        public abstract int Read(byte[] dataBuffer, uint size);

        public virtual void Close()
        {
        }
    }
}
