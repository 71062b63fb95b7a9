namespace CommonComponent
{
    /// <summary>Who a room message goes to: every player (the sender too) or the others.</summary>
    public enum NetworkTargets
    {
        ALL,
        OTHERS
    }
}
