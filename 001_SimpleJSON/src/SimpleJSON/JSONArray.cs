/*
 * Holds an ordered list of JSON nodes as an array node. A read by index that is out of range
 * returns a new JSONLazyCreator. A write by index that is out of range appends to the list, and so
 * does every write by string key. It produces three text forms: compact, prefix-indented, and
 * space-indented JSON. Serialize writes a tag byte, then the count, then each child in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace SimpleJSON
{
    public class JSONArray : JSONNode, IEnumerable
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public JSONArray() { }

        /// <summary>
        /// For example, setting index -1 or Count adds to the end; only indexes 0 to Count-1
        /// replace in place.
        /// </summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                    return new JSONLazyCreator(this);
                return m_List[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                    m_List.Add(value);
                else
                    m_List[aIndex] = value;
            }
        }

        /// <summary>
        /// The key is ignored: reads never find an element and writes append.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this); }
            set { m_List.Add(value); }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(aItem);
        }

        public override JSONNode Remove(int aIndex)
        {
            // Out-of-range indexes leave the list unchanged and return null.
            if (aIndex < 0 || aIndex >= m_List.Count)
                return null;
            JSONNode tmp = m_List[aIndex];
            m_List.RemoveAt(aIndex);
            return tmp;
        }

        /// <summary>
        /// Returns the argument whether or not it was in the list.
        /// </summary>
        public override JSONNode Remove(JSONNode aNode)
        {
            m_List.Remove(aNode);
            return aNode;
        }

        public override IEnumerable<JSONNode> Children
        {
            get
            {
                foreach (JSONNode N in m_List)
                    yield return N;
            }
        }
        public IEnumerator GetEnumerator()
        {
            foreach (JSONNode N in m_List)
                yield return N;
        }
        public override string ToString()
        {
            string tmp = "[ ";
            foreach (JSONNode N in m_List)
            {
                // The opening "[ " is two characters, so the separator is written only once an
                // element has been added.
                if (tmp.Length > 2)
                    tmp += ", ";
                tmp += N.ToString();
            }
            tmp += " ]";
            return tmp;
        }
        public override string ToString(string aPrefix)
        {
            string tmp = "[ ";
            foreach (JSONNode N in m_List)
            {
                if (tmp.Length > 3)
                    tmp += ", ";
                tmp += "\n" + aPrefix + "   ";
                tmp += N.ToString(aPrefix + "   ");
            }
            tmp += "\n" + aPrefix + "]";
            return tmp;
        }

        public override string ToJSON(int prefix)
        {
            // With prefix 0, elements and the closing bracket are indented two spaces; with prefix
            // 1, four spaces.
            string s = new string(' ', (prefix + 1) * 2);
            string tmp = "[ ";
            foreach (JSONNode N in m_List)
            {
                if (tmp.Length > 3)
                    tmp += ", ";
                tmp += "\n" + s;
                tmp += N.ToJSON(prefix + 1);

            }
            tmp += "\n" + s + "]";
            return tmp;
        }

        public override void Serialize(System.IO.BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Array);
            // The count is written as a four-byte int so a reader knows how many child records
            // follow.
            aWriter.Write(m_List.Count);
            for (int i = 0; i < m_List.Count; i++)
            {
                m_List[i].Serialize(aWriter);
            }
        }
    }
}
