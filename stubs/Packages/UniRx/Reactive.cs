// Stand-in for UniRx (Reactive Extensions for Unity): subjects, reactive properties and operators handed on to System.Reactive (NuGet); the frame- and time-based ones run on the Unity stand-in's frames and game time.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using RxObservable = System.Reactive.Linq.Observable;

namespace UniRx
{
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default
        {
            get { return default(Unit); }
        }

        public bool Equals(Unit other)
        {
            return true;
        }

        public override bool Equals(object obj)
        {
            return obj is Unit;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public override string ToString()
        {
            return "()";
        }
    }

    public sealed class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.Subject<T> subject = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value)
        {
            subject.OnNext(value);
        }

        public void OnError(Exception error)
        {
            subject.OnError(error);
        }

        public void OnCompleted()
        {
            subject.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return subject.Subscribe(observer);
        }

        public void Dispose()
        {
            subject.Dispose();
        }
    }

    /// <summary>A value that tells its subscribers its current value, then each new (different) one.</summary>
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.BehaviorSubject<T> subject;

        public ReactiveProperty() : this(default(T))
        {
        }

        public ReactiveProperty(T initialValue)
        {
            subject = new System.Reactive.Subjects.BehaviorSubject<T>(initialValue);
        }

        public T Value
        {
            get { return subject.Value; }
            set
            {
                if (!EqualityComparer<T>.Default.Equals(subject.Value, value))
                {
                    subject.OnNext(value);
                }
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            subject.OnNext(value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return subject.Subscribe(observer);
        }

        /// <summary>
        /// Disposing ends the BehaviorSubject without sending OnCompleted, and reading Value
        /// afterwards throws ObjectDisposedException. UniRx's ReactiveProperty completes its
        /// subscribers on Dispose and keeps its value readable.
        /// </summary>
        public void Dispose()
        {
            subject.Dispose();
        }
    }

    public static partial class Observable
    {
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
        {
            return RxObservable.Merge(sources);
        }

        public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector)
        {
            return RxObservable.CombineLatest(left, right, selector);
        }

        /// <summary>Each subscription adds its own handler (made by conversion from the observer's OnNext) and removes it when disposed.</summary>
        public static IObservable<TEventArgs> FromEvent<TDelegate, TEventArgs>(Func<Action<TEventArgs>, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
        {
            return RxObservable.Create<TEventArgs>(observer =>
            {
                TDelegate handler = conversion(observer.OnNext);
                addHandler(handler);
                return Disposable.Create(() => removeHandler(handler));
            });
        }

        /// <summary>One Unit in the next frame, then done.</summary>
        public static IObservable<Unit> NextFrame()
        {
            return RxObservable.Create<Unit>(observer => Frames.Subscribe(() =>
            {
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
            }, once: true));
        }

        /// <summary>0, 1, 2, ... one each period of game time, in the frames (UniRx's main-thread scheduler).</summary>
        public static IObservable<long> Interval(TimeSpan period)
        {
            return RxObservable.Create<long>(observer =>
            {
                float seconds = (float)period.TotalSeconds;
                float next = UnityEngine.Time.time + seconds;
                long count = 0;
                return Frames.Subscribe(() =>
                {
                    if (UnityEngine.Time.time >= next)
                    {
                        next += seconds;
                        observer.OnNext(count++);
                    }
                }, once: false);
            });
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return System.ObservableExtensions.Subscribe(source, onNext);
        }

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
        {
            return RxObservable.Select(source, _ => Unit.Default);
        }

        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source)
        {
            return RxObservable.ToObservable(source, ImmediateScheduler.Instance);
        }

        /// <summary>Every frameCount frames, the latest value that came since the last sample (none when none came).</summary>
        public static IObservable<T> SampleFrame<T>(this IObservable<T> source, int frameCount)
        {
            return RxObservable.Create<T>(observer =>
            {
                bool hasValue = false;
                T latest = default(T);
                int frames = 0;
                IDisposable ticks = Frames.Subscribe(() =>
                {
                    if (++frames % frameCount == 0 && hasValue)
                    {
                        hasValue = false;
                        observer.OnNext(latest);
                    }
                }, once: false);
                IDisposable values = System.ObservableExtensions.Subscribe(source, value =>
                {
                    latest = value;
                    hasValue = true;
                }, observer.OnError, observer.OnCompleted);
                return new CompositeDisposable(ticks, values);
            });
        }
    }

    public static class ObserveExtensions
    {
        /// <summary>The selected value now, then each frame it changes; done when the source (a Unity object) is destroyed.</summary>
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector) where TSource : class
        {
            return RxObservable.Create<TProperty>(observer =>
            {
                TProperty last = propertySelector(source);
                observer.OnNext(last);
                IDisposable ticks = null;
                ticks = Frames.Subscribe(() =>
                {
                    // Only a destroyed Unity object ends the stream. Any other source is held
                    // strongly here and never completes, whereas UniRx holds such a source weakly
                    // and completes once it has been garbage collected.
                    if (source is UnityEngine.Object unityObject && unityObject == null)
                    {
                        ticks.Dispose();
                        observer.OnCompleted();
                        return;
                    }
                    TProperty current = propertySelector(source);
                    if (!EqualityComparer<TProperty>.Default.Equals(last, current))
                    {
                        last = current;
                        observer.OnNext(current);
                    }
                }, once: false);
                return ticks;
            });
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposed when the component's GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, UnityEngine.Component component) where T : IDisposable
        {
            UnityEngine.GameObject gameObject = component.gameObject;
            Triggers.ObservableDestroyTrigger trigger = gameObject.GetComponent<Triggers.ObservableDestroyTrigger>() ?? gameObject.AddComponent<Triggers.ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }
    }

    /// <summary>The frames of the Unity stand-in: handlers run each frame before the behaviours' Update; Player.Reset drops them.</summary>
    internal static class Frames
    {
        private static readonly List<Action> handlers = new List<Action>();

        static Frames()
        {
            UnityEngine.StandIn.Player.UpdateStarting += () =>
            {
                foreach (Action handler in handlers.ToArray())
                {
                    handler();
                }
            };
            UnityEngine.StandIn.Player.Resetting += handlers.Clear;
        }

        internal static IDisposable Subscribe(Action onFrame, bool once)
        {
            Action handler = null;
            handler = () =>
            {
                if (once)
                {
                    handlers.Remove(handler);
                }
                onFrame();
            };
            handlers.Add(handler);
            return Disposable.Create(() => handlers.Remove(handler));
        }
    }
}

namespace UniRx.Triggers
{
    /// <summary>Disposes what was added to its GameObject when the GameObject is destroyed.</summary>
    public class ObservableDestroyTrigger : UnityEngine.MonoBehaviour
    {
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            disposables.Add(disposable);
        }

        private void OnDestroy()
        {
            disposables.Dispose();
        }
    }
}
