// Stands in for the Unity engine's player loop, which the stand-in has no scene or screen to run: a host
// (the Player example, a test) calls EngineLoop.RunFrames / RunUntil. Each frame advances Time, calls Start
// before a behaviour's first Update, then Update, Invoke timers, coroutines, LateUpdate, the end-of-frame
// coroutines, and destroys what Destroy named. Awake/OnEnable/OnDisable/OnDestroy are called here too, by
// reflection on the behaviours' own (public or private) methods, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> s_Scene = new List<GameObject>();
		internal static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<Timer> s_Invokes = new List<Timer>();
		internal static readonly Stopwatch s_Clock = Stopwatch.StartNew();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		static float s_FixedAccumulator;

		internal class Timer { public MonoBehaviour owner; public string method; public float at, repeat; }

		/// <summary>Real seconds a frame lasts at least (the loop sleeps the rest); 0 runs frames back to back.</summary>
		public static float FrameSeconds = 1f / 60f;
		/// <summary>True once Application.Quit was called.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Runs n frames.</summary>
		public static void RunFrames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Frame(); }

		/// <summary>Runs frames until done() is true (checked before each frame) or maxFrames ran; returns done().</summary>
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !QuitRequested; i++)
			{
				if (done()) return true;
				Frame();
			}
			return done();
		}

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			float start = Time.realtimeSinceStartup;
			Time.BeginFrame();
			var behaviours = Behaviours();
			foreach (var b in behaviours) if (Runs(b) && !b.m_Started) { b.m_Started = true; StartCoroutineIfAny(b, Call(b, "Start")); }
			s_FixedAccumulator += Time.deltaTime;
			for (int step = 0; step < 3 && s_FixedAccumulator >= Time.fixedDeltaTime; step++)
			{
				s_FixedAccumulator -= Time.fixedDeltaTime;
				foreach (var b in behaviours) if (Runs(b) && b.m_Started) Call(b, "FixedUpdate");
			}
			if (s_FixedAccumulator > Time.fixedDeltaTime) s_FixedAccumulator = 0f;
			foreach (var b in behaviours) if (Runs(b) && b.m_Started) Call(b, "Update");
			RunTimers();
			StepCoroutines(false);
			foreach (var b in behaviours) if (Runs(b) && b.m_Started) Call(b, "LateUpdate");
			StepCoroutines(true);
			DestroyPending();
			float rest = FrameSeconds - (Time.realtimeSinceStartup - start);
			if (rest > 0f) Thread.Sleep(TimeSpan.FromSeconds(rest));
		}

		static MonoBehaviour[] Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in s_Scene) foreach (var c in go.m_Components) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list.ToArray();
		}

		static bool Runs(MonoBehaviour b) { return !b.m_Destroyed && b.enabled && b.m_GameObject.InScene && b.m_GameObject.activeInHierarchy; }

		static void RunTimers()
		{
			foreach (var t in s_Invokes.ToArray())
			{
				if (t.owner == null) { s_Invokes.Remove(t); continue; }
				if (Time.time < t.at || !t.owner.gameObject.activeInHierarchy) continue;
				if (t.repeat > 0f) t.at += t.repeat; else s_Invokes.Remove(t);
				Invoke(t.owner, t.method, null);
			}
		}

		// Awake (once) and OnEnable for a component whose GameObject is active in the scene.
		internal static void Wake(Component c)
		{
			var b = c as Behaviour;
			if (b == null || c.m_Destroyed) return;
			if (!b.m_Awoken) { b.m_Awoken = true; Call(b, "Awake"); }
			if (b.enabled && !c.m_Destroyed && c.m_GameObject.activeInHierarchy) Call(b, "OnEnable");
		}

		// After a change of active state or parent: OnEnable/Awake or OnDisable where activeInHierarchy changed.
		internal static void ActiveChanged(GameObject[] subtree, bool[] before)
		{
			for (int i = 0; i < subtree.Length; i++)
			{
				var go = subtree[i];
				bool now = go.activeInHierarchy;
				if (now == before[i] || !go.InScene) continue;
				foreach (var c in go.m_Components.ToArray())
				{
					if (now) { Wake(c); continue; }
					var b = c as Behaviour;
					if (b != null && b.m_Awoken && b.enabled) Call(b, "OnDisable");
					if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, co => true);
				}
			}
		}

		static void DestroyPending()
		{
			foreach (var pair in s_PendingDestroy.ToArray())
				if (pair.Value <= Time.time) { s_PendingDestroy.Remove(pair); DestroyNow(pair.Key); }
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed) return;
			var go = obj as GameObject;
			if (go != null)
			{
				foreach (var child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
				foreach (var c in go.m_Components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				go.transform.SetParent(null, false);
				s_Scene.Remove(go);
				go.transform.m_Destroyed = true;
				go.m_Destroyed = true;
				return;
			}
			var comp = obj as Component;
			if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			var b = obj as Behaviour;
			if (b != null && b.m_Awoken && comp.m_GameObject.InScene)
			{
				if (b.enabled && comp.m_GameObject.activeInHierarchy) Call(b, "OnDisable");
				Call(b, "OnDestroy");
			}
			if (obj is MonoBehaviour)
			{
				StopCoroutines((MonoBehaviour)obj, co => true);
				s_Invokes.RemoveAll(t => t.owner == obj);
			}
			if (comp != null) comp.m_GameObject.m_Components.Remove(comp);
			obj.m_Destroyed = true;
		}

		// Calls a parameterless engine message (Awake, Start, Update, ...) if the behaviour's class has it.
		internal static object Call(Behaviour b, string message) { return CallMessage(b, message); }
		internal static object CallMessage(Object target, string message)
		{
			var m = Find(target.GetType(), message, 0);
			return m == null ? null : Run(target, m, null);
		}

		// Calls a method by name with no argument or the one given (Invoke, StartCoroutine(string), SendMessage).
		internal static object Invoke(MonoBehaviour b, string methodName, object value)
		{
			var m = Find(b.GetType(), methodName, value == null ? 0 : 1) ?? Find(b.GetType(), methodName, value == null ? 1 : 0);
			if (m == null) { Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + methodName + " couldn't be called."); return null; }
			return Run(b, m, m.GetParameters().Length == 0 ? null : new[] { value });
		}

		internal static bool Send(MonoBehaviour b, string methodName, object value)
		{
			var m = Find(b.GetType(), methodName, value == null ? 0 : 1) ?? Find(b.GetType(), methodName, value == null ? 1 : 0);
			if (m == null) return false;
			StartCoroutineIfAny(b, Run(b, m, m.GetParameters().Length == 0 ? null : new[] { value }));
			return true;
		}

		/// <summary>Sends an application message (OnApplicationPause(bool), OnApplicationFocus(bool), OnApplicationQuit) to every behaviour.</summary>
		public static void SendToAll(string message, object value = null)
		{
			foreach (var b in Behaviours()) if (Runs(b)) Send(b, message, value);
		}

		static MethodInfo Find(Type type, string name, int parameters)
		{
			var key = type.FullName + ":" + name + ":" + parameters;
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found)) return found;
			for (var t = type; t != null && t.Assembly != typeof(Object).Assembly && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.ContainsGenericParameters);
			return s_Methods[key] = found;
		}

		static object Run(Object b, MethodInfo m, object[] args)
		{
			try { return m.Invoke(b, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		static void StartCoroutineIfAny(MonoBehaviour b, object result)
		{
			var routine = result as IEnumerator;
			if (routine != null && !b.m_Destroyed) StartCoroutine(b, routine, null);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.m_GameObject.InScene && !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		// As the engine does, a coroutine that yielded one stopped here waits on for good: only one that runs to its end
		// lets those waiting on it go on.
		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (var co in s_Coroutines.ToArray())
				if (co.m_Owner == owner && which(co)) { Finish(co); co.m_Waiters.ForEach(waiter => waiter.m_Ready = () => false); }
		}

		static void Finish(Coroutine co) { co.m_Done = true; co.m_Stack.Clear(); s_Coroutines.Remove(co); }

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (var co in s_Coroutines.ToArray())
			{
				if (co.m_Done || co.m_EndOfFrame != endOfFrame) continue;
				if (co.m_Owner.m_Destroyed) { Finish(co); continue; }
				if (co.m_Ready == null ? co.m_Frame < Time.frameCount : co.m_Ready()) Step(co);
			}
		}

		// Runs a coroutine to its next yield and records what it waits for.
		static void Step(Coroutine co)
		{
			co.m_Ready = null;
			co.m_EndOfFrame = false;
			co.m_Frame = Time.frameCount;
			while (co.m_Stack.Count > 0)
			{
				var top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(co); return; }
				if (co.m_Done) return;
				if (!more) { co.m_Stack.Pop(); continue; }
				var current = top.Current;
				var custom = current as CustomYieldInstruction;
				if (custom != null) { co.m_Ready = () => !custom.keepWaiting; return; }
				if (current is IEnumerator) { co.m_Stack.Push((IEnumerator)current); continue; }
				var other = current as Coroutine;
				// As the engine does, a coroutine that yields one already finished comes back on a later frame.
				if (other != null) { if (!other.m_Done) { co.m_Ready = () => other.m_Done; other.m_Waiters.Add(co); } return; }
				if (current is WaitForEndOfFrame) { co.m_EndOfFrame = true; co.m_Ready = () => true; return; }
				var seconds = current as WaitForSeconds;
				if (seconds != null) { float at = Time.time + seconds.m_Seconds; co.m_Ready = () => Time.time >= at; return; }
				var operation = current as AsyncOperation;
				if (operation != null) { co.m_Ready = () => operation.isDone; return; }
				return;
			}
			Finish(co);
			// As the engine does, a coroutine waiting on this one goes on in the same frame, before anything it started
			// to destroy (at the end of the frame) is gone.
			foreach (var waiter in co.m_Waiters)
				if (!waiter.m_Done && !waiter.m_Owner.m_Destroyed && waiter.m_Ready != null && waiter.m_Ready()) Step(waiter);
		}
	}
}
