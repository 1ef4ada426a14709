using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using RemoteConfigService;
using UnityEngine;

namespace HyperCasual.RemoteConfig
{
    /// <summary>
    /// Binds every [RemoteConfigValue] member of the scene's [RemoteConfigurable] behaviours to the
    /// remote config service, fetches, applies the values and then sends each of those behaviours
    /// OnRemoteConfigFetched(bool success).
    /// </summary>
    public static class RemoteConfigManager
    {
        const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Activate()
        {
            var targets = new List<MonoBehaviour>();
            var bindings = new List<RemoteConfigBinding>();
            foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (behaviour.GetType().IsDefined(typeof(RemoteConfigurableAttribute), true))
                {
                    targets.Add(behaviour);
                    AddBindings(behaviour, bindings);
                }
            }

            // Each binding has already set its member to the default; the defaults also answer for
            // every key the fetch does not bring.
            var defaults = new Dictionary<string, object>();
            foreach (var binding in bindings)
            {
                binding.RegisterSelfWith(defaults);
            }
            ConfigService.SetDefaults(defaults);

            ConfigService.Fetch(success =>
            {
                foreach (var binding in bindings)
                {
                    binding.UpdateValue();
                }
                Debug.Log(string.Format("RemoteConfig: fetch {0}, {1} values applied", success ? "succeeded" : "failed", bindings.Count));
                foreach (var target in targets)
                {
                    target.SendMessage("OnRemoteConfigFetched", success, SendMessageOptions.DontRequireReceiver);
                }
            });
        }

        static void AddBindings(object target, List<RemoteConfigBinding> bindings)
        {
            Type type = target.GetType();
            foreach (var field in type.GetFields(MemberFlags))
            {
                var attribute = field.GetCustomAttribute<RemoteConfigValueAttribute>();
                if (attribute != null)
                {
                    AddBinding(bindings, attribute.Key ?? field.Name, field.FieldType, () => field.GetValue(target), v => field.SetValue(target, v));
                }
            }
            foreach (var property in type.GetProperties(MemberFlags))
            {
                var attribute = property.GetCustomAttribute<RemoteConfigValueAttribute>();
                if (attribute != null)
                {
                    AddBinding(bindings, attribute.Key ?? property.Name, property.PropertyType, () => property.GetValue(target), v => property.SetValue(target, v));
                }
            }
        }

        /// <summary>
        /// bool is bound as Bool, int and long as Long, float and double as Double, string as
        /// String; the value is converted back to the member's own type when set.
        /// </summary>
        static void AddBinding(List<RemoteConfigBinding> bindings, string key, Type type, Func<object> get, Action<object> set)
        {
            Action<object> setConverted = v => set(Convert.ChangeType(v, type, CultureInfo.InvariantCulture));
            if (type == typeof(bool))
            {
                bindings.Add(new RemoteConfigBindingBool(key, (bool)get(), k => ConfigService.GetValue(k).BooleanValue, v => set(v)));
            }
            else if (type == typeof(int) || type == typeof(long))
            {
                bindings.Add(new RemoteConfigBindingLong(key, Convert.ToInt64(get()), k => ConfigService.GetValue(k).LongValue, v => setConverted(v)));
            }
            else if (type == typeof(float) || type == typeof(double))
            {
                bindings.Add(new RemoteConfigBindingDouble(key, Convert.ToDouble(get()), k => ConfigService.GetValue(k).DoubleValue, v => setConverted(v)));
            }
            else if (type == typeof(string))
            {
                bindings.Add(new RemoteConfigBindingString(key, (string)get(), k => ConfigService.GetValue(k).StringValue, v => set(v)));
            }
            else
            {
                Debug.LogWarning("RemoteConfig: " + key + " has a type that cannot be bound: " + type);
            }
        }
    }
}
