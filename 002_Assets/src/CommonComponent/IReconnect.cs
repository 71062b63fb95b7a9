namespace CommonComponent
{
    /// <summary>What a ReconnectHandler retries, and whom it tells of each try.</summary>
    public interface IReconnect
    {
        void Reconnect();

        void NotifyReconnectProgress(int retryCount);
    }
}
