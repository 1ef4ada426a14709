/*
 * Converts values to JSON text with System.Text.Json's writer and document reader, walking each
 * value by hand. Write and Read mirror each other branch by branch: strings, bools, enums,
 * floating and integral numbers, arrays and List<T>, and then any other type as an object of the
 * fields that SerializedFields picks. Both carry a depth counter and stop past MaxDepth. Both also
 * pass the declared type down, so Write can mark a differing runtime type with "$type" and Read
 * can create that type through FindType and Create. KeyValueStore and IOUtility.PlayerPrefs reach
 * this code through ToJson, FromJson, TypeName and FindType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace HyperCasual.Storages
{
    /// <summary>
    /// Turns values into JSON and back by Unity's serialization rules: public fields and
    /// [SerializeField] fields, inherited ones too; no [NonSerialized] fields, readonly fields,
    /// delegates, events or properties. References to engine objects are not kept. A value whose
    /// type differs from the declared one carries its type name, so it loads as what it was.
    /// </summary>
    internal static class UnityJson
    {
        /// <summary>
        /// A C# field name cannot start with $, so this key never clashes with a field written
        /// beside it.
        /// </summary>
        private const string TypeProperty = "$type";
        /// <summary>
        /// The root is at depth 0, so anything at depth 11 becomes null, and a reference cycle ends
        /// there instead of recursing forever.
        /// </summary>
        private const int MaxDepth = 10;

        private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        public static string ToJson(object value, Type type)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream))
                {
                    // The using block ends before ToArray, so the writer has flushed everything
                    // into the stream by then.
                    Write(writer, value, type, 0);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static object FromJson(string json, Type type)
        {
            using (var document = JsonDocument.Parse(json))
            {
                return Read(document.RootElement, type, 0);
            }
        }

        public static string TypeName(Type type)
        {
            // Holds the full name and the assembly's simple name only, with no version; e.g. type
            // C in namespace N of assembly Lib gives "N.C, Lib".
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        public static Type FindType(string name)
        {
            Type type = Type.GetType(name, false);
            if (type != null)
            {
                return type;
            }
            // Falls back to the full name alone, so a changed assembly version still loads.
            string fullName = name.Split(new[] { ", " }, StringSplitOptions.None)[0];
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(fullName, false);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        private static void Write(Utf8JsonWriter writer, object value, Type declared, int depth)
        {
            // value is typed object, so == null is a plain reference test; engine objects,
            // destroyed or not, are caught by the is test and written as null.
            if (value == null || depth > MaxDepth || value is UnityEngine.Object)
            {
                writer.WriteNullValue();
                return;
            }
            Type type = value.GetType();
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value);
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type.IsEnum)
            {
                // Enums go out as their underlying number, so renaming a member keeps saved data,
                // while renumbering one changes what loads.
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type == typeof(float) || type == typeof(double))
            {
                double d = Convert.ToDouble(value);
                // JSON has no NaN or infinity, so those are written as text.
                if (double.IsFinite(d))
                {
                    if (type == typeof(float))
                    {
                        // The float overload keeps float's shortest text, e.g. 0.1f is written as
                        // 0.1, not as the widened 0.10000000149011612.
                        writer.WriteNumberValue((float)value);
                    }
                    else
                    {
                        writer.WriteNumberValue(d);
                    }
                }
                else
                {
                    // Invariant text such as NaN or Infinity, which Read parses back from the
                    // string.
                    writer.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
                }
            }
            else if (type == typeof(decimal))
            {
                // decimal is not a primitive type, so without this branch it would fall through to
                // the object branch below.
                writer.WriteNumberValue((decimal)value);
            }
            else if (type == typeof(ulong))
            {
                // Checked before IsPrimitive, because a ulong above long.MaxValue would overflow
                // Convert.ToInt64 in that branch.
                writer.WriteNumberValue((ulong)value);
            }
            else if (type.IsPrimitive)
            {
                // The remaining primitives, such as int, short, byte and char, widen to long; a
                // char goes out as its code, e.g. 'A' as 65.
                writer.WriteNumberValue(Convert.ToInt64(value));
            }
            else if (type.IsArray || IsList(type))
            {
                // The element type is passed as the declared type, so in a List<Base> each Derived
                // element gets its own $type.
                Type elementType = ElementType(type);
                writer.WriteStartArray();
                foreach (var item in (IEnumerable)value)
                {
                    Write(writer, item, elementType, depth + 1);
                }
                writer.WriteEndArray();
            }
            else
            {
                writer.WriteStartObject();
                // Only a runtime type that differs from the declared one is marked;
                // KeyValueStore.Set passes the runtime type, so its top-level value carries no
                // $type.
                if (type != declared)
                {
                    writer.WriteString(TypeProperty, TypeName(type));
                }
                foreach (var field in SerializedFields(type))
                {
                    writer.WritePropertyName(field.Name);
                    Write(writer, field.GetValue(value), field.FieldType, depth + 1);
                }
                writer.WriteEndObject();
            }
        }

        private static object Read(JsonElement element, Type type, int depth)
        {
            // JSON null, a level past MaxDepth or an engine object type loads as the type's
            // default: zero, false or an empty struct for value types, and null otherwise.
            if (element.ValueKind == JsonValueKind.Null || depth > MaxDepth || typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                // JSON that is not a string is kept as its raw text, e.g. the number 5 reads as
                // "5".
                return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
            }
            if (type == typeof(bool))
            {
                return element.GetBoolean();
            }
            if (type.IsEnum)
            {
                // Numbers that no member names still load, as unnamed enum values.
                return Enum.ToObject(type, element.GetInt64());
            }
            if (type == typeof(float))
            {
                string text = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
                // Reads both JSON numbers and the text that Write uses for NaN and the infinities.
                return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            if (type == typeof(double))
            {
                string text = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
                return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            if (type == typeof(decimal))
            {
                return element.GetDecimal();
            }
            if (type == typeof(ulong))
            {
                return element.GetUInt64();
            }
            if (type.IsPrimitive)
            {
                // The number is read as long and then narrowed; a value outside the target's
                // range, e.g. 300 into a byte, throws OverflowException.
                return Convert.ChangeType(element.GetInt64(), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray || IsList(type))
            {
                Type elementType = ElementType(type);
                var items = new List<object>();
                foreach (var item in element.EnumerateArray())
                {
                    items.Add(Read(item, elementType, depth + 1));
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(elementType, items.Count);
                    for (int i = 0; i < items.Count; i++)
                    {
                        array.SetValue(items[i], i);
                    }
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items)
                {
                    list.Add(item);
                }
                return list;
            }

            Type actual = type;
            // $type may sit anywhere in the object; a name that FindType cannot resolve falls back
            // to the declared type.
            if (element.TryGetProperty(TypeProperty, out JsonElement typeName))
            {
                actual = FindType(typeName.GetString()) ?? type;
            }
            object obj = Create(actual);
            // An abstract or interface type with no resolvable $type loads as null.
            if (obj == null)
            {
                return null;
            }
            foreach (var field in SerializedFields(actual))
            {
                // Fields absent from the JSON keep what Create gave them, so data saved before a
                // field existed loads with that field's initial value.
                if (element.TryGetProperty(field.Name, out JsonElement fieldValue))
                {
                    field.SetValue(obj, Read(fieldValue, field.FieldType, depth + 1));
                }
            }
            return obj;
        }

        /// <summary>
        /// Uses the parameterless constructor (public or not) where there is one, so field
        /// initializers run as in Unity; classes without one are created empty.
        /// </summary>
        private static object Create(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                return null;
            }
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (constructor != null)
            {
                return constructor.Invoke(null);
            }
            // No constructor or initializer runs here, so every field starts at zero or null.
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        private static bool IsList(Type type)
        {
            // Only List<T> itself counts; other collections and subclasses of List are written as
            // objects made of their fields.
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static Type ElementType(Type type)
        {
            return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
        }

        private static List<FieldInfo> SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var cached))
                {
                    return cached;
                }
                var chain = new List<Type>();
                // Walks up from the type, stopping before object and ValueType; Insert(0) puts
                // base types first, so for B : A the chain is [A, B] and A's fields come first.
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    chain.Insert(0, t);
                }
                var fields = new List<FieldInfo>();
                foreach (var t in chain)
                {
                    // Using DeclaredOnly on each class of the chain also reaches private fields of
                    // base classes, which GetFields on the derived type would not return.
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Skips readonly fields, [NonSerialized] fields and delegate-typed fields;
                        // the last group includes the backing fields of field-like events.
                        if (field.IsInitOnly || field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
                        {
                            continue;
                        }
                        // Private and protected fields count only when they carry
                        // [SerializeField].
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
                        {
                            fields.Add(field);
                        }
                    }
                }
                // The cached list is handed to every caller as is, so callers must not change it.
                fieldCache[type] = fields;
                return fields;
            }
        }
    }
}
