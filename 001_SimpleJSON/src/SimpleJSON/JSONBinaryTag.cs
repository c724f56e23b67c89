using System;

namespace SimpleJSON
{
    /// <summary>
    /// First byte of every node written by Serialize.
    /// </summary>
    public enum JSONBinaryTag
    {
        Array = 1,
        Class = 2,
        Value = 3
    }
}
