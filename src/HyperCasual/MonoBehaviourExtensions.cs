using System;
using System.Collections;
using UnityEngine;

namespace HyperCasual
{
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Calls elapsed with the seconds passed, once every frame, until the time is up; then
        /// finish. With no time at all, finish runs at once.
        /// </summary>
        public static Coroutine DoOnEveryUpdate(this MonoBehaviour behaviour, float seconds, Action<float> elapsed, Action finish = null)
        {
            return behaviour.StartCoroutine(EveryUpdate(seconds, elapsed, finish));
        }

        /// <summary>
        /// Calls count every interval seconds with the number of calls so far (1, 2, ...), until
        /// the coroutine is stopped.
        /// </summary>
        public static Coroutine DoRepeatedly(this MonoBehaviour behaviour, float interval, Action<int> count)
        {
            return behaviour.StartCoroutine(Repeatedly(interval, count));
        }

        private static IEnumerator EveryUpdate(float seconds, Action<float> elapsed, Action finish)
        {
            float time = 0;
            while (time < seconds)
            {
                elapsed(time);
                yield return null;
                time += Time.deltaTime;
            }
            finish?.Invoke();
        }

        private static IEnumerator Repeatedly(float interval, Action<int> count)
        {
            int n = 0;
            while (true)
            {
                yield return new WaitForSeconds(interval);
                count(++n);
            }
        }
    }
}
