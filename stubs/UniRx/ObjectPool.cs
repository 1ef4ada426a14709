// Stand-in for UniRx's UniRx.Toolkit.ObjectPool<T> (library not served; see README "Stand-ins").
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Toolkit
{
    /// <summary>A pool of components: Rent activates an instance, Return deactivates and keeps it.</summary>
    public abstract class ObjectPool<T> where T : Component
    {
        private readonly Queue<T> pool = new Queue<T>();

        /// <summary>Instances waiting in the pool.</summary>
        public int Count => pool.Count;

        protected abstract T CreateInstance();

        protected virtual void OnBeforeRent(T instance)
        {
            instance.gameObject.SetActive(true);
        }

        protected virtual void OnBeforeReturn(T instance)
        {
            instance.gameObject.SetActive(false);
        }

        public T Rent()
        {
            var instance = pool.Count > 0 ? pool.Dequeue() : CreateInstance();
            OnBeforeRent(instance);
            return instance;
        }

        public void Return(T instance)
        {
            if (instance == null) throw new ArgumentNullException(nameof(instance));
            OnBeforeReturn(instance);
            pool.Enqueue(instance);
        }

        /// <summary>
        /// When subscribed, fills the pool up to <paramref name="preloadCount"/> (new instances are
        /// returned, so they wait deactivated), then sends one Unit and completes.
        /// </summary>
        public IObservable<Unit> PreloadAsync(int preloadCount, int threshold)
        {
            return new AnonymousObservable<Unit>(observer =>
            {
                while (pool.Count < preloadCount) Return(CreateInstance());
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
                return System.Reactive.Disposables.Disposable.Empty;
            });
        }
    }
}
