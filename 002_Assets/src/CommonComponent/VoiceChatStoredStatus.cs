namespace CommonComponent
{
    /// <summary>What the voice chat keeps over an app pause to restore when it joins again.</summary>
    public class VoiceChatStoredStatus
    {
        public bool isLocalPlayerMute;
    }
}
