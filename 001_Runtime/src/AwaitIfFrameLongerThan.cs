/*
 * Awaiting an instance of this class continues inline when the frame checker reports more elapsed
 * milliseconds than the threshold. Otherwise the continuation goes to OnCompleted and runs as a
 * task continuation. Each completion swaps in a fresh TaskCompletionSource, so one instance can be
 * awaited again and again.
 */
using System;
using System.Threading.Tasks;

namespace Valsafen
{
    public class AwaitIfFrameLongerThan : System.Runtime.CompilerServices.INotifyCompletion
    {
        private TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();
        private readonly float _millisecondsThreshold;
        private readonly IFrameTimeChecker _frameTimeChecker;

        public AwaitIfFrameLongerThan(float thresholdMilliseconds, IFrameTimeChecker frameTimeChecker)
        {
            _millisecondsThreshold = thresholdMilliseconds;
            _frameTimeChecker = frameTimeChecker ?? throw new ArgumentNullException(nameof(frameTimeChecker));
        }

        public bool IsCompleted
        {
            get
            {
                // When the threshold is exceeded, the stored source is completed and then
                // replaced, so this returns true and the next check starts from an uncompleted
                // source.
                if (_frameTimeChecker.MillisecondsSinceLastFrame > _millisecondsThreshold)
                {
                    _tcs.TrySetResult(true);
                    bool result = _tcs.Task.IsCompleted;
                    _tcs = new TaskCompletionSource<bool>();
                    return result;
                }

                return _tcs.Task.IsCompleted;
            }
        }

        public void OnCompleted(Action continuation)
        {
            TaskCompletionSource<bool> tcs = _tcs;
            _tcs = new TaskCompletionSource<bool>();
            tcs.Task.ContinueWith(_ => { continuation(); });
            tcs.TrySetResult(true);
        }

        public void GetResult()
        {
        }

        public AwaitIfFrameLongerThan GetAwaiter() => this;
    }
}
