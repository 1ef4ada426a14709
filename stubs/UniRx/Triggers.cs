// Stand-in for UniRx's UniRx.Triggers (OnDestroyAsObservable; library not served; see README "Stand-ins").
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>Added to an object by OnDestroyAsObservable; its OnDestroy sends the destruction.</summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        // Kept outside the component's fields, so a clone made by Instantiate gets its own stream.
        private static readonly ConditionalWeakTable<ObservableDestroyTrigger, Subject<Unit>> streams = new();

        internal IObservable<Unit> OnDestroyAsObservable() => streams.GetValue(this, _ => new Subject<Unit>());

        private void OnDestroy()
        {
            if (!streams.TryGetValue(this, out var stream)) return;
            streams.Remove(this);
            stream.OnNext(Unit.Default);
            stream.OnCompleted();
        }
    }

    public static class ObservableTriggerExtensions
    {
        /// <summary>Sends one Unit and completes when the object is destroyed.</summary>
        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return System.Reactive.Linq.Observable.Return(Unit.Default);
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>() ?? gameObject.AddComponent<ObservableDestroyTrigger>();
            return trigger.OnDestroyAsObservable();
        }

        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            return component == null ? System.Reactive.Linq.Observable.Return(Unit.Default) : component.gameObject.OnDestroyAsObservable();
        }
    }
}
