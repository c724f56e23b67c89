/*
 * Object node over a string-keyed dictionary. Reading a missing key hands back a new
 * JSONLazyCreator each time, and nothing is stored until that creator is written to. The three
 * text forms walk the same entries and differ only in layout, while Serialize writes the binary
 * form.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SimpleJSON
{
    /// <summary>
    /// Object node: values by key, kept in insertion order; a missing key reads as a JSONLazyCreator.
    /// </summary>
    public class JSONClass : JSONNode
    {
        private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (m_Dict.TryGetValue(aKey, out node))
                    return node;
                // The creator is not put into m_Dict here, so reading a missing key leaves Count
                // unchanged.
                return new JSONLazyCreator(this, aKey);
            }
            set { m_Dict[aKey] = value; }
        }

        public override int Count
        {
            get { return m_Dict.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            // Works like the setter: a duplicate key replaces the earlier value, so when parsing,
            // the last of several repeated keys wins.
            m_Dict[aKey] = aItem;
        }

        public override string ToString()
        {
            string tmp = "{ ";
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                // "{ " is 2 characters, so any greater length means an entry was already written
                // and needs a comma. Values print through their own ToString, so {"a":1} becomes {
                // "a" : "1" }.
                if (tmp.Length > 2)
                    tmp += ", ";
                tmp += "\"" + Escape(N.Key) + "\" : " + N.Value.ToString();
            }
            tmp += " }";
            return tmp;
        }

        public override string ToString(string aPrefix)
        {
            string tmp = "{ ";
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                if (tmp.Length > 3)
                    tmp += ", ";
                // Each entry starts a new line indented three spaces past aPrefix, and the child
                // value gets that longer prefix.
                tmp += "\n" + aPrefix + "   ";
                tmp += "\"" + Escape(N.Key) + "\" : " + N.Value.ToString(aPrefix + "   ");
            }
            tmp += "\n" + aPrefix + "}";
            return tmp;
        }

        public override string ToJSON(int prefix)
        {
            // Two spaces a level plus one, so prefix 0 indents both the entries and the closing
            // brace by 2 spaces.
            string s = new string(' ', (prefix + 1) * 2);
            string tmp = "{ ";
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                if (tmp.Length > 3)
                    tmp += ", ";
                tmp += "\n" + s;
                tmp += "\"" + Escape(N.Key) + "\" : " + N.Value.ToJSON(prefix + 1);
            }
            tmp += "\n" + s + "}";
            return tmp;
        }

        public override void Serialize(BinaryWriter aWriter)
        {
            // Tag byte, Int32 count, then each key followed by its value.
            aWriter.Write((byte)JSONBinaryTag.Class);
            aWriter.Write(m_Dict.Count);
            foreach (KeyValuePair<string, JSONNode> N in m_Dict)
            {
                aWriter.Write(N.Key);
                N.Value.Serialize(aWriter);
            }
        }
    }
}
