// Stand-in for UniRx's Observable (the called operators), handing on to System.Reactive; time runs on game time in the player's frames, as on UniRx's main-thread scheduler.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>0, 1, 2, ... one each period of game time, on the main thread (UniRx's default scheduler).</summary>
        public static IObservable<long> Interval(TimeSpan period)
        {
            return System.Reactive.Linq.Observable.Create<long>(observer =>
            {
                MainThreadDispatcher dispatcher = MainThreadDispatcher.Instance;
                Coroutine routine = dispatcher.StartCoroutine(Ticks(period, observer));
                return System.Reactive.Disposables.Disposable.Create(() =>
                {
                    if (dispatcher != null)
                    {
                        dispatcher.StopCoroutine(routine);
                    }
                });
            });
        }

        private static IEnumerator Ticks(TimeSpan period, IObserver<long> observer)
        {
            for (long i = 0; ; i++)
            {
                yield return new WaitForSeconds((float)period.TotalSeconds);
                observer.OnNext(i);
            }
        }
    }
}
