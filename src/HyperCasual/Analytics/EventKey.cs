/*
 * Defines event keys for zero to four typed parameters, each holding a cleaned event name plus
 * parameter names and types in matching order. Every name goes through EventKeyValidator at
 * construction. Only the cleaned name is kept and the error list is dropped, so a bad name is
 * altered rather than rejected. Each class's fixed ParameterCount is what the arity filters and
 * the Unity Analytics adapter read.
 */
using System;
namespace HyperCasual.Analytics
{
    /// <summary>
    /// 今後のアナリティクス解析に耐えてきる、イベント名の最上位型
    /// </summary>
    public class EventKey : IEventKey
    {
        public string EventName { get; private set; }
        /// <summary>
        /// Fixed at zero, which is what ZeroArgFilter checks.
        /// </summary>
        public int ParameterCount { get { return 0; } }

        public string[] ParameterNames { get; private set; }
        public Type[] ParameterTypes { get; private set; }
        public int MainParamIndex { get; set; } = 0;
        /// <summary>
        /// Example: new EventKey("stage.end") stores EventName "stage_end", because '.' is replaced
        /// by '_'.
        /// </summary>
        public EventKey(string eventName)
        {
            //ダミーで空の配列を作っておく
            this.ParameterNames = new string[0];
            // Empty arrays rather than null let code that loops over ParameterNames or
            // ParameterTypes run unchanged for a key without parameters.
            this.ParameterTypes = new Type[0];

            //無駄な文字列は取る
            EventName = EventKeyValidator.Validate(eventName).validName;
        }
    }
    /// <summary>
    /// 型指定あり
    /// </summary>
    public class EventKey<T> : IEventKey
    {
        public string EventName { get; private set; }
        public int ParameterCount { get { return 1; } }

        public string[] ParameterNames { get; private set; }
        public Type[] ParameterTypes { get; private set; }
        public int MainParamIndex { get; set; } = 0;

        /// <summary>
        /// Cleans both the event name and the parameter name. For example, the parameter name "best
        /// score" becomes "best_score", which is the key the Unity Analytics adapter sends the
        /// value under.
        /// </summary>
        public EventKey(string eventName, string paramName)
        {
            this.ParameterNames = new string[] { paramName };
            // typeof(T) sits in the same slot as its name, so ParameterTypes[i] describes
            // ParameterNames[i].
            this.ParameterTypes = new Type[] { typeof(T) };

            EventName = EventKeyValidator.Validate(eventName).validName;
            // Cleans each name in place: a name that cleans to empty becomes "Invalid", and one
            // longer than 40 characters is cut to 40.
            for (int i = 0; i < this.ParameterNames.Length; i++)
            {
                this.ParameterNames[i] = EventKeyValidator.Validate(ParameterNames[i]).validName;
            }
        }
    }
    /// <summary>
    /// 型指定あり
    /// </summary>
    public class EventKey<T, T2> : IEventKey
    {
        public string EventName { get; private set; }
        public int ParameterCount { get { return 2; } }

        public string[] ParameterNames { get; private set; }
        public Type[] ParameterTypes { get; private set; }
        public int MainParamIndex { get; set; } = 0;

        /// <summary>
        /// Same cleaning as the one-parameter key, applied to both names in order; slot 0 pairs
        /// with T and slot 1 with T2.
        /// </summary>
        public EventKey(string eventName, string paramName1, string paramName2)
        {
            this.ParameterNames = new string[] { paramName1, paramName2 };
            this.ParameterTypes = new Type[] { typeof(T), typeof(T2) };

            EventName = EventKeyValidator.Validate(eventName).validName;
            for (int i = 0; i < this.ParameterNames.Length; i++)
            {
                this.ParameterNames[i] = EventKeyValidator.Validate(ParameterNames[i]).validName;
            }
        }
    }

    /// <summary>
    /// 型指定あり
    /// </summary>
    public class EventKey<T, T2, T3> : IEventKey
    {
        public string EventName { get; private set; }
        public int ParameterCount { get { return 3; } }

        public string[] ParameterNames { get; private set; }
        public Type[] ParameterTypes { get; private set; }
        public int MainParamIndex { get; set; } = 0;

        /// <summary>
        /// Same pattern for three parameters: names and types share positions 0 to 2.
        /// </summary>
        public EventKey(string eventName, string paramName1, string paramName2, string paramName3)
        {
            this.ParameterNames = new string[] { paramName1, paramName2, paramName3 };
            this.ParameterTypes = new Type[] { typeof(T), typeof(T2), typeof(T3) };

            EventName = EventKeyValidator.Validate(eventName).validName;
            for (int i = 0; i < this.ParameterNames.Length; i++)
            {
                this.ParameterNames[i] = EventKeyValidator.Validate(ParameterNames[i]).validName;
            }
        }
    }

    /// <summary>
    /// 型指定あり
    /// </summary>
    public class EventKey<T, T2, T3, T4> : IEventKey
    {
        public string EventName { get; private set; }
        public int ParameterCount { get { return 4; } }

        public string[] ParameterNames { get; private set; }
        public Type[] ParameterTypes { get; private set; }
        public int MainParamIndex { get; set; } = 0;

        /// <summary>
        /// Same pattern for four parameters: names and types share positions 0 to 3.
        /// </summary>
        public EventKey(string eventName, string paramName1, string paramName2, string paramName3, string paramName4)
        {
            this.ParameterNames = new string[] { paramName1, paramName2, paramName3, paramName4 };
            this.ParameterTypes = new Type[] { typeof(T), typeof(T2), typeof(T3), typeof(T4) };

            EventName = EventKeyValidator.Validate(eventName).validName;
            for (int i = 0; i < this.ParameterNames.Length; i++)
            {
                this.ParameterNames[i] = EventKeyValidator.Validate(ParameterNames[i]).validName;
            }
        }
    }
}
