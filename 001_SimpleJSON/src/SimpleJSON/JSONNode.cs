/*
 * Base node with leaf defaults, plus the text parser. Parse starts a recursive descent: ParseValue
 * reads one value, and for an object or array it calls itself for each member and hands the result
 * to the container's Add. ParseString, Expect and SkipSpace share the position i by ref, each
 * leaving it just past what it read. The == operator and Equals treat a JSONLazyCreator as null,
 * which lets a missing key be tested with == null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Base of every node; the defaults fit a leaf, containers override what they hold.
    /// </summary>
    public abstract class JSONNode
    {
        /// <summary>
        /// Leaf default: reads give null and writes are dropped. JSONClass overrides the key
        /// indexer, and JSONLazyCreator overrides both indexers.
        /// </summary>
        public virtual JSONNode this[int aIndex]
        {
            get { return null; }
            set { }
        }

        public virtual JSONNode this[string aKey]
        {
            get { return null; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        /// <summary>
        /// Empty text for nodes without a value, which AsInt then reads as 0.
        /// </summary>
        public virtual string Value
        {
            get { return ""; }
        }

        public int AsInt
        {
            get
            {
                int v;
                // Parsed with the invariant culture and integer style only, so "12" gives 12,
                // while "1.5", "1e3", "" or an overflowing number give 0 instead of throwing.
                return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
        }

        /// <summary>
        /// Ignored on a leaf; containers store the item, and the parser builds its objects and
        /// arrays through this call.
        /// </summary>
        public virtual void Add(string aKey, JSONNode aItem) { }

        public virtual JSONNode Remove(int aIndex)
        {
            return null;
        }

        public virtual JSONNode Remove(JSONNode aNode)
        {
            return aNode;
        }

        public virtual IEnumerable<JSONNode> Children
        {
            get { yield break; }
        }

        public virtual string ToString(string aPrefix)
        {
            return ToString();
        }

        public virtual string ToJSON(int prefix)
        {
            return ToString();
        }

        public virtual void Serialize(BinaryWriter aWriter) { }

        /// <summary>
        /// Lets a plain string stand where a node is expected, so obj["name"] = "x" stores a
        /// JSONData.
        /// </summary>
        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            // d == null goes through the operator below, so a JSONLazyCreator converts to null
            // rather than to its empty Value.
            return d == null ? null : d.Value;
        }

        // A JSONLazyCreator stands for a missing node, so it compares equal to null.
        public static bool operator ==(JSONNode a, object b)
        {
            // The cast to object avoids calling this operator again. A lazy creator equals null
            // and equals any other lazy creator.
            if ((object)a == null || a is JSONLazyCreator)
                return b == null || b is JSONLazyCreator;
            // Otherwise this is identity only: two separate JSONData with the same text are not
            // ==, and node == "x" compares references, not text.
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        // Equal by value: same kind of node and the same JSON text.
        public override bool Equals(object obj)
        {
            JSONNode n = obj as JSONNode;
            // Goes through the operator above, so a lazy creator also equals null here.
            if (this == obj)
                return true;
            // Rejects a non-node or lazy argument, and also rejects this when it is itself a lazy
            // creator.
            if (n == null || this == null)
                return false;
            // For example, two JSONData holding "5" are equal, while a JSONData "5" and a
            // JSONClass are not, because their types differ.
            return GetType() == n.GetType() && ToString() == n.ToString();
        }

        public override int GetHashCode()
        {
            // Built from the same text that Equals compares, so equal nodes hash alike.
            return ToString().GetHashCode();
        }

        internal static string Escape(string aText)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in aText)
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
                        if (c < ' ')
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Objects become JSONClass, arrays JSONArray, every other value a JSONData holding its text
        /// (numbers, true, false and null keep their literal text).
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            int i = 0;
            JSONNode node = ParseValue(aJSON, ref i);
            // Only whitespace may follow the value. For "1 2", ParseValue stops at index 1, this
            // skips to 2, and the check below throws unexpected '2' at 2.
            SkipSpace(aJSON, ref i);
            if (i < aJSON.Length)
                throw new FormatException("JSON: unexpected '" + aJSON[i] + "' at " + i);
            return node;
        }

        private static JSONNode ParseValue(string s, ref int i)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length)
                throw new FormatException("JSON: unexpected end");
            char c = s[i];
            if (c == '{' || c == '[')
            {
                // Objects and arrays share one loop; c remembers which one, so keys are read only
                // for objects.
                JSONNode node = c == '{' ? (JSONNode)new JSONClass() : new JSONArray();
                char close = c == '{' ? '}' : ']';
                i++;
                SkipSpace(s, ref i);
                // An empty container closes at once; otherwise "[]" would try to parse ']' as a
                // value and throw.
                if (i < s.Length && s[i] == close)
                {
                    i++;
                    return node;
                }
                while (true)
                {
                    string key = null;
                    if (c == '{')
                    {
                        SkipSpace(s, ref i);
                        key = ParseString(s, ref i);
                        Expect(s, ref i, ':');
                    }
                    node.Add(key, ParseValue(s, ref i));
                    SkipSpace(s, ref i);
                    // A comma always demands another member, so "[1,]" fails: the next ParseValue
                    // finds ']' and throws.
                    if (i < s.Length && s[i] == ',')
                    {
                        i++;
                        continue;
                    }
                    // Anything other than the closing bracket here, end of input included, throws.
                    Expect(s, ref i, close);
                    return node;
                }
            }
            if (c == '"')
                return new JSONData(ParseString(s, ref i));
            // Any other value is a bare token that runs up to whitespace or a structural character
            // and is kept as literal text, so true, -1.5e3 and unquoted words alike are accepted
            // without checking.
            int start = i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && ",:[]{}\"".IndexOf(s[i]) < 0)
                i++;
            // An empty token means the value starts with a structural character such as ']' or
            // ':'.
            if (i == start)
                throw new FormatException("JSON: unexpected '" + c + "' at " + i);
            return new JSONData(s.Substring(start, i - start));
        }

        private static string ParseString(string s, ref int i)
        {
            Expect(s, ref i, '"');
            StringBuilder sb = new StringBuilder();
            while (i < s.Length && s[i] != '"')
            {
                char c = s[i++];
                // A backslash as the last character is kept as it is, and the closing Expect then
                // throws.
                if (c == '\\' && i < s.Length)
                {
                    c = s[i++];
                    // Escapes not listed here, such as \" and \\, yield the character itself.
                    switch (c)
                    {
                        case 'b': c = '\b'; break;
                        case 'f': c = '\f'; break;
                        case 'n': c = '\n'; break;
                        case 'r': c = '\r'; break;
                        case 't': c = '\t'; break;
                        case 'u':
                            // Reads exactly four hex digits; fewer remaining characters make
                            // Substring throw ArgumentOutOfRangeException, and invalid hex makes
                            // int.Parse throw FormatException.
                            c = (char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                            i += 4;
                            break;
                    }
                }
                sb.Append(c);
            }
            // This fails when the input ends before the closing quote.
            Expect(s, ref i, '"');
            return sb.ToString();
        }

        /// <summary>
        /// Skips whitespace first, so callers need not, and leaves i just past the expected
        /// character.
        /// </summary>
        private static void Expect(string s, ref int i, char c)
        {
            SkipSpace(s, ref i);
            if (i >= s.Length || s[i] != c)
                throw new FormatException("JSON: expected '" + c + "' at " + i);
            i++;
        }

        private static void SkipSpace(string s, ref int i)
        {
            // char.IsWhiteSpace also accepts characters beyond JSON's own four, such as the
            // non-breaking space.
            while (i < s.Length && char.IsWhiteSpace(s[i]))
                i++;
        }
    }
}
