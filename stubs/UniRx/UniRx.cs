// Stand-in for UniRx's core (Unit, Subject, ReactiveProperty, operators; library not served; see README "Stand-ins").
using System;
using System.Collections.Generic;
using RxSubjects = System.Reactive.Subjects;
using UnityEngine;

namespace UniRx
{
    /// <summary>The single value of a stream that only says "it happened".</summary>
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = new Unit();

        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }

    /// <summary>A hot stream that sends what OnNext is given to its subscribers (System.Reactive's Subject).</summary>
    public sealed class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        private readonly RxSubjects.Subject<T> inner = new RxSubjects.Subject<T>();

        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public void Dispose() => inner.Dispose();
    }

    /// <summary>
    /// A value that sends its changes: a new subscriber gets the current value at once, and setting
    /// an equal value sends nothing.
    /// </summary>
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        private T value;
        private readonly RxSubjects.Subject<T> changes = new RxSubjects.Subject<T>();

        public ReactiveProperty() { }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changes.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            return changes.Subscribe(observer);
        }

        public void Dispose() => changes.Dispose();

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    /// <summary>Runs actions from the engine's frame loop (Engine.Updated), on the game's thread.</summary>
    internal static class FrameClock
    {
        /// <summary>Calls <paramref name="step"/> at every Engine.Updated until it returns true (or throws).</summary>
        public static void Every(Func<bool> step)
        {
            Action handler = null;
            handler = () =>
            {
                bool done = true;
                try { done = step(); }
                finally { if (done) Engine.Updated -= handler; }
            };
            Engine.Updated += handler;
        }

        /// <summary>Runs <paramref name="action"/> once, at the first Engine.Updated where <paramref name="due"/> holds.</summary>
        public static void When(Func<bool> due, Action action)
        {
            Every(() =>
            {
                if (!due()) return false;
                action();
                return true;
            });
        }
    }

    /// <summary>
    /// An observable made from its subscribe function. Unlike System.Reactive's Observable.Create it
    /// does not drop the subscription when a subscriber throws: as in UniRx, the exception goes to
    /// whoever sent the value (the engine reports it) and the stream keeps running.
    /// </summary>
    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
        {
            this.subscribe = subscribe;
        }

        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }

    public static class Observable
    {
        /// <summary>Sends what every source sends; completes when all have completed.</summary>
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
        {
            return new AnonymousObservable<T>(observer =>
            {
                int remaining = sources.Length;
                var subscriptions = new List<IDisposable>();
                foreach (var source in sources)
                    subscriptions.Add(source.Subscribe(System.Reactive.Observer.Create<T>(observer.OnNext, observer.OnError,
                        () => { if (--remaining == 0) observer.OnCompleted(); })));
                return System.Reactive.Disposables.Disposable.Create(() => subscriptions.ForEach(d => d.Dispose()));
            });
        }

        // Shifts every notification but errors onto the frame clock; makeDue is asked at the time
        // of each notification for the condition that releases it.
        internal static IObservable<T> DelayOnFrames<T>(IObservable<T> source, Func<Func<bool>> makeDue)
        {
            return new AnonymousObservable<T>(observer =>
            {
                bool disposed = false;
                var subscription = source.Subscribe(System.Reactive.Observer.Create<T>(
                    x => FrameClock.When(makeDue(), () => { if (!disposed) observer.OnNext(x); }),
                    observer.OnError,
                    () => FrameClock.When(makeDue(), () => { if (!disposed) observer.OnCompleted(); })));
                return System.Reactive.Disposables.Disposable.Create(() =>
                {
                    disposed = true;
                    subscription.Dispose();
                });
            });
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes <paramref name="disposable"/> when the component's object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            UniRx.Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(component).Subscribe(_ => disposable.Dispose());
            return disposable;
        }
    }

    public static class ObserverExtensions
    {
        // System.Reactive declares the same Subscribe in namespace System (System.ObservableExtensions).
        // Files that import both System and UniRx would find two equal candidates; the unused optional
        // parameter makes System's the better one there, while files without `using System;` bind
        // to this one. Both do the same.
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Unit unused = default)
        {
            return System.ObservableExtensions.Subscribe(source, onNext);
        }

        /// <summary>Sends each value after <paramref name="dueTime"/> of game time (Time.time).</summary>
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Observable.DelayOnFrames(source, () =>
            {
                double at = Time.time + dueTime.TotalSeconds;
                return () => Time.time >= at - 1e-5;
            });
        }

        /// <summary>Sends each value <paramref name="frameCount"/> engine frames later.</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount)
        {
            return Observable.DelayOnFrames(source, () =>
            {
                int at = Time.frameCount + frameCount;
                return () => Time.frameCount >= at;
            });
        }
    }
}
