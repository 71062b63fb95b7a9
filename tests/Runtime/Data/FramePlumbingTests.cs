/*
 * Checks the frame plumbing. Calls queued from another thread wait for the next frame and then run
 * on the thread that steps the player. The frame timer measures the time since the last frame, and
 * WithCancellation lets a wait end early when it is cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;
using Valsafen;
using Xunit;

namespace Tests.Runtime.Data
{
    public class FramePlumbingTests
    {
        [Fact]
        public void RT14_PlayerLoopUpdater_RunsQueuedCallsOnTheMainThread_AndTimesTheFrame()
        {
            Player.Reset();
            Player.Step();
            MainThreadFunctionCallbacks callbacks = PlayerLoopUpdater.MainThreadFunctionCallbacks;
            int ranOn = -1;
            // Wait makes sure the call is queued before the check that it has not yet run.
            Task.Run(() => callbacks.QueueMainThreadFunctionCall(() => ranOn = Environment.CurrentManagedThreadId)).Wait();
            Assert.Equal(-1, ranOn);

            Player.Step();
            // Sleeping 50 ms after the frame leaves the timer well above 40. A fresh frame then
            // brings it back under.
            Thread.Sleep(50);

            Assert.Equal(Environment.CurrentManagedThreadId, ranOn);
            Assert.True(PlayerLoopUpdater.FrameTimeChecker.MillisecondsSinceLastFrame >= 40);
            Player.Step();
            Assert.True(PlayerLoopUpdater.FrameTimeChecker.MillisecondsSinceLastFrame < 40);
        }

        [Fact]
        public void WithCancellation_EndsWaitingWhenCancelled_AndPassesTheResultOtherwise()
        {
            TaskCompletionSource<int> never = new TaskCompletionSource<int>();
            CancellationTokenSource cancel = new CancellationTokenSource();
            Task<int> waiting = never.Task.WithCancellation(cancel.Token);
            // The source is never completed, so only the cancellation can end the wait.
            cancel.Cancel();

            Assert.Throws<OperationCanceledException>(() => waiting.GetAwaiter().GetResult());
            // With no cancellation, the awaited result passes through unchanged.
            Assert.Equal(7, Task.FromResult(7).WithCancellation(CancellationToken.None).Result);
        }
    }
}
