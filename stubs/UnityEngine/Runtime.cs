// Stand-in for the Unity engine's player loop: messages, coroutines, frames and time.
// Host/test-facing: Engine.RunFrame(), RunFrames(n), RunUntil(done, maxFrames), Reset(), Pause(bool), Played, Prefab(name) (a root kept out of the
// scene: no messages, not found; build its children under it before adding components), SceneBuilder, OnOpenURL, OnQuit;
// Resources.Register(name, asset); PlayerPrefs.SetFile(path); Input.SetMouse(screenPos, held), Input.PressKey(key).
// Wire scene objects' fields before they wake: build them inactive (or as a Prefab and Instantiate it), then SetActive(true).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> allObjects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();

		public static Action<int> SceneBuilder;
		public static Action<string> OnOpenURL;
		public static Action OnQuit;
		// Host: a development build of the player (Debug.isDebugBuild); a release build by default.
		public static bool DevelopmentBuild;
		// What played ("sound NAME", "animation NAME", "particles NAME"), for the host to print.
		public static readonly List<string> Played = new List<string>();

		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name, false);
			go.asset = true;
			return go;
		}

		// Host: the app goes to the background (true) or comes back (false), as Android sends it.
		public static void Pause(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
			Broadcast("OnApplicationFocus", !paused);
		}

		internal static IEnumerable<GameObject> SceneObjects() { return allObjects.Where(g => g.InScene).ToArray(); }
		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray()).ToArray();
		}
		static bool Live(MonoBehaviour b) { return !b.destroyed && b.go.InScene && b.go.activeInHierarchy; }

		/// <summary>
		/// FixedUpdate is never sent here, though Unity calls it on its fixed timestep; coroutines
		/// waiting on WaitForFixedUpdate still resume once per frame, before Update.
		/// </summary>
		public static void RunFrame()
		{
			Input.BeginFrame();
			foreach (AsyncOperation op in pendingLoads.ToArray()) { pendingLoads.Remove(op); LoadScene(op); }
			foreach (MonoBehaviour b in Behaviours())
				if (Live(b) && b.enabled && !b.started) { b.started = true; Messages.Send(b, "Start"); }
			Step(typeof(WaitForFixedUpdate));
			foreach (MonoBehaviour b in Behaviours()) if (Live(b) && b.enabled && b.started) Messages.Send(b, "Update");
			Step(null);
			foreach (MonoBehaviour b in Behaviours()) if (Live(b) && b.enabled && b.started) Messages.Send(b, "LateUpdate");
			Event.current = new Event();
			foreach (MonoBehaviour b in Behaviours()) if (Live(b) && b.enabled && b.started) Messages.Send(b, "OnGUI");
			Step(typeof(WaitForEndOfFrame));
			while (destroyQueue.Count > 0)
			{
				Object[] doomed = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in doomed) DestroyNow(o);
			}
			Time.frameCount++;
			Time.real += Time.step;
			Time.scaled += Time.step * Time.timeScale;
			Time.realtimeSinceStartup = (float)Time.real;
			Time.deltaTime = Time.step * Time.timeScale;
			Time.time = (float)Time.scaled;
		}
		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++) { if (done()) return true; RunFrame(); }
			return done();
		}

		public static void Reset()
		{
			foreach (GameObject g in allObjects.ToArray()) if (g.transform.parent == null) DestroyNow(g);
			allObjects.Clear(); destroyQueue.Clear(); pendingLoads.Clear();
			Resources.registry.Clear(); Played.Clear(); GUI.Forget();
			Time.time = Time.realtimeSinceStartup = 0; Time.real = Time.scaled = 0; Time.frameCount = 0; Time.timeScale = 1; Time.deltaTime = Time.step;
			Input.Clear();
		}

		static void LoadScene(AsyncOperation op)
		{
			foreach (GameObject g in SceneObjects().ToArray())
				if (g.transform.parent == null && !g.keepOnLoad) DestroyNow(g);
			SceneBuilder?.Invoke(op.level);
			op.isDone = true;
		}

		// Awake (then OnEnable) every component of an object that has just become active in the scene.
		internal static void Activate(GameObject go)
		{
			if (!go.InScene || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed) continue;
				if (!c.awoken) Wake(c);
				else if (c is Behaviour b && b.enabled) Messages.Send(c, "OnEnable");
			}
			foreach (Transform t in go.transform.children.ToArray()) Activate(t.gameObject);
		}
		internal static void Wake(Component c)
		{
			c.awoken = true;
			Messages.Send(c, "Awake");
			if (!c.destroyed && (!(c is Behaviour b) || b.enabled)) Messages.Send(c, "OnEnable");
		}
		internal static void Deactivate(GameObject go)
		{
			foreach (Transform t in go.transform.children.ToArray()) if (t.gameObject.activeFlag) Deactivate(t.gameObject);
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
				if (c.awoken && c is Behaviour b && b.enabled) Messages.Send(c, "OnDisable");
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
				bool live = go.InScene && go.activeInHierarchy;
				foreach (Component c in go.components.ToArray()) DestroyComponent(c, live);
				go.transform.SetParentRaw(null);
				allObjects.Remove(go);
			}
			else if (obj is Component c) { DestroyComponent(c, c.go.InScene && c.go.activeInHierarchy); c.go.components.Remove(c); }
			obj.destroyed = true;
		}
		static void DestroyComponent(Component c, bool live)
		{
			if (c is MonoBehaviour mb) mb.StopAllCoroutines();
			if (live && c.awoken && c is Behaviour b && b.enabled) Messages.Send(c, "OnDisable");
			if (c.awoken) Messages.Send(c, "OnDestroy");
			c.destroyed = true;
		}

		// Application messages to every live behaviour (OnApplicationPause/Focus/Quit).
		internal static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour b in Behaviours()) if (Live(b)) Messages.Send(b, message, args);
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = name };
			if (routine == null || !Live(owner))
			{
				if (routine != null) Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				c.done = true;
				return c;
			}
			owner.coroutines.Add(c);
			Advance(c);
			return c;
		}

		// Runs a coroutine to its next yield and records what it waits for.
		static void Advance(Coroutine c, bool eof = false)
		{
			c.steppedFrame = Time.frameCount;
			c.steppedAtEof = eof;
			c.waitFor = null;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (c.done) return;
			if (!more)
			{
				c.done = true; c.owner.coroutines.Remove(c);
				if (c.waiter != null && !c.waiter.done && c.waiter.waitFor == c && Live(c.waiter.owner)) Advance(c.waiter, eof);
				return;
			}
			object y = c.routine.Current;
			if (y is IEnumerator nested) y = Start(c.owner, nested, null);
			if (y is Coroutine inner) inner.waiter = c;
			if (y is WaitForSeconds w) w.until = Time.time + w.seconds;
			c.waitFor = y;
		}

		// Resumes the coroutines whose wait is over; phase is WaitForFixedUpdate, WaitForEndOfFrame or null (after Update).
		static void Step(Type phase)
		{
			foreach (MonoBehaviour b in Behaviours())
				foreach (Coroutine c in b.coroutines.ToArray())
				{
					bool eof = phase == typeof(WaitForEndOfFrame);
					if (c.done || !Live(b) || (c.steppedFrame == Time.frameCount && (!eof || c.steppedAtEof))) continue;
					object w = c.waitFor;
					bool ready = phase != null ? w != null && w.GetType() == phase
						: w is WaitForSeconds s ? Time.time >= s.until
						: w is Coroutine inner ? inner.done
						: w is AsyncOperation op ? op.isDone
						: w is WWW www ? www.isDone
						: !(w is WaitForEndOfFrame) && !(w is WaitForFixedUpdate);
					if (ready) Advance(c, eof);
				}
		}
	}

	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		// args: 0 or 1 parameters, or -1 for either.
		public static MethodInfo Find(Type type, string name, int args)
		{
			if (cache.TryGetValue((type, name, args), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && (args < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == args))
					.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
			return cache[(type, name, args)] = found;
		}

		public static void Send(Object target, string name, params object[] args)
		{
			MethodInfo m = Find(target.GetType(), name, args.Length);
			if (m != null) Invoke(target, m, args.Length == 0 ? null : args);
		}

		public static void Invoke(Object target, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(target, args);
				if (r is IEnumerator e && target is MonoBehaviour mb) Engine.Start(mb, e, null);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}

	public static class Time
	{
		/// <summary>
		/// Each frame advances time by this fixed 1/30 s (times timeScale for time and deltaTime),
		/// and realtimeSinceStartup follows it too; Unity measures real elapsed time.
		/// </summary>
		internal const float step = 1f / 30f;
		public static float deltaTime = step, time, realtimeSinceStartup, timeScale = 1, fixedDeltaTime = 0.02f;
		public static int frameCount;
		internal static double real, scaled;
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds, until;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction
	{
		internal int level;
		public bool isDone { get; internal set; }
		/// <summary>
		/// Jumps straight from 0 to 1 here; Unity reports intermediate progress while a scene
		/// loads.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}
}
