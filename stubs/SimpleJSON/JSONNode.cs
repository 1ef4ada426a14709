// Stand-in for the SimpleJSON base classes used by UTNotifications (JSONNode, JSONData, JSONClass, JSONLazyCreator, JSONBinaryTag; see README "Stand-ins").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UTNotifications
{
    /// <summary>Type tags of SimpleJSON's binary form.</summary>
    public enum JSONBinaryTag
    {
        Array = 1,
        Class = 2,
        Value = 3
    }

    /// <summary>A JSON value; ToString gives its JSON text.</summary>
    public class JSONNode
    {
        public virtual JSONNode this[int aIndex] { get { return null; } set { } }
        public virtual JSONNode this[string aKey] { get { return null; } set { } }
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

        public virtual void Add(string aKey, JSONNode aItem) { }
        public virtual void Add(JSONNode aItem) => Add("", aItem);
        public virtual JSONNode Remove(int aIndex) => null;
        public virtual JSONNode Remove(JSONNode aNode) => aNode;

        public override string ToString() => "JSONNode";
        public virtual string ToString(string aPrefix) => ToString();
        public virtual void Serialize(BinaryWriter aWriter) { }

        public static implicit operator JSONNode(string s) => new JSONData(s);

        internal static string Escape(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>Reads JSON text: objects become JSONClass, arrays the game's JSONArray, other values JSONData.</summary>
        public static JSONNode Parse(string aJSON)
        {
            int i = 0;
            JSONNode node = ParseValue(aJSON, ref i);
            SkipSpace(aJSON, ref i);
            if (i != aJSON.Length) throw new FormatException("JSON: unexpected text at " + i);
            return node;
        }

        // The array node type is declared by the game (UTNotifications.JSONArray), so it is looked up
        // among the assemblies of this stand-in's own load context (the tests load the game several times).
        static JSONNode NewArray()
        {
            var type = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(JSONNode).Assembly).Assemblies
                .Select(a => a.GetType("UTNotifications.JSONArray", false)).First(t => t != null);
            return (JSONNode)Activator.CreateInstance(type);
        }

        static void SkipSpace(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        static JSONNode ParseValue(string s, ref int i)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length) throw new FormatException("JSON: unexpected end");
            char c = s[i];
            if (c == '{' || c == '[')
            {
                bool isObject = c == '{';
                JSONNode node = isObject ? new JSONClass() : NewArray();
                i++;
                SkipSpace(s, ref i);
                if (i < s.Length && s[i] == (isObject ? '}' : ']')) { i++; return node; }
                while (true)
                {
                    string key = "";
                    if (isObject)
                    {
                        SkipSpace(s, ref i);
                        key = ParseString(s, ref i);
                        SkipSpace(s, ref i);
                        Expect(s, ref i, ':');
                    }
                    node.Add(key, ParseValue(s, ref i));
                    SkipSpace(s, ref i);
                    if (i < s.Length && s[i] == ',') { i++; continue; }
                    Expect(s, ref i, isObject ? '}' : ']');
                    return node;
                }
            }
            if (c == '"') return new JSONData(ParseString(s, ref i));
            int start = i;
            while (i < s.Length && ",}] \t\r\n".IndexOf(s[i]) < 0) i++;
            return new JSONData(s.Substring(start, i - start));
        }

        static void Expect(string s, ref int i, char c)
        {
            if (i >= s.Length || s[i] != c) throw new FormatException("JSON: expected '" + c + "' at " + i);
            i++;
        }

        static string ParseString(string s, ref int i)
        {
            Expect(s, ref i, '"');
            var sb = new StringBuilder();
            while (i < s.Length && s[i] != '"')
            {
                char c = s[i++];
                if (c != '\\') { sb.Append(c); continue; }
                char e = s[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u': sb.Append((char)Convert.ToInt32(s.Substring(i, 4), 16)); i += 4; break;
                    default: sb.Append(e); break;
                }
            }
            Expect(s, ref i, '"');
            return sb.ToString();
        }
    }

    /// <summary>A JSON value kept as text; written as a JSON string.</summary>
    public class JSONData : JSONNode
    {
        private string m_Data;

        public JSONData(string aData)
        {
            m_Data = aData;
        }

        public override string Value { get { return m_Data; } set { m_Data = value; } }

        public override string ToString() => "\"" + Escape(m_Data) + "\"";

        public override void Serialize(BinaryWriter aWriter)
        {
            // This stub always writes the Value tag with the text, unlike SimpleJSON, which writes
            // an int, float, double or bool tag when the text reads back the same as that type.
            aWriter.Write((byte)JSONBinaryTag.Value);
            aWriter.Write(m_Data);
        }
    }

    /// <summary>A JSON object: keys in the order they were added.</summary>
    public class JSONClass : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> m_Dict = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[string aKey]
        {
            get
            {
                int i = m_Dict.FindIndex(p => p.Key == aKey);
                // A missing key gives a JSONLazyCreator. In this stub it does not compare equal to
                // null, unlike SimpleJSON, where == treats a lazy creator as null.
                return i >= 0 ? m_Dict[i].Value : new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        public override int Count { get { return m_Dict.Count; } }
        public override IEnumerable<JSONNode> Childs { get { return m_Dict.Select(p => p.Value); } }

        public override void Add(string aKey, JSONNode aItem)
        {
            // A second item with an empty key replaces the first here, unlike SimpleJSON, which
            // stores each such item under a freshly generated key.
            int i = m_Dict.FindIndex(p => p.Key == aKey);
            if (i >= 0) m_Dict[i] = new KeyValuePair<string, JSONNode>(aKey, aItem);
            else m_Dict.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
        }

        public override string ToString()
            => "{" + string.Join(", ", m_Dict.Select(p => "\"" + Escape(p.Key) + "\":" + p.Value)) + "}";

        public override void Serialize(BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Class);
            aWriter.Write(m_Dict.Count);
            foreach (var p in m_Dict)
            {
                aWriter.Write(p.Key);
                p.Value.Serialize(aWriter);
            }
        }
    }

    /// <summary>Stands for a missing entry; assigning to it adds the value to its parent.</summary>
    public class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Node;
        private readonly string m_Key;

        public JSONLazyCreator(JSONNode aNode)
        {
            m_Node = aNode;
        }

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            m_Node = aNode;
            m_Key = aKey;
        }

        private void Set(JSONNode aVal)
        {
            if (m_Key == null) m_Node.Add(aVal);
            else m_Node.Add(m_Key, aVal);
            m_Node = null;
        }

        public override string Value { get { return ""; } set { Set(new JSONData(value)); } }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { Add(aKey, value); }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            var node = new JSONClass();
            node.Add(aKey, aItem);
            Set(node);
        }

        public override string ToString() => "";
    }
}
