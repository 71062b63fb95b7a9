namespace CommonComponent
{
    /// <summary>The voice chat service a VoiceChatManager runs.</summary>
    public enum VoiceChatSolution
    {
        None,
        PhotonVoiceChat
    }
}
