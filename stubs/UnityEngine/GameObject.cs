// Stand-in for the engine's UnityEngine.GameObject and Component: active state, tag, layer, components, Find, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed partial class GameObject : Object
	{
		internal bool m_Active = true;
		internal bool m_KeepOnLoad;
		internal bool m_Asset;
		internal readonly List<Component> m_Components = new List<Component>();
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Asset = Engine.MakingPrefab;
			Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			Engine.Register(this);
			foreach (var t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted here and CompareTag only compares text, whereas Unity rejects
		/// tags not defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy { get { return m_Active && !m_Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool isStatic { get; set; }
		/// <summary>
		/// Always the active scene in this stub, even for kept objects or prefabs, while Unity
		/// gives the scene the object belongs to.
		/// </summary>
		public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }
		public bool CompareTag(string t) { return tag == t; }

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			if (c is Transform t) m_Transform = t;
			m_Components.Add(c);
			if (c is MonoBehaviour) Engine.BehaviourAdded();
		}

		internal void ReplaceTransform(Transform t)
		{
			var old = m_Transform;
			m_Components.Remove(old);
			Attach(t);
			m_Components.Remove(t); m_Components.Insert(0, t);
			t.m_LocalPosition = old.m_LocalPosition; t.m_LocalRotation = old.m_LocalRotation; t.m_LocalScale = old.m_LocalScale;
			if (old.parent != null) { int i = old.parent.m_Children.IndexOf(old); old.parent.m_Children[i] = t; t.m_Parent = old.parent; }
			foreach (var ch in old.m_Children) { ch.m_Parent = t; t.m_Children.Add(ch); }
			old.m_Children.Clear();
		}

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			bool was = activeInHierarchy;
			m_Active = value;
			if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
		}

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform)) { if (!(transform is RectTransform)) ReplaceTransform(new RectTransform()); return transform; }
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return m_Components.FirstOrDefault(c => c.GetType().Name == type && !c.m_Destroyed); }
		public Component[] GetComponents(Type type) { return m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray(); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return GetComponentsInChildren(type, includeInactive).FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(this, type, includeInactive, list);
			return list.ToArray();
		}
		// From this object down, skipping children switched off themselves; this object's own state does not count
		// (the game looks into its hidden popup and hidden encyclopedia rows).
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			list.AddRange(go.GetComponents(type));
			foreach (var ch in go.transform.m_Children.ToList()) if (includeInactive || ch.gameObject.m_Active) Collect(ch.gameObject, type, includeInactive, list);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component GetComponentInParent(Type type)
		{
			for (var t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent(type); if (c != null) return c; }
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		/// <summary>
		/// Delivers whether or not this object is active, whereas Unity does not send messages to
		/// inactive objects.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in m_Components.ToList())
				if (c is MonoBehaviour mb && !mb.m_Destroyed) received |= Engine.CallMessage(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		/// <summary>
		/// The options are ignored, so no error is logged when nothing receives the message,
		/// whereas Unity logs one with RequireReceiver.
		/// </summary>
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (var c in GetComponentsInChildren<MonoBehaviour>())
				Engine.CallMessage(c, methodName, value);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				string[] parts = name.TrimStart('/').Split('/');
				foreach (var root in Engine.LiveObjects().Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]))
				{
					var t = root.transform.Find(string.Join("/", parts.Skip(1)));
					if (parts.Length == 1) return root;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindWithTag(string tag) { return Engine.LiveObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public bool CompareTag(string t) { return m_GameObject.tag == t; }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentInChildren(type, includeInactive); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
		public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; Engine.EnabledChanged(this, value); }
		}
		public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
	}
}
