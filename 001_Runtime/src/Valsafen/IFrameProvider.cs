namespace Valsafen
{
    /// <summary>The number of the current frame.</summary>
    public interface IFrameProvider
    {
        int FrameCount { get; }
    }
}
