// Joins 003_bin (speech and captions) to the start: its caption-hub setting points at the in-process hub stand-in on loopback.
using BRARIBEX.Speech;

namespace Host
{
    public static partial class Program
    {
        static partial void JoinSpeech()
        {
            CaptionAIManagerWrapper.serverUrl = BackendUrl + "/caption-hub";
        }
    }
}
