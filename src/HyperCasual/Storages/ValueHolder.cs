/*
 * Serializable wrapper for one value of type T; the empty constructor leaves it at its default.
 */
using System;
using UnityEngine;

namespace HyperCasual.Storages
{
    [Serializable]
    public class ValueHolder<T>
    {
        public T value;
        public ValueHolder(T value)
        {
            this.value = value;
        }
        public ValueHolder() { }
    }
}
