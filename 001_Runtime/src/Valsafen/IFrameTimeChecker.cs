namespace Valsafen
{
    /// <summary>Tells how long the current frame has run so far.</summary>
    public interface IFrameTimeChecker
    {
        int MillisecondsSinceLastFrame { get; }

        void Update();
    }
}
