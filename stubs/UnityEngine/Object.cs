// Stand-in for the Unity engine's Object: names, null-on-destroy, Instantiate (deep field copy with remapping), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal string objName = "";
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }
		/// <summary>
		/// Only the type's short name is used, without its namespace. Unity prints the full name,
		/// for example UnityEngine.Transform for engine types.
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null); }

		public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.destroyQueue.Add(obj); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		static IEnumerable<Object> SceneObjects(Type type)
		{
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray())
					if (type.IsInstanceOfType(c)) yield return c;
			}
		}
		public static Object FindObjectOfType(Type type) { return SceneObjects(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = SceneObjects(type).ToList();
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
	}

	// Unity's serialisation rules, used to fill new objects and to copy them in Instantiate.
	internal static class Serial
	{
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		public static FieldInfo[] Fields(Type t)
		{
			lock (cache)
			{
				if (cache.TryGetValue(t, out FieldInfo[] fs)) return fs;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type b = t; b != null && b != typeof(object) && b != typeof(Component) && b != typeof(Object); b = b.BaseType)
				{
					if (b == typeof(Behaviour) || b == typeof(MonoBehaviour) || b == typeof(ScriptableObject)) break;
					foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
							list.Add(f);
				}
				return cache[t] = list.ToArray();
			}
		}

		public static bool IsUserClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null;
		}

		// Serialized strings, arrays, lists and [Serializable] classes are never null.
		public static void Fill(object o, int depth = 0)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in Fields(o.GetType()))
			{
				if (f.GetValue(o) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(o, "");
				else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
				else if (IsUserClass(t)) { object v = Activator.CreateInstance(t); Fill(v, depth + 1); f.SetValue(o, v); }
			}
		}

		public static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, depth));
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType || depth > 10) return v;
			if (v is Object uo) return map != null && map.TryGetValue(uo, out Object m) ? m : uo;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(Copy(e, map, depth + 1));
				return n;
			}
			if (IsUserClass(t)) { object n = Activator.CreateInstance(t); CopyFields(v, n, map, depth + 1); return n; }
			// Fields of other reference types, such as a dictionary, end up shared by reference
			// between the original and the clone here. Unity's Instantiate does not carry such
			// types over, so its clone keeps the field's initial value.
			return v;
		}
	}

	internal static class Cloner
	{
		public static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				Serial.CopyFields(original, copy, null);
				copy.objName = original.objName + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<(Component, Component)> pairs = new List<(Component, Component)>();
			GameObject root = Build(srcGo, null, map, pairs);
			root.objName = srcGo.objName + "(Clone)";
			root.transform.localPosition = pos ?? srcGo.transform.position;
			root.transform.localRotation = rot ?? srcGo.transform.rotation;
			foreach ((Component src, Component dst) in pairs)
			{
				Serial.CopyFields(src, dst, map);
				if (src is Behaviour sb) ((Behaviour)dst).enabledFlag = sb.enabledFlag;
			}
			Engine.Activate(root);
			return map[original];
		}

		static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			GameObject go = new GameObject(src.objName, true);
			go.tag = src.tag; go.layer = src.layer; go.activeFlag = src.activeFlag;
			map[src] = go;
			Transform st = src.transform, t = go.transform;
			map[st] = t;
			t.SetParentRaw(parent);
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component n = go.AttachRaw(c.GetType());
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in st.children.ToArray()) Build(child.gameObject, t, map, pairs);
			return go;
		}
	}
}
