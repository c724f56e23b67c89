// Stand-in for the Boo runtime's Boo.Lang.GenericGeneratorEnumerator<T> (headless, only the members the game calls).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang
{
	public abstract class GenericGeneratorEnumerator<T> : IEnumerator<T>
	{
		protected int _state;
		protected T _current;

		public T Current
		{
			get { return _current; }
		}

		object IEnumerator.Current
		{
			get { return _current; }
		}

		public abstract bool MoveNext();

		public void Reset()
		{
			throw new NotSupportedException("A generator cannot be reset.");
		}

		public void Dispose()
		{
		}

		protected bool Yield(int state, T value)
		{
			_state = state;
			_current = value;
			return true;
		}

		protected bool YieldDefault(int state)
		{
			_state = state;
			_current = default(T);
			return true;
		}
	}
}
