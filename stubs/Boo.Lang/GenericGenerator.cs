// Stand-in for the Boo runtime's Boo.Lang.GenericGenerator<T> (headless, only the members the game calls).
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang
{
	public abstract class GenericGenerator<T> : IEnumerable<T>
	{
		public abstract IEnumerator<T> GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
