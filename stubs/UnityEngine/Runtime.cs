// Stand-in for the Unity engine: the frame loop (Engine.Frame), script messages, Invoke, coroutines, Time and
// scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The stand-in's own, host-facing frame step and scene access.</summary>
	public static class Engine
	{
		internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>Set by Application.Quit; the host then ends.</summary>
		public static bool quitRequested;

		internal static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static List<Action> later = new List<Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static bool sceneLoadPending;
		static GameObject mouseTarget;

		class Invocation
		{
			public MonoBehaviour owner;
			public string name;
			public double due;
			public int frame;
		}

		/// <summary>Scene root objects (not loaded prefab assets), in creation order.</summary>
		public static List<GameObject> Roots()
		{
			return scene.FindAll(g => g.transform.parent == null);
		}

		/// <summary>Runs the action during the next frame.</summary>
		public static void Later(Action action)
		{
			later.Add(action);
		}

		/// <summary>One frame of 1/60 s: Starts, mouse messages, FixedUpdate, Update, due invokes and coroutines,
		/// end-of-frame coroutines, Later actions, destroys, scene loads.</summary>
		public static void Frame()
		{
			Time.frames++;
			Time.now += Time.deltaTime;
			Input.Advance();
			RunStarts();
			MouseMessages();
			// FixedUpdate runs exactly once per frame here, unlike Unity, which calls it zero or
			// more times per frame on its own fixed time step.
			Broadcast("FixedUpdate");
			Broadcast("Update");
			foreach (Invocation inv in invokes.ToArray())
			{
				if (inv.owner.destroyed)
					invokes.Remove(inv);
				else if (inv.frame < Time.frames && Time.now >= inv.due - 1e-9 && invokes.Remove(inv))
					Send(inv.owner, inv.name, true);
			}
			RunCoroutines(false);
			RunCoroutines(true);
			List<Action> actions = later;
			later = new List<Action>();
			foreach (Action a in actions)
				Guard(a);
			while (pendingDestroy.Count > 0)
			{
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
			if (sceneLoadPending)
			{
				sceneLoadPending = false;
				foreach (GameObject root in Roots())
					if (!root.kept)
						DestroyNow(root);
			}
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static MethodInfo Find(Type type, string name)
		{
			if (!methods.TryGetValue((type, name), out MethodInfo m))
			{
				for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
					m = t.GetMethod(name, AnyInstance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[(type, name)] = m;
			}
			return m;
		}

		internal static void Call(object target, MethodInfo m, object[] args)
		{
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		/// <summary>Calls a message method (any access) if the script has it.</summary>
		internal static void Send(MonoBehaviour mb, string name, bool required = false)
		{
			MethodInfo m = Find(mb.GetType(), name);
			if (m != null)
				Call(mb, m, null);
			else if (required)
				Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
		}

		internal static void Awaken(Component c)
		{
			if (c.awoken || c.destroyed)
				return;
			c.awoken = true;
			if (c is MonoBehaviour mb)
			{
				pendingStart.Add(mb);
				Send(mb, "Awake");
			}
		}

		/// <summary>After SetActive or SetParent: wakes what became active, stops coroutines of what did not.</summary>
		internal static void HierarchyChanged(GameObject go)
		{
			if (go.asset)
				return;
			if (go.activeInHierarchy)
				Activate(go);
			else
				foreach (Coroutine c in coroutines)
					if (!c.owner.gameObject.activeInHierarchy)
						c.done = true;
		}

		internal static void Activate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (!c.destroyed && go.activeInHierarchy)
					Awaken(c);
			foreach (Transform child in go.transform.children.ToArray())
				if (!go.destroyed && child.gameObject.activeInHierarchy)
					Activate(child.gameObject);
		}

		static void RunStarts()
		{
			bool progress = true;
			while (progress)
			{
				progress = false;
				foreach (MonoBehaviour mb in pendingStart.ToArray())
				{
					if (mb.destroyed)
						pendingStart.Remove(mb);
					else if (mb.isActiveAndEnabled)
					{
						pendingStart.Remove(mb);
						mb.started = true;
						progress = true;
						Send(mb, "Start");
					}
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (GameObject go in scene.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb && mb.started && mb.enabled && !mb.destroyed && go.activeInHierarchy)
							Send(mb, message);
		}

		static void SendToObject(GameObject go, string message)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy)
					Send(mb, message);
		}

		/// <summary>On press, a ray from each active camera through the mouse against the active colliders: the
		/// nearest hit gets OnMouseDown, and the same object OnMouseUp on release.</summary>
		static void MouseMessages()
		{
			if (Input.GetMouseButtonDown(0))
			{
				mouseTarget = null;
				float best = float.PositiveInfinity;
				foreach (GameObject cam in scene.ToArray())
				{
					Camera camera = cam.GetComponent<Camera>();
					if (camera == null || !camera.isActiveAndEnabled)
						continue;
					Ray ray = camera.ScreenPointToRay(Input.mousePosition);
					foreach (GameObject go in scene.ToArray())
					{
						BoxCollider box = go.GetComponent<BoxCollider>();
						if (box != null && box.enabled && go.activeInHierarchy && box.Raycast(ray, out RaycastHit hit, float.PositiveInfinity) && hit.distance < best)
						{
							best = hit.distance;
							mouseTarget = go;
						}
					}
				}
				if (mouseTarget != null)
					SendToObject(mouseTarget, "OnMouseDown");
			}
			if (Input.GetMouseButtonUp(0) && mouseTarget != null)
			{
				GameObject target = mouseTarget;
				mouseTarget = null;
				SendToObject(target, "OnMouseUp");
			}
		}

		internal static void AddInvoke(MonoBehaviour mb, string name, float delay)
		{
			invokes.Add(new Invocation { owner = mb, name = name, due = Time.now + delay, frame = Time.frames });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string name)
		{
			invokes.RemoveAll(i => i.owner == mb && i.name == name);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = mb, routine = routine, name = name };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour mb, string name)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner == mb && c.name == name)
					c.done = true;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				c.done = true;
				return;
			}
			c.wait = c.routine.Current;
			c.frame = Time.frames;
			if (c.wait is WaitForSeconds w)
				c.resumeAt = Time.now + w.seconds;
		}

		/// <summary>A coroutine resumes in a later frame than it yielded in, except that WaitForEndOfFrame resumes
		/// at the end of the same frame.</summary>
		static void RunCoroutines(bool endOfFrame)
		{
			coroutines.RemoveAll(c => c.done || c.owner.destroyed);
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.owner.destroyed || (c.wait is WaitForEndOfFrame) != endOfFrame)
					continue;
				if (!endOfFrame)
				{
					if (c.frame >= Time.frames)
						continue;
					bool ready;
					switch (c.wait)
					{
						case WaitForSeconds w: ready = Time.now >= c.resumeAt - 1e-9; break;
						case AsyncOperation op: ready = op.isDone; break;
						case CustomYieldInstruction y: ready = !y.keepWaiting; break;
						default: ready = true; break;
					}
					if (!ready)
						continue;
				}
				Step(c);
			}
		}

		internal static void Destroy(Object o)
		{
			if (o != null && !pendingDestroy.Contains(o))
				pendingDestroy.Add(o);
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.transform.children)
				Collect(child.gameObject, all);
		}

		/// <summary>OnDestroy runs on every woken script of the hierarchy before it is removed.</summary>
		internal static void DestroyNow(Object o)
		{
			if (o == null)
				return;
			if (o is GameObject go)
			{
				List<GameObject> all = new List<GameObject>();
				Collect(go, all);
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
							Send(mb, "OnDestroy");
				if (go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
				go.transform.parentTransform = null;
				foreach (GameObject g in all)
				{
					g.destroyed = true;
					foreach (Component c in g.components)
						c.destroyed = true;
				}
				scene.RemoveAll(g => g.destroyed);
			}
			else if (o is Component comp && !(o is Transform))
			{
				if (comp is MonoBehaviour mb && mb.awoken)
					Send(mb, "OnDestroy");
				comp.gameObject.components.Remove(comp);
				comp.destroyed = true;
			}
			else if (!(o is Transform))
				o.destroyed = true;
		}

		internal static void LoadScene()
		{
			sceneLoadPending = true;
		}
	}

	public static class Time
	{
		internal static double now;
		internal static int frames;

		public static float time { get { return (float)now; } }
		/// <summary>
		/// deltaTime is a fixed 1/60 s in this stub, and the scaled and unscaled values are always
		/// equal, unlike Unity, where deltaTime is the measured length of the last frame and scales
		/// with timeScale.
		/// </summary>
		public static float deltaTime { get { return 1f / 60f; } }
		public static float unscaledTime { get { return (float)now; } }
		public static float unscaledDeltaTime { get { return 1f / 60f; } }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal object wait;
		internal double resumeAt;
		internal int frame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Every operation is done from the start in this stub, unlike Unity, where isDone stays
		/// false until the work finishes.
		/// </summary>
		public bool isDone { get; internal set; } = true;
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>There are no scene files: a load drops every root object not kept by DontDestroyOnLoad at the
	/// end of the frame.</summary>
	public static class SceneManager
	{
		/// <summary>
		/// The scene name is ignored and nothing is loaded, unlike Unity, which loads the named
		/// scene; here the call only drops, at the end of the frame, the root objects that
		/// DontDestroyOnLoad did not keep.
		/// </summary>
		public static void LoadScene(string sceneName) { Engine.LoadScene(); }
	}
}
