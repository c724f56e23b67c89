// Stand-in for the engine's UnityEngine.Events: UnityAction delegates and UnityEvent listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// Listeners added at run time are not copied by Instantiate, as in the engine.
	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] List<UnityAction> m_Calls;
		List<UnityAction> Calls { get { return m_Calls ?? (m_Calls = new List<UnityAction>()); } }
		public void AddListener(UnityAction call) { Calls.Add(call); }
		public void RemoveListener(UnityAction call) { Calls.Remove(call); }
		public void RemoveAllListeners() { Calls.Clear(); }
		public void Invoke() { foreach (var c in Calls.ToArray()) c(); }
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		[NonSerialized] List<UnityAction<T0>> m_Calls;
		List<UnityAction<T0>> Calls { get { return m_Calls ?? (m_Calls = new List<UnityAction<T0>>()); } }
		public void AddListener(UnityAction<T0> call) { Calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Calls.Remove(call); }
		public void RemoveAllListeners() { Calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (var c in Calls.ToArray()) c(arg0); }
	}
}
