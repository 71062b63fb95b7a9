/*
 * Adapter that lets the Speech SDK pull audio from any CaptionPullAudioStream: the SDK calls Read
 * on this callback, which forwards to the wrapped stream and returns the byte count it reports.
 */
using Microsoft.CognitiveServices.Speech.Audio;

namespace BRARIBEX.Speech
{
    //https://learn.microsoft.com/zh-tw/azure/cognitive-services/speech-service/how-to-use-custom-voice?pivots=programming-language-csharp
    public interface CaptionPullAudioStream
    {
        int Read(byte[] dataBuffer, uint size);
        void Close();
    }
    public class SDKPullAudioStream : PullAudioInputStreamCallback
    {
        CaptionPullAudioStream audioStream;
        public SDKPullAudioStream(CaptionPullAudioStream stream)
        {
            audioStream = stream;
        }
        public override int Read(byte[] dataBuffer, uint size)
        {
            return audioStream.Read(dataBuffer, (uint)size);
        }
        /// <summary>
        /// Empty, so the SDK closing its stream does not call the wrapped stream's Close; whoever
        /// owns that stream has to close it.
        /// </summary>
        public override void Close()
        {
        }
    }
}
