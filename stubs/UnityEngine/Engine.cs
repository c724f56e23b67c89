// The engine stand-in's player loop: object registry, messages by reflection, frames, scene loading. Headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation { public string method; public float at; public float repeat; }

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<Object> PendingDestroy = new List<Object>();
		static readonly List<MonoBehaviour> s_PendingAwake = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<float, Action>> s_Delayed = new List<KeyValuePair<float, Action>>();
		static int s_LoadingDepth;
		static string s_PendingScene;
		static readonly List<AsyncOperation> s_PendingOps = new List<AsyncOperation>();

		// Written by the start program: where output goes, the scene builders and the build order.
		public static Action<string> Output = Console.WriteLine;
		public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
		public static readonly List<string> BuildOrder = new List<string>();
		public static readonly List<Action> Tickers = new List<Action>();
		public static bool QuitRequested;
		public static bool MakingPrefab;
		public static string ActiveScene = "";
		public static int ActiveSceneIndex = -1;

		internal static float s_Time, s_RealTime, s_TimeSinceLoad;
		internal static int s_Frame;
		public const float FrameTime = 1f / 60f;

		// Rebuilt only after an object is made or destroyed (callers only read it).
		static List<GameObject> s_Live, s_Behaving;
		public static IEnumerable<GameObject> LiveObjects() { return s_Live ??= s_Objects.Where(g => !g.m_Destroyed && !g.m_Asset).ToList(); }
		// The live objects holding a behaviour (also rebuilt when a behaviour is added).
		static List<GameObject> Behaving() { return s_Behaving ??= LiveObjects().Where(g => g.m_Components.Any(c => c is MonoBehaviour)).ToList(); }
		internal static void BehaviourAdded() { s_Behaving = null; }

		// Builds a prefab (an asset, outside the scene: no messages, not found) with the given function.
		public static GameObject Prefab(Func<GameObject> build)
		{
			bool was = MakingPrefab;
			MakingPrefab = true;
			try { return build(); } finally { MakingPrefab = was; }
		}

		// Clears every object and the clock, for a fresh run (tests).
		public static void Reset()
		{
			foreach (var g in s_Objects.ToList()) { g.m_Destroyed = true; foreach (var c in g.m_Components) c.m_Destroyed = true; }
			s_Objects.Clear(); s_Live = s_Behaving = null; PendingDestroy.Clear(); s_PendingAwake.Clear(); s_Delayed.Clear(); s_PendingOps.Clear();
			s_PendingScene = null; s_LoadingDepth = 0; QuitRequested = false; Tickers.Clear();
			s_Time = s_RealTime = s_TimeSinceLoad = 0; s_Frame = 0; Time.timeScale = 1f;
			ActiveScene = ""; ActiveSceneIndex = -1;
		}

		internal static void Register(GameObject go) { s_Objects.Add(go); s_Live = s_Behaving = null; }

		sealed class LoadingScope : IDisposable
		{
			public void Dispose()
			{
				if (--s_LoadingDepth > 0) return;
				var list = s_PendingAwake.ToList();
				s_PendingAwake.Clear();
				foreach (var mb in list) if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
				foreach (var mb in list) if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) SendEnable(mb);
			}
		}
		// While loading (a scene builder, Instantiate), Awake waits until every object is there.
		public static IDisposable Loading() { s_LoadingDepth++; return new LoadingScope(); }

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb) || c.gameObject.m_Asset || !c.gameObject.activeInHierarchy) return;
			if (s_LoadingDepth > 0) { s_PendingAwake.Add(mb); return; }
			Wake(mb);
			SendEnable(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (mb.m_Awoken) return;
			mb.m_Awoken = true;
			Call(mb, "Awake");
			// Sends a "Main" message after Awake, which Unity never sends on its own.
			if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) Call(mb, "Main");
		}

		static void SendEnable(MonoBehaviour mb)
		{
			if (mb.m_EnabledSent || !mb.enabled || !mb.gameObject.activeInHierarchy || !mb.m_Awoken) return;
			mb.m_EnabledSent = true;
			Call(mb, "OnEnable");
		}

		static void SendDisable(MonoBehaviour mb)
		{
			if (!mb.m_EnabledSent) return;
			mb.m_EnabledSent = false;
			Call(mb, "OnDisable");
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.m_Asset) return;
			var behaviours = new List<MonoBehaviour>();
			Collect(go, behaviours);
			if (nowActive)
			{
				if (s_LoadingDepth > 0) { s_PendingAwake.AddRange(behaviours); return; }
				foreach (var mb in behaviours) if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) { Wake(mb); SendEnable(mb); }
			}
			else
				foreach (var mb in behaviours) { SendDisable(mb); mb.StopAllCoroutines(); }
		}

		static void Collect(GameObject go, List<MonoBehaviour> list)
		{
			foreach (var c in go.m_Components) if (c is MonoBehaviour mb && !mb.m_Destroyed) list.Add(mb);
			foreach (var ch in go.transform.m_Children.ToList()) if (ch.gameObject.m_Active) Collect(ch.gameObject, list);
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			if (!(b is MonoBehaviour mb) || mb.gameObject == null || !mb.gameObject.activeInHierarchy || mb.gameObject.m_Asset) return;
			if (value) { Wake(mb); SendEnable(mb); } else SendDisable(mb);
		}

		internal static void Destroy(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				foreach (var ch in go.transform.m_Children.ToList()) Destroy(ch.gameObject);
				foreach (var c in go.m_Components.ToList()) Destroy(c);
				go.transform.m_Parent?.m_Children.Remove(go.transform);
				go.m_Destroyed = true;
				s_Objects.Remove(go);
				s_Live = s_Behaving = null;
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					var owner = mb.gameObject;
					if (owner.activeInHierarchy && !owner.m_Asset) SendDisable(mb);
					mb.StopAllCoroutines();
					if (mb.m_Awoken) Call(mb, "OnDestroy");
				}
				c.m_Destroyed = true;
				if (c is Transform) return;
				c.gameObject.m_Components.Remove(c);
			}
			else obj.m_Destroyed = true;
		}

		internal static void Delay(float seconds, Action action) { s_Delayed.Add(new KeyValuePair<float, Action>(s_Time + seconds, action)); }

		static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static MethodInfo FindMethod(Type t, string name, bool withArgument)
		{
			var key = (t, name, withArgument);
			if (s_Methods.TryGetValue(key, out var m)) return m;
			for (var type = t; type != null && m == null; type = type.BaseType)
			{
				var all = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(x => x.Name == name).ToList();
				m = all.FirstOrDefault(x => x.GetParameters().Length == (withArgument ? 1 : 0)) ?? all.FirstOrDefault(x => x.GetParameters().Length <= 1);
			}
			return s_Methods[key] = m;
		}

		// Calls a message on a behaviour; a returned IEnumerator runs as a coroutine. False when it has no such method.
		internal static bool CallMessage(MonoBehaviour mb, string name, object arg)
		{
			var m = FindMethod(mb.GetType(), name, arg != null);
			if (m == null) return false;
			object result;
			try
			{
				var ps = m.GetParameters();
				result = m.Invoke(mb, ps.Length == 0 ? null : new[] { ps[0].ParameterType.IsValueType && arg == null ? Activator.CreateInstance(ps[0].ParameterType) : Coerce(arg, ps[0].ParameterType) });
			}
			catch (TargetInvocationException e) { Report(e.InnerException); return true; }
			if (result is IEnumerator e2 && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e2);
			return true;
		}
		static object Coerce(object v, Type t) { return v != null && !t.IsInstanceOfType(v) && v is IConvertible && typeof(IConvertible).IsAssignableFrom(t) ? Convert.ChangeType(v, t) : v; }
		static void Call(MonoBehaviour mb, string name) { CallMessage(mb, name, null); }

		public static void Report(Exception e) { Output(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }

		static IEnumerable<MonoBehaviour> Running()
		{
			// Every caller takes the whole list before calling anything, so the live lists are read as they are.
			foreach (var go in Behaving())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (var c in go.m_Components)
					if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Awoken && mb.enabled) yield return mb;
			}
		}

		public static void Broadcast(string message, object arg = null)
		{
			foreach (var mb in Running().ToList()) if (!mb.m_Destroyed) CallMessage(mb, message, arg);
		}

		// One frame of the player loop.
		public static void Frame()
		{
			float dt = FrameTime * Time.timeScale;
			s_Time += dt; s_TimeSinceLoad += dt; s_RealTime += FrameTime;
			s_Frame++;
			foreach (var mb in Running().ToList())
				if (!mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) { mb.m_Started = true; CallMessage(mb, "Start", null); }
			foreach (var mb in Running().ToList()) if (mb.m_Started && mb.isActiveAndEnabled) CallMessage(mb, "Update", null);
			foreach (var d in s_Delayed.Where(d => d.Key <= s_Time).ToList()) { s_Delayed.Remove(d); d.Value(); }
			foreach (var go in Behaving().Where(g => g.m_Components.Any(c => c is MonoBehaviour m && m.m_Invokes.Count > 0)))
				foreach (var c in go.m_Components.ToList())
					if (c is MonoBehaviour mb && !mb.m_Destroyed && go.activeInHierarchy)
						foreach (var inv in mb.m_Invokes.Where(i => i.at <= s_Time).ToList())
						{
							if (inv.repeat > 0) inv.at += inv.repeat; else mb.m_Invokes.Remove(inv);
							CallMessage(mb, inv.method, null);
						}
			foreach (var mb in Running().ToList())
				foreach (var co in mb.m_Coroutines.ToList()) if (co.Ready()) co.Step();
			foreach (var t in Tickers.ToList()) t();
			Physics.StepTriggers();
			foreach (var mb in Running().ToList()) if (mb.m_Started && mb.isActiveAndEnabled) CallMessage(mb, "LateUpdate", null);
			GUI.BeginFrame();
			foreach (var mb in Running().ToList()) if (mb.isActiveAndEnabled) CallMessage(mb, "OnGUI", null);
			foreach (var go in Behaving().Where(g => g.m_Components.Any(c => c is MonoBehaviour m && m.m_Coroutines.Count > 0)))
				foreach (var c in go.m_Components.ToList())
					if (c is MonoBehaviour mb)
						foreach (var co in mb.m_Coroutines.ToList()) if (co.m_EndOfFrame) co.Step();
			foreach (var o in PendingDestroy.ToList()) Destroy(o);
			PendingDestroy.Clear();
			if (s_PendingScene != null) { var s = s_PendingScene; s_PendingScene = null; LoadNow(s); }
			Input.EndFrame();
		}

		internal static AsyncOperation RequestLoad(string scene)
		{
			var op = new AsyncOperation { m_Scene = scene };
			if (!Builders.ContainsKey(scene))
			{
				Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has no builder in the start program.");
				return op;
			}
			s_PendingScene = scene;
			s_PendingOps.Add(op);
			return op;
		}

		internal static string SceneName(int index)
		{
			if (index >= 0 && index < BuildOrder.Count) return BuildOrder[index];
			Debug.LogError("Scene with build index " + index + " couldn't be loaded.");
			return null;
		}

		// Replaces the scene: objects not kept are destroyed, then the scene's builder makes the new ones.
		public static void LoadNow(string scene)
		{
			foreach (var go in LiveObjects().Where(g => g.transform.parent == null && !g.m_KeepOnLoad).ToList()) Destroy(go);
			ActiveScene = scene;
			ActiveSceneIndex = BuildOrder.IndexOf(scene);
			s_TimeSinceLoad = 0;
			Output("[scene] " + scene);
			using (Loading()) Builders[scene]();
			foreach (var op in s_PendingOps.ToList()) op.Complete();
			s_PendingOps.Clear();
			Broadcast("OnLevelWasLoaded", ActiveSceneIndex);
		}
	}

	public static class Time
	{
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
		/// <summary>
		/// Always one sixtieth of a second here, whereas Unity measures the real time since the
		/// last frame.
		/// </summary>
		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
		/// <summary>
		/// Unsmoothed in this stub and equal to deltaTime, while Unity averages recent frame times.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time { get { return Engine.s_Time; } }
		public static float unscaledTime { get { return Engine.s_RealTime; } }
		/// <summary>
		/// Counts fixed 1/60 steps per Frame call, so it always equals unscaledTime, rather than
		/// wall-clock seconds since startup as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return Engine.s_RealTime; } }
		public static float timeSinceLevelLoad { get { return Engine.s_TimeSinceLoad; } }
		public static int frameCount { get { return Engine.s_Frame; } }
		/// <summary>
		/// Stored and ignored: time always advances by FrameTime, whereas in Unity a nonzero value
		/// fixes each frame's step to 1/value.
		/// </summary>
		public static int captureFramerate { get; set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
		/// <summary>
		/// Always true in this stub, whereas Unity reports whether the scene is actually loaded.
		/// </summary>
		public bool isLoaded { get { return true; } }
		public bool IsValid() { return name != null; }
	}

	public static class SceneManager
	{
		public static int sceneCountInBuildSettings { get { return Engine.BuildOrder.Count; } }
		public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene, buildIndex = Engine.ActiveSceneIndex }; }
		public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName); }
		public static void LoadScene(int sceneBuildIndex) { var n = Engine.SceneName(sceneBuildIndex); if (n != null) Engine.RequestLoad(n); }
		/// <summary>
		/// The mode is ignored, so Additive also replaces the scene instead of adding to it as in
		/// Unity.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestLoad(sceneName); }
		/// <summary>
		/// The mode is ignored here too, so an additive load destroys the unkept root objects just
		/// as a single load does.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.RequestLoad(sceneName); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { var n = Engine.SceneName(sceneBuildIndex); return n != null ? Engine.RequestLoad(n) : new AsyncOperation(); }
	}
}
