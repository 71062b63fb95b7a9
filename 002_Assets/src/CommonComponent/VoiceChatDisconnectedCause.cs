namespace CommonComponent
{
    /// <summary>Why the local player left the voice session: None when the app left it, else the connection was lost.</summary>
    public enum VoiceChatDisconnectedCause
    {
        None,
        DisconnectByServer
    }
}
