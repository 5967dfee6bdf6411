// Stand-in for the Unity engine's Component, Behaviour, MonoBehaviour (coroutines) and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public Component GetComponent(Type t) { return go.GetComponent(t); }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public Component GetComponentInChildren(Type t) { return go.GetComponentInChildren(t); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(method, value, options); }
		public void SendMessage(string method, SendMessageOptions options) { go.SendMessage(method, null, options); }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;
		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (!awoken || !go.activeInHierarchy || !go.InScene) return;
				Messages.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object waitFor;
		internal Coroutine waiter;
		internal int steppedFrame = -1;
		internal bool done, steppedAtEof;
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			System.Reflection.MethodInfo m = Messages.Find(GetType(), methodName, value == null ? -1 : 1) ?? Messages.Find(GetType(), methodName, 0);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Engine.Start(this, (IEnumerator)r, methodName);
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines.Where(c => c.methodName == methodName)) c.done = true;
			coroutines.RemoveAll(c => c.done);
		}
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in coroutines.Where(c => c.routine == routine)) c.done = true;
			coroutines.RemoveAll(c => c.done);
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines) c.done = true;
			coroutines.Clear();
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type t)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(t, true);
			Serial.Fill(so);
			Messages.Send(so, "Awake");
			Messages.Send(so, "OnEnable");
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
