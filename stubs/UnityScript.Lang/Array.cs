// Stand-in for the UnityScript runtime's UnityScript.Lang.Array, a growable list (headless, only the members the game calls).
using System;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array
	{
		readonly List<object> items;

		public Array()
		{
			items = new List<object>();
		}

		public Array(int length)
		{
			items = new List<object>(new object[length]);
		}

		public static implicit operator Array(System.Array builtin)
		{
			return new Array().Concat(builtin);
		}

		public object this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}

		public int length
		{
			get { return items.Count; }
		}

		public void Push(object value)
		{
			items.Add(value);
		}

		public void RemoveAt(int index)
		{
			items.RemoveAt(index);
		}

		public void Clear()
		{
			items.Clear();
		}

		public Array Concat(System.Array builtin)
		{
			Array result = new Array();
			result.items.AddRange(items);
			foreach (object item in builtin)
				result.items.Add(item);
			return result;
		}

		public System.Array ToBuiltin(Type type)
		{
			System.Array builtin = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++)
				builtin.SetValue(items[i], i);
			return builtin;
		}

		public override string ToString()
		{
			return string.Join(",", items);
		}
	}
}
