using UnityEngine;

namespace CommonComponent
{
    /// <summary>A remote player's voice in the session: whose it is and the AudioSource that plays it.</summary>
    public class SessionAudioInfo
    {
        public string playerId;

        public AudioSource audioSource;
    }
}
