namespace CommonComponent
{
    /// <summary>Why the connection to the multiplayer network was lost.</summary>
    public enum NetworkConnectionErrorCode
    {
        None,
        ConnectionLost
    }
}
