// Stand-in for the Unity engine's GameObject: components, activation, Find, tags, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeFlag = true, keepOnLoad, asset;
		Transform trans;

		/// <summary>
		/// Any string can be stored as the tag here. Unity's tag setter throws for a tag that is
		/// not defined in the project.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool register)
		{
			objName = name;
			trans = (Transform)AttachRaw(typeof(Transform));
			if (register) Engine.allObjects.Add(this);
		}

		public Transform transform { get { return trans; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy { get { return activeFlag && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		internal bool InScene { get { return !destroyed && !trans.root.gameObject.asset; } }

		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			bool was = activeInHierarchy;
			activeFlag = value;
			if (!InScene) return;
			if (!was && activeInHierarchy) Engine.Activate(this);
			else if (was && !activeInHierarchy) Engine.Deactivate(this);
		}

		internal Component AttachRaw(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			c.objName = objName;
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type t)
		{
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { r.m_Type0, r.m_Type1 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			Component c = AttachRaw(t);
			Serial.Fill(c);
			if (InScene && activeInHierarchy) Engine.Wake(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type t) { return components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public Component GetComponentInChildren(Type t)
		{
			if (!activeInHierarchy) return null;
			Component c = GetComponent(t);
			if (c != null) return c;
			foreach (Transform child in trans.children)
				if ((c = child.gameObject.GetComponentInChildren(t)) != null) return c;
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}
		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents<T>());
			foreach (Transform child in trans.children) child.gameObject.Collect(list, includeInactive);
		}

		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.objName != path[0] || !go.activeInHierarchy || (name.StartsWith("/") && go.trans.parent != null)) continue;
				Transform t = go.trans;
				for (int i = 1; i < path.Length && t != null; i++) t = t.Find(path[i]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// Tags are matched as plain strings, so a tag that is not defined gives null in this
			// stub, unlike Unity, which throws.
			return Engine.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in components.ToArray())
				{
					if (c.destroyed || !(c is MonoBehaviour mb)) continue;
					// As in Unity, a method without parameters also takes the message (the value is dropped).
					MethodInfo m = Messages.Find(c.GetType(), method, value == null ? -1 : 1) ?? Messages.Find(c.GetType(), method, 0);
					if (m == null) continue;
					received = true;
					Messages.Invoke(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
				}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
	}
}
