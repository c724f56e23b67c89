using System;

namespace SimpleJSON
{
    /// <summary>
    /// Stands for a missing key or index: equals null, reads as null text and 0, and on the first
    /// write attaches a new array (index write) or object (key write) to its parent under its key.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Node;
        private string m_Key;
        private JSONNode m_Made;

        public JSONLazyCreator(JSONNode aNode)
        {
            m_Node = aNode;
        }

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            m_Node = aNode;
            m_Key = aKey;
        }

        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this); }
            set { Add(null, value); }
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set { Add(aKey, value); }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            if (m_Made == null)
            {
                m_Made = aKey == null ? (JSONNode)new JSONArray() : new JSONClass();
                m_Node.Add(m_Key, m_Made);
            }
            m_Made.Add(aKey, aItem);
        }
    }
}
