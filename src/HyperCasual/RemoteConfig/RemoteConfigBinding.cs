/*
 * Connects one remote config key to a target value through a getter and a setter. The non-generic
 * base lets bindings of different value types sit in one collection and be updated or registered
 * alike, while the typed subclasses only fix T to bool, double, long or string. A binding pushes
 * its default into the target as soon as it is built, UpdateValue later copies the fetched value
 * across, and RegisterSelfWith adds the default to a defaults dictionary.
 */
using System;
using System.Collections.Generic;

namespace HyperCasual.RemoteConfig
{
    public abstract class RemoteConfigBinding
    {
        public string Key;

        public abstract void UpdateValue();

        public abstract void RegisterSelfWith(Dictionary<string, object> defaults);
    }

    public class RemoteConfigBinding<T> : RemoteConfigBinding
    {
        public T DefaultValue;

        public Func<string, T> Getter;

        public Action<T> Setter;

        private bool hasRegistered;

        public RemoteConfigBinding(string key, T defaultValue, Func<string, T> getter, Action<T> setter)
        {
            this.Key = key;
            this.DefaultValue = defaultValue;
            this.Getter = getter;
            this.Setter = setter;

            // Runs in the constructor, so setter must be non-null and the target holds the default
            // before any fetch.
            Setter(DefaultValue);
        }

        public override void UpdateValue()
        {
            Setter(Getter(Key));
        }

        /// <summary>
        /// Writes at most once per binding: a second call, even with a different dictionary, does
        /// nothing, and an existing entry with the same key is overwritten.
        /// </summary>
        public override void RegisterSelfWith(Dictionary<string, object> defaults)
        {
            if (!hasRegistered)
            {
                defaults[Key] = DefaultValue;
                hasRegistered = true;
            }
        }

        public override string ToString()
        {
            // For key "lives" and default 3 this gives RemoteConfigBinding(Name:lives,
            // DefaultValue:3).
            return string.Format("RemoteConfigBinding(Name:{0}, DefaultValue:{1})", Key, DefaultValue);
        }
    }

    public class RemoteConfigBindingBool : RemoteConfigBinding<bool>
    {
        public RemoteConfigBindingBool(string name, bool defaultValue, Func<string, bool> getter, Action<bool> setter) : base(name, defaultValue, getter, setter)
        {
        }
    }

    public class RemoteConfigBindingDouble : RemoteConfigBinding<double>
    {
        public RemoteConfigBindingDouble(string name, double defaultValue, Func<string, double> getter, Action<double> setter) : base(name, defaultValue, getter, setter)
        {
        }
    }

    public class RemoteConfigBindingLong : RemoteConfigBinding<long>
    {
        public RemoteConfigBindingLong(string name, long defaultValue, Func<string, long> getter, Action<long> setter) : base(name, defaultValue, getter, setter)
        {
        }
    }

    public class RemoteConfigBindingString : RemoteConfigBinding<string>
    {
        public RemoteConfigBindingString(string name, string defaultValue, Func<string, string> getter, Action<string> setter) : base(name, defaultValue, getter, setter)
        {
        }
    }
}
