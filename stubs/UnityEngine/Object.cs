// Stand-in for the engine's UnityEngine.Object: names, destroyed-is-null, Instantiate (deep copy), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string m_Name = "";
		internal bool m_Destroyed;
		static int s_NextId = 1;
		readonly int m_Id = s_NextId++;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return m_Id; }
		/// <summary>
		/// Uses the short type name, giving "Cube (GameObject)"; Unity prints the full name, "Cube
		/// (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override int GetHashCode() { return m_Id; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// Destroy happens at the end of the frame; DestroyImmediate now.
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0f) Engine.Delay(t, () => Engine.Destroy(obj));
			else Engine.PendingDestroy.Add(obj);
		}
		public static void DestroyImmediate(Object obj) { Engine.Destroy(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored and the object is destroyed either way; Unity refuses
		/// to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.Destroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root of whatever hierarchy the target belongs to; Unity acts only on a
			// root GameObject and warns for any other.
			if (go != null) go.transform.root.gameObject.m_KeepOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) list.Add(go);
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) list.Add(c);
			}
			return list.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Clone(original, go => go.transform.SetParent(parent, worldPositionStays));
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, go => { go.transform.position = position; go.transform.rotation = rotation; });
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Clone(original, go => { go.transform.SetParent(parent, false); go.transform.position = position; go.transform.rotation = rotation; });
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate<Object>(original, position, rotation); }

		// Copies a GameObject tree with its components (or a plain asset), re-pointing references inside the copy.
		static Object Clone(Object original, Action<GameObject> place)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null)
			{
				var copy = (Object)Copier.ShallowAsset(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject dstRoot;
			using (Engine.Loading())
			{
				dstRoot = Copier.CopyTree(srcRoot, null, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component sc && !(sc is Transform)) Copier.CopyFields(sc, (Component)pair.Value, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Transform st) Copier.CopyTransform(st, (Transform)pair.Value);
				dstRoot.name = srcRoot.name + "(Clone)";
				dstRoot.transform.SetParent(null, false);
				place?.Invoke(dstRoot);
			}
			return (Object)map[original];
		}
	}

	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	// Field copying for Instantiate: serialized fields are copied, Objects inside the copied tree are re-pointed.
	static class Copier
	{
		internal static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var dst = new GameObject(src.name);
			dst.m_Active = src.m_Active;
			dst.tag = src.tag;
			dst.layer = src.layer;
			map[src] = dst;
			if (src.transform is RectTransform && !(dst.transform is RectTransform)) dst.ReplaceTransform(new RectTransform());
			map[src.transform] = dst.transform;
			if (parent != null) dst.transform.SetParent(parent, false);
			foreach (Component c in src.m_Components)
			{
				if (c is Transform) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				dst.Attach(nc);
				Engine.ComponentAdded(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.m_Children.ToList())
				CopyTree(child.gameObject, dst.transform, map);
			return dst;
		}

		internal static void CopyTransform(Transform s, Transform d)
		{
			d.m_LocalPosition = s.m_LocalPosition; d.m_LocalRotation = s.m_LocalRotation; d.m_LocalScale = s.m_LocalScale;
			if (s is RectTransform && d is RectTransform) CopyFields(s, d, new Dictionary<object, object>());
		}

		static IEnumerable<FieldInfo> Fields(Type t, Type stop)
		{
			for (; t != null && t != stop; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		// The engine's own bookkeeping (identity, owner, hierarchy, lifecycle) is not copied.
		static readonly Type[] s_Internal = { typeof(Object), typeof(Component), typeof(MonoBehaviour), typeof(Transform) };

		static bool Serialized(FieldInfo f)
		{
			if (f.IsNotSerialized || f.IsInitOnly || Array.IndexOf(s_Internal, f.DeclaringType) >= 0) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.DeclaringType.Assembly == typeof(Object).Assembly;
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in Fields(src.GetType(), typeof(Object)))
				if (Serialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, f.FieldType));
		}

		static object CopyValue(object v, Dictionary<object, object> map, Type declared)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && t.Namespace == "UnityEngine") return v;
			// A plain object met twice gets one shared copy through the map; Unity's serializer,
			// without SerializeReference, makes a separate copy each time.
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array arr)
			{
				var na = Array.CreateInstance(t.GetElementType(), arr.Length);
				map[v] = na;
				for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, t.GetElementType()), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (var e in (IList)v) nl.Add(CopyValue(e, map, null));
				return nl;
			}
			// Anything marked serializable is copied field by field, so a Dictionary, which Unity
			// does not serialize, arrives filled in the clone here.
			if (t.IsSerializable || t.IsValueType)
			{
				var n = t.IsValueType ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				if (!t.IsValueType) map[v] = n;
				foreach (var f in Fields(t, null)) if (!f.IsNotSerialized && !f.IsStatic) f.SetValue(n, CopyValue(f.GetValue(v), map, f.FieldType));
				return n;
			}
			return v;
		}

		internal static object ShallowAsset(Object src)
		{
			var t = src.GetType();
			var n = Activator.CreateInstance(t, true);
			foreach (var f in Fields(t, null)) if (!f.IsStatic && f.Name != "m_Id" && !f.IsInitOnly) f.SetValue(n, CopyValue(f.GetValue(src), new Dictionary<object, object>(), f.FieldType));
			return n;
		}
	}
}
