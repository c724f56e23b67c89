// Stand-in for the engine's UnityEngine.MonoBehaviour: coroutines, Invoke, and the messages the player loop sends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_EnabledSent;
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
		internal readonly List<Engine.Invocation> m_Invokes = new List<Engine.Invocation>();

		public bool useGUILayout { get; set; } = true;

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			m_Coroutines.Add(c);
			c.Step();
			return c;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Engine.FindMethod(GetType(), methodName, value != null);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
			var c = StartCoroutine(e);
			if (c != null) c.m_MethodName = methodName;
			return c;
		}
		public void StopCoroutine(IEnumerator routine) { foreach (var c in m_Coroutines.ToArray()) if (c.m_Root == routine) c.Stop(); }
		public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
		public void StopCoroutine(string methodName) { foreach (var c in m_Coroutines.ToArray()) if (c.m_MethodName == methodName) c.Stop(); }
		public void StopAllCoroutines() { foreach (var c in m_Coroutines.ToArray()) c.Stop(); }

		public void Invoke(string methodName, float time) { m_Invokes.Add(new Engine.Invocation { method = methodName, at = Time.time + time, repeat = -1 }); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { m_Invokes.Add(new Engine.Invocation { method = methodName, at = Time.time + time, repeat = repeatRate }); }
		public void CancelInvoke() { m_Invokes.Clear(); }
		public void CancelInvoke(string methodName) { m_Invokes.RemoveAll(i => i.method == methodName); }
		public bool IsInvoking(string methodName) { return m_Invokes.Exists(i => i.method == methodName); }
		public bool IsInvoking() { return m_Invokes.Count > 0; }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// Step has no case for this type, so a coroutine yielding it resumes next frame as with yield
	/// null; Unity resumes it after the next FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_Until;
		public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_Until; } }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		internal string m_Scene;
		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Fixed at 0.9 until done in this stub; Unity's progress climbs from 0 and holds at 0.9
		/// only while scene activation is held back.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0.9f; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;
		internal void Complete() { m_Done = true; completed?.Invoke(this); }
	}

	// A running coroutine: a stack of nested enumerators, resumed by the player loop.
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal string m_MethodName;
		readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		object m_Wait;
		float m_WaitUntil;
		int m_ResumeFrame;
		internal bool m_EndOfFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Root = routine; m_Stack.Push(routine); }

		internal void Stop() { m_Done = true; m_Owner.m_Coroutines.Remove(this); }

		internal bool Ready()
		{
			if (m_Done || m_EndOfFrame || Time.frameCount < m_ResumeFrame) return false;
			switch (m_Wait)
			{
				case null: return true;
				case WaitForSeconds _: return Time.time >= m_WaitUntil;
				case Coroutine c: return c.m_Done;
				case AsyncOperation a: return a.isDone;
				case IEnumerator e: return !e.MoveNext();
				default: return true;
			}
		}

		internal void Step()
		{
			m_Wait = null; m_EndOfFrame = false;
			while (!m_Done && m_Stack.Count > 0)
			{
				var top = m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Stop(); Engine.Report(e); return; }
				if (m_Done) return;
				if (!more) { m_Stack.Pop(); continue; }
				object cur = top.Current;
				m_ResumeFrame = Time.frameCount + 1;
				switch (cur)
				{
					case WaitForSeconds w: m_Wait = w; m_WaitUntil = Time.time + w.m_Seconds; m_ResumeFrame = 0; return;
					case WaitForEndOfFrame _: m_EndOfFrame = true; return;
					case Coroutine c: m_Wait = c; m_ResumeFrame = 0; return;
					case AsyncOperation a: m_Wait = a; return;
					case CustomYieldInstruction cy: m_Wait = cy; m_ResumeFrame = 0; return;
					case IEnumerator e: m_Stack.Push(e); continue;
					default: return;
				}
			}
			if (m_Stack.Count == 0) Stop();
		}
	}
}
