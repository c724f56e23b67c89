/*
 * Leaf node whose value is a single string; numbers and literals parsed from text are kept in that
 * string too.
 */
using System;
using System.IO;

namespace SimpleJSON
{
    /// <summary>
    /// Leaf node: holds a value as text and is written back as a JSON string.
    /// </summary>
    public class JSONData : JSONNode
    {
        private string m_Data;

        public JSONData(string aData)
        {
            m_Data = aData;
        }

        public override string Value
        {
            get { return m_Data; }
        }

        public override bool Equals(object obj)
        {
            if (obj is string)
                return m_Data == (string)obj;
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // The text is always quoted, so a parsed number 5 is written back as "5".
            return "\"" + Escape(m_Data) + "\"";
        }

        public override void Serialize(BinaryWriter aWriter)
        {
            aWriter.Write((byte)JSONBinaryTag.Value);
            aWriter.Write(m_Data);
        }
    }
}
