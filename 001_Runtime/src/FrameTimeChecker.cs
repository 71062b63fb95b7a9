/*
 * Measures time spent in the current frame. Update restarts a stopwatch whenever the provider's
 * frame count changes, and the property reads the elapsed milliseconds after first syncing to the
 * frame itself.
 */
using System.Diagnostics;

namespace Valsafen
{
    public class FrameTimeChecker : IFrameTimeChecker
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private readonly IFrameProvider _frameProvider;
        private int _lastFrame = -1;


        public FrameTimeChecker(IFrameProvider frameProvider)
        {
            _frameProvider = frameProvider;
        }

        public int MillisecondsSinceLastFrame
        {
            get
            {
                // Returns 0 until the first Update has started the stopwatch.
                if (_stopwatch == null || !_stopwatch.IsRunning)
                    return 0;

                // A new frame seen here restarts the stopwatch, so the value read right after it
                // is close to 0.
                if (_lastFrame != _frameProvider.FrameCount)
                    Update();

                return (int) _stopwatch.ElapsedMilliseconds;
            }
        }

        public void Update()
        {
            if (!_stopwatch.IsRunning)
            {
                _stopwatch.Start();
                _lastFrame = _frameProvider.FrameCount;
            }
            else if (_lastFrame != _frameProvider.FrameCount)
            {
                _lastFrame = _frameProvider.FrameCount;
                _stopwatch.Restart();
            }
        }
    }
}
