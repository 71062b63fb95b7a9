// Stand-in for SyncImage.AgoraDecodeReceiver (the Agora video receiver of a published web page): joins its publisher's channel; Agora's cloud is not here, so no frame arrives on its renderer.
using UnityEngine;

namespace SyncImage
{
    public class AgoraDecodeReceiver : MonoBehaviour
    {
        /// <summary>Joined to a channel and ready for its frames (the callers spell it so).</summary>
        public bool IsResdy { get; private set; }

        public string ChannelName { get; private set; }

        public void Join(string channelName)
        {
            ChannelName = channelName;
            IsResdy = true;
        }

        public void Leave()
        {
            IsResdy = false;
        }
    }
}
