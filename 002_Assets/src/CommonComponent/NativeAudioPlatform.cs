namespace CommonComponent
{
    /// <summary>The platform whose native audio routing the app drives.</summary>
    public enum NativeAudioPlatform
    {
        None,
        Android,
        IOS
    }
}
