// Stand-in for the Unity engine's player loop (no Unity type of this name; the host that the
// start and the tests drive). EngineHost.RunFrames(n) runs n frames: pending scene load, Start for
// new behaviours, FixedUpdate steps (fixed time step, physics hook), Update, Invoke timers,
// coroutines, LateUpdate, end-of-frame coroutines, then pending destroys. Lifecycle methods are found
// by name on the class hierarchy, whatever their access, as the engine does. EngineHost.Reset()
// destroys everything and clears the engine's static state so a test starts from a fresh world.
using System;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class EngineHost
	{
		// ---- settings for the start and the tests ----
		/// <summary>Length of one frame in seconds (unscaled). Time.deltaTime = this * Time.timeScale.</summary>
		public static float FrameDeltaTime = 1f / 60f;
		/// <summary>When true, an exception thrown by a lifecycle method, Invoke or coroutine is rethrown
		/// out of RunFrames; when false (the engine's way) it is logged and the frame goes on.</summary>
		public static bool RethrowExceptions;
		/// <summary>Exceptions caught from project code while running frames (the engine logs them).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>Called once per fixed step after FixedUpdate (the 2D physics stand-in hooks its step here).</summary>
		public static event Action PhysicsStep;
		/// <summary>Called once per frame after Update (the animator stand-in fires clip events here).</summary>
		public static event Action AnimationStep;
		/// <summary>Called after Reset() so other stand-ins can clear their static state.</summary>
		public static event Action ResetStaticState;
		/// <summary>True once Application.Quit() was called.</summary>
		public static bool QuitRequested { get; internal set; }

		// ---- world ----
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_TimedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Object> s_PendingDestroys = new List<Object>();
		static int s_DeadObjects, s_DeadBehaviours;
		static int s_BuildingTemplate;
		internal static GameObject s_PendingOwner;
		static float s_FixedAccumulator;
		static long s_FixedSteps;
		static bool s_InFrame;

		class InvokeEntry
		{
			public MonoBehaviour target;
			public string method;
			public float time;
			public float repeat;
			public bool removed;
		}

		const int WaitNextFrame = 0, WaitTime = 1, WaitFixed = 2, WaitEndOfFrame = 3, WaitCoroutine = 4, WaitAsync = 5;

		// ======================================================================
		// Frame loop
		// ======================================================================
		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) RunFrame();
		}

		/// <summary>Runs frames until the condition holds or maxFrames have run; returns whether it holds.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				RunFrame();
			}
			return condition();
		}

		static void RunFrame()
		{
			s_InFrame = true;
			try
			{
				Time.s_FrameCount++;
				Input.BeginFrame();
				SceneManager.ProcessPendingLoad();

				float unscaled = FrameDeltaTime;
				// Every frame lasts exactly FrameDeltaTime and deltaTime is never clamped, unlike
				// Unity, which measures the real time elapsed and limits deltaTime by
				// Time.maximumDeltaTime; with the default 1/60 s and timeScale 1, Time.time
				// reaches about 1 s after 60 frames.
				float dt = unscaled * Time.timeScale;
				Time.s_UnscaledDeltaTime = unscaled;
				Time.s_UnscaledTime += unscaled;
				// realtimeSinceStartup advances by the simulated frame length, not by the wall
				// clock as in Unity, so WaitForSecondsRealtime counts simulated frames: a 0.5 s
				// wait at 1/60 s per frame ends after about 30 frames, however slowly they
				// actually run.
				Time.s_RealtimeSinceStartup += unscaled;
				Time.s_DeltaTime = dt;
				Time.s_Time += dt;

				CallStarts();

				// Fixed steps at Time.fixedDeltaTime, as many as the scaled frame time holds.
				s_FixedAccumulator += dt;
				int steps = 0;
				float fdt = Time.fixedDeltaTime;
				while (fdt > 0f && s_FixedAccumulator >= fdt - 1e-6f && steps < 10)
				{
					s_FixedAccumulator -= fdt;
					steps++;
					Time.s_InFixedTimeStep = true;
					Time.s_DeltaTime = fdt;
					Time.s_FixedTime += fdt;
					CallAll("FixedUpdate");
					if (PhysicsStep != null) Guard(() => PhysicsStep(), "PhysicsStep");
					s_FixedSteps++;
					ResumeCoroutines(WaitFixed);
					Time.s_InFixedTimeStep = false;
					Time.s_DeltaTime = dt;
				}
				// At most 10 fixed steps run in one frame, and any backlog left after the tenth is
				// discarded, unlike Unity, which bounds catch-up through Time.maximumDeltaTime
				// instead; with fixedDeltaTime 0.02 and a 1/60 s frame, timeScale 10 gives 0.1667
				// s, which holds 8 steps and loses none, while timeScale 20 gives 0.333 s, which
				// holds 16 steps, of which only 10 run.
				if (steps >= 10) s_FixedAccumulator = 0f;

				CallAll("Update");
				RunInvokes();
				ResumeCoroutines(WaitNextFrame);
				if (AnimationStep != null) Guard(() => AnimationStep(), "AnimationStep");
				CallAll("LateUpdate");
				ResumeCoroutines(WaitEndOfFrame);
				ProcessDestroys();
				Compact();
			}
			finally
			{
				s_InFrame = false;
				Time.s_InFixedTimeStep = false;
			}
		}

		static void CallStarts()
		{
			// Behaviours added by a Start also start in this frame.
			for (int guard = 0; guard < 8; guard++)
			{
				List<MonoBehaviour> todo = null;
				foreach (MonoBehaviour mb in s_Behaviours)
				{
					if (mb.m_Destroyed || mb.m_Started || !mb.m_Awoken || !mb.isActiveAndEnabled) continue;
					if (todo == null) todo = new List<MonoBehaviour>();
					todo.Add(mb);
				}
				if (todo == null) return;
				foreach (MonoBehaviour mb in todo)
				{
					if (mb.m_Destroyed || mb.m_Started || !mb.isActiveAndEnabled) continue;
					mb.m_Started = true;
					CallStart(mb);
				}
			}
		}

		static void CallStart(MonoBehaviour mb)
		{
			MethodInfo m = Messages.Get(mb.GetType(), "Start");
			if (m == null) return;
			object r = Call(mb, m, null);
			IEnumerator e = r as IEnumerator;
			if (e != null && !mb.m_Destroyed) StartCoroutine(mb, e, "Start");
		}

		static void CallAll(string message)
		{
			MonoBehaviour[] snapshot = s_Behaviours.ToArray();
			foreach (MonoBehaviour mb in snapshot)
			{
				if (mb.m_Destroyed || !mb.m_Started || !mb.m_Enabled) continue;
				MethodInfo m = Messages.Get(mb.GetType(), message);
				if (m == null) continue;
				if (!mb.m_GameObject.activeInHierarchy) continue;
				Call(mb, m, null);
			}
		}

		/// <summary>Sends a lifecycle-style message (e.g. "OnApplicationQuit") to every live behaviour that has it.</summary>
		public static void BroadcastToAll(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) continue;
				SendMessageTo(mb, message, args != null && args.Length > 0 ? args[0] : null);
			}
		}

		// ======================================================================
		// Calling project code
		// ======================================================================
		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException tie)
			{
				HandleException(tie.InnerException ?? tie);
				return null;
			}
		}

		static void Guard(Action a, string context)
		{
			try { a(); }
			catch (Exception e) { HandleException(e); }
		}

		internal static void HandleException(Exception e)
		{
			if (RethrowExceptions)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		static class Messages
		{
			static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();
			const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

			// Parameterless method of that name, most derived first.
			public static MethodInfo Get(Type type, string name)
			{
				MethodInfo m;
				if (s_Cache.TryGetValue((type, name), out m)) return m;
				m = Find(type, name, 0);
				s_Cache[(type, name)] = m;
				return m;
			}

			// Method of that name taking 0 or 1 parameter (the one-parameter one preferred when an argument is given).
			public static MethodInfo Find(Type type, string name, int preferredArgs)
			{
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					MethodInfo best = null;
					foreach (MethodInfo mi in t.GetMethods(Flags))
					{
						if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
						int pc = mi.GetParameters().Length;
						if (pc == preferredArgs) return mi;
						if (pc <= 1 && best == null) best = mi;
					}
					if (best != null) return best;
				}
				return null;
			}
		}

		internal static bool SendMessageTo(MonoBehaviour mb, string methodName, object value)
		{
			MethodInfo m = Messages.Find(mb.GetType(), methodName, value == null ? 0 : 1);
			if (m == null) return false;
			int pc = m.GetParameters().Length;
			object[] args = pc == 0 ? null : new object[] { value };
			if (pc == 1 && value == null && m.GetParameters()[0].ParameterType.IsValueType)
				args = new object[] { Activator.CreateInstance(m.GetParameters()[0].ParameterType) };
			object r = Call(mb, m, args);
			IEnumerator e = r as IEnumerator;
			if (e != null && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, e, methodName);
			return true;
		}

		// ======================================================================
		// Objects and components
		// ======================================================================
		internal static bool BuildingTemplate { get { return s_BuildingTemplate > 0; } }

		/// <summary>While a template (prefab view) is built, new GameObjects stay out of the scene and run no lifecycle.</summary>
		internal static void BeginTemplate() { s_BuildingTemplate++; }
		internal static void EndTemplate() { s_BuildingTemplate--; }

		internal static void RegisterObject(GameObject go) { s_Objects.Add(go); }

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_InScene) yield return go;
		}

		/// <summary>Root objects of the world (the scene and the DontDestroyOnLoad ones).</summary>
		public static GameObject[] GetRootObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in LiveObjects())
				if (go.m_Transform.m_Parent == null) list.Add(go);
			return list.ToArray();
		}

		internal static IEnumerable<Object> FindObjectsOfType(Type type, bool includeInactive)
		{
			if (type == typeof(GameObject))
			{
				foreach (GameObject go in LiveObjects())
					if (includeInactive || go.activeInHierarchy) yield return go;
				yield break;
			}
			if (!typeof(Component).IsAssignableFrom(type) && !type.IsInterface && type != typeof(Object)) yield break;
			foreach (GameObject go in LiveObjects())
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static Component CreateComponent(Type type, GameObject owner)
		{
			GameObject prev = s_PendingOwner;
			s_PendingOwner = owner;
			try
			{
				Component c;
				try { c = (Component)Activator.CreateInstance(type, true); }
				catch (MissingMethodException) { c = (Component)RuntimeHelpers.GetUninitializedObject(type); }
				catch (TargetInvocationException tie) { throw tie.InnerException ?? tie; }
				c.m_GameObject = owner;
				return c;
			}
			finally { s_PendingOwner = prev; }
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || go == null) return null;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: " + type + " is not a component that can be added");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(type))
				return ReplaceTransform(go, type);
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
			}
			Component c = CreateComponent(type, go);
			if (!Cloner.IsEngineType(type)) ViewLoader.FillSerializedClasses(c, 0);
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && go.m_InScene)
			{
				s_Behaviours.Add(mb);
				if (go.activeInHierarchy) AwakeAndEnable(mb);
			}
			return c;
		}

		// Adding a RectTransform (or other Transform kind) swaps the object's Transform, keeping its place.
		static Component ReplaceTransform(GameObject go, Type type)
		{
			Transform old = go.m_Transform;
			if (old != null && type.IsInstanceOfType(old)) return old;
			Transform t = (Transform)CreateComponent(type, go);
			if (old != null)
			{
				t.m_LocalPosition = old.m_LocalPosition;
				t.m_LocalRotation = old.m_LocalRotation;
				t.m_LocalScale = old.m_LocalScale;
				t.m_Parent = old.m_Parent;
				if (old.m_Parent != null)
				{
					int i = old.m_Parent.m_Children.IndexOf(old);
					old.m_Parent.m_Children[i] = t;
				}
				foreach (Transform child in old.m_Children) { child.m_Parent = t; t.m_Children.Add(child); }
				old.m_Children.Clear();
				old.m_Destroyed = true;
				int idx = go.m_Components.IndexOf(old);
				go.m_Components[idx] = t;
			}
			else go.m_Components.Insert(0, t);
			go.m_Transform = t;
			return t;
		}

		static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (mb.m_Destroyed) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				MethodInfo m = Messages.Get(mb.GetType(), "Awake");
				if (m != null) Call(mb, m, null);
			}
			if (!mb.m_Destroyed && mb.m_Enabled && !mb.m_OnEnableCalled && mb.m_GameObject.activeInHierarchy)
			{
				mb.m_OnEnableCalled = true;
				MethodInfo m = Messages.Get(mb.GetType(), "OnEnable");
				if (m != null) Call(mb, m, null);
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_OnEnableCalled) return;
			mb.m_OnEnableCalled = false;
			MethodInfo m = Messages.Get(mb.GetType(), "OnDisable");
			if (m != null) Call(mb, m, null);
		}

		static void CollectSubtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform c in go.m_Transform.m_Children)
				if (!c.m_Destroyed) CollectSubtree(c.m_GameObject, list);
		}

		// Runs a change (active flag, parent) and sends Awake/OnEnable/OnDisable to what it (de)activated.
		internal static void ChangeActivation(GameObject go, Action change)
		{
			if (ReferenceEquals(go, null) || !go.m_InScene || go.m_Destroyed) { change(); return; }
			List<GameObject> sub = new List<GameObject>();
			CollectSubtree(go, sub);
			bool[] before = new bool[sub.Count];
			for (int i = 0; i < sub.Count; i++) before[i] = sub[i].activeInHierarchy;
			change();
			// Deactivations first (OnDisable), then activations (Awake/OnEnable), in hierarchy order.
			for (int i = 0; i < sub.Count; i++)
			{
				if (!before[i] || sub[i].activeInHierarchy || sub[i].m_Destroyed) continue;
				foreach (Component c in sub[i].m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					Disable(mb);
					StopAllCoroutines(mb);
				}
			}
			for (int i = 0; i < sub.Count; i++)
			{
				if (before[i] || sub[i].m_Destroyed || !sub[i].activeInHierarchy) continue;
				foreach (Component c in sub[i].m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && sub[i].activeInHierarchy) AwakeAndEnable(mb);
				}
			}
		}

		/// <summary>Puts a hierarchy built out of the scene (a template copy or a scene view) into the
		/// scene, then runs Awake/OnEnable on its active parts.</summary>
		internal static void EnterScene(GameObject root)
		{
			List<GameObject> sub = new List<GameObject>();
			CollectSubtree(root, sub);
			foreach (GameObject go in sub)
			{
				if (go.m_InScene) continue;
				go.m_InScene = true;
				s_Objects.Add(go);
				foreach (Component c in go.m_Components)
					if (c is MonoBehaviour && !c.m_Destroyed) s_Behaviours.Add((MonoBehaviour)c);
			}
			foreach (GameObject go in sub)
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && go.activeInHierarchy) AwakeAndEnable(mb);
				}
			}
		}

		internal static void OnEnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.m_Destroyed || ReferenceEquals(mb.m_GameObject, null) || !mb.m_GameObject.m_InScene) return;
			if (!mb.m_GameObject.activeInHierarchy) return;
			if (mb.m_Enabled) AwakeAndEnable(mb);
			else Disable(mb);
		}

		// ======================================================================
		// Destruction
		// ======================================================================
		internal static void QueueDestroy(Object obj, float delay)
		{
			if (delay > 0f) s_TimedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.s_Time + delay));
			else s_PendingDestroys.Add(obj);
		}

		static void ProcessDestroys()
		{
			for (int i = s_TimedDestroys.Count - 1; i >= 0; i--)
			{
				if (s_TimedDestroys[i].Value <= Time.s_Time)
				{
					s_PendingDestroys.Add(s_TimedDestroys[i].Key);
					s_TimedDestroys.RemoveAt(i);
				}
			}
			for (int guard = 0; guard < 16 && s_PendingDestroys.Count > 0; guard++)
			{
				Object[] list = s_PendingDestroys.ToArray();
				s_PendingDestroys.Clear();
				foreach (Object o in list)
					if (!o.m_Destroyed) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyGameObject(go, true); return; }
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform && !ReferenceEquals(c.m_GameObject, null) && ReferenceEquals(c.m_GameObject.m_Transform, c))
				{
					Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
					c.m_DestroyQueued = false;
					return;
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && c.m_GameObject.m_InScene)
				{
					if (c.m_GameObject.activeInHierarchy) Disable(mb);
					if (mb.m_Awoken) { MethodInfo m = Messages.Get(mb.GetType(), "OnDestroy"); if (m != null) Call(mb, m, null); }
					StopAllCoroutines(mb);
					CancelInvoke(mb, null);
				}
				c.m_GameObject.m_Components.Remove(c);
				c.DestroyInternal();
				if (mb != null) s_DeadBehaviours++;
				return;
			}
			obj.DestroyInternal();
		}

		static void DestroyGameObject(GameObject go, bool detach)
		{
			List<GameObject> sub = new List<GameObject>();
			CollectSubtree(go, sub);
			if (go.m_InScene)
			{
				bool wasActive = go.activeInHierarchy;
				foreach (GameObject g in sub)
				{
					if (!g.activeInHierarchy) continue;
					foreach (Component c in g.m_Components.ToArray())
						if (c is MonoBehaviour) Disable((MonoBehaviour)c);
				}
				foreach (GameObject g in sub)
				{
					foreach (Component c in g.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb == null || mb.m_Destroyed) continue;
						if (mb.m_Awoken) { MethodInfo m = Messages.Get(mb.GetType(), "OnDestroy"); if (m != null) Call(mb, m, null); }
						StopAllCoroutines(mb);
						CancelInvoke(mb, null);
					}
				}
			}
			if (detach && go.m_Transform.m_Parent != null && !go.m_Transform.m_Parent.m_Destroyed)
				go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
			foreach (GameObject g in sub)
			{
				foreach (Component c in g.m_Components)
				{
					c.DestroyInternal();
					if (c is MonoBehaviour) s_DeadBehaviours++;
				}
				g.DestroyInternal();
				s_DeadObjects++;
			}
		}

		static void Compact()
		{
			if (s_DeadObjects > 256 || s_DeadObjects > s_Objects.Count / 4)
			{
				s_Objects.RemoveAll(g => g.m_Destroyed);
				s_DeadObjects = 0;
			}
			if (s_DeadBehaviours > 256 || s_DeadBehaviours > s_Behaviours.Count / 4)
			{
				s_Behaviours.RemoveAll(b => b.m_Destroyed);
				s_DeadBehaviours = 0;
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
			s_Invokes.RemoveAll(i => i.removed);
		}

		/// <summary>Destroys every root object of the scene that is not kept by DontDestroyOnLoad (scene change).</summary>
		internal static void UnloadScene()
		{
			foreach (GameObject go in LiveObjects())
			{
				if (go.m_Destroyed || go.m_Transform.m_Parent != null || go.m_DontDestroyOnLoad) continue;
				DestroyGameObject(go, false);
			}
			Compact();
		}

		// ======================================================================
		// Coroutines
		// ======================================================================
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.m_Destroyed) return null;
			if (!owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_Routine = routine;
			co.m_MethodName = methodName;
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static IEnumerator CallRoutineByName(MonoBehaviour mb, string methodName, object value)
		{
			MethodInfo m = Messages.Find(mb.GetType(), methodName, value == null ? 0 : 1);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			return Call(mb, m, args) as IEnumerator;
		}

		static void Step(Coroutine co)
		{
			co.m_LastFrame = Time.s_FrameCount;
			co.m_LastFixedStep = s_FixedSteps;
			while (true)
			{
				if (co.m_Done) return;
				if (co.m_Stack.Count == 0) { Finish(co); return; }
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Finish(co);
					HandleException(e);
					return;
				}
				if (co.m_Done) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					continue;
				}
				object y = top.Current;
				co.m_WaitObject = null;
				if (y == null) co.m_WaitKind = WaitNextFrame;
				else if (y is WaitForSeconds)
				{
					co.m_WaitKind = WaitTime;
					co.m_ResumeTime = Time.s_Time + ((WaitForSeconds)y).m_Seconds;
				}
				else if (y is WaitForFixedUpdate) co.m_WaitKind = WaitFixed;
				else if (y is WaitForEndOfFrame) co.m_WaitKind = WaitEndOfFrame;
				else if (y is Coroutine)
				{
					co.m_WaitKind = ((Coroutine)y).m_Done ? WaitNextFrame : WaitCoroutine;
					co.m_WaitObject = y;
				}
				else if (y is AsyncOperation)
				{
					co.m_WaitKind = WaitAsync;
					co.m_WaitObject = y;
				}
				else if (y is IEnumerator)
				{
					co.m_Stack.Push((IEnumerator)y);
					continue;
				}
				else co.m_WaitKind = WaitNextFrame;
				return;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			co.m_Stack.Clear();
		}

		static void ResumeCoroutines(int phase)
		{
			if (s_Coroutines.Count == 0) return;
			Coroutine[] snapshot = s_Coroutines.ToArray();
			foreach (Coroutine co in snapshot)
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed) { Finish(co); continue; }
				bool ready = false;
				switch (co.m_WaitKind)
				{
					case WaitNextFrame: ready = phase == WaitNextFrame && co.m_LastFrame < Time.s_FrameCount; break;
					case WaitTime: ready = phase == WaitNextFrame && co.m_LastFrame < Time.s_FrameCount && Time.s_Time >= co.m_ResumeTime; break;
					case WaitFixed: ready = phase == WaitFixed && co.m_LastFixedStep < s_FixedSteps; break;
					case WaitEndOfFrame: ready = phase == WaitEndOfFrame; break;
					case WaitCoroutine: ready = phase == WaitNextFrame && ((Coroutine)co.m_WaitObject).m_Done; break;
					case WaitAsync: ready = phase == WaitNextFrame && ((AsyncOperation)co.m_WaitObject).isDone; break;
				}
				if (ready) Step(co);
			}
		}

		internal static void StopCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) return;
			foreach (Coroutine co in s_Coroutines)
				if (!co.m_Done && ReferenceEquals(co.m_Owner, mb) && ReferenceEquals(co.m_Routine, routine)) Finish(co);
		}

		internal static void StopCoroutine(MonoBehaviour mb, Coroutine routine)
		{
			if (routine == null) return;
			if (ReferenceEquals(routine.m_Owner, mb)) Finish(routine);
		}

		internal static void StopCoroutine(MonoBehaviour mb, string methodName)
		{
			foreach (Coroutine co in s_Coroutines)
				if (!co.m_Done && ReferenceEquals(co.m_Owner, mb) && co.m_MethodName == methodName) Finish(co);
		}

		internal static void StopAllCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in s_Coroutines)
				if (!co.m_Done && ReferenceEquals(co.m_Owner, mb)) Finish(co);
		}

		/// <summary>Number of running coroutines (all owners).</summary>
		public static int RunningCoroutineCount
		{
			get { int n = 0; foreach (Coroutine c in s_Coroutines) if (!c.m_Done) n++; return n; }
		}

		// ======================================================================
		// Invoke
		// ======================================================================
		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
		{
			if (Messages.Get(mb.GetType(), method) == null)
			{
				Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called.");
				return;
			}
			s_Invokes.Add(new InvokeEntry { target = mb, method = method, time = Time.s_Time + Math.Max(0f, time), repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (ReferenceEquals(e.target, mb) && (method == null || e.method == method)) e.removed = true;
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (!e.removed && ReferenceEquals(e.target, mb) && (method == null || e.method == method)) return true;
			return false;
		}

		static void RunInvokes()
		{
			if (s_Invokes.Count == 0) return;
			InvokeEntry[] snapshot = s_Invokes.ToArray();
			foreach (InvokeEntry e in snapshot)
			{
				if (e.removed) continue;
				if (e.target.m_Destroyed) { e.removed = true; continue; }
				if (Time.s_Time < e.time) continue;
				// A repeat rate of zero or less makes InvokeRepeating fire once, like Invoke,
				// unlike Unity, which throws when the repeat rate is not above a small positive
				// minimum.
				if (e.repeat > 0f) e.time += e.repeat;
				else e.removed = true;
				MethodInfo m = Messages.Get(e.target.GetType(), e.method);
				if (m != null) Call(e.target, m, null);
			}
		}

		// ======================================================================
		// Reset
		// ======================================================================
		/// <summary>Destroys every object (without messages) and clears the engine's static state:
		/// time, input, scene, loaded bundles and asset caches.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				foreach (Component c in go.m_Components) c.DestroyInternal();
				go.DestroyInternal();
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_TimedDestroys.Clear();
			s_PendingDestroys.Clear();
			s_DeadObjects = s_DeadBehaviours = 0;
			s_FixedAccumulator = 0f;
			s_FixedSteps = 0;
			s_BuildingTemplate = 0;
			s_PendingOwner = null;
			Exceptions.Clear();
			QuitRequested = false;
			Time.ResetState();
			Input.ResetState();
			Screen.ResetState();
			Cursor.ResetState();
			SceneManager.ResetState();
			AssetStore.ResetState();
			if (ResetStaticState != null) ResetStaticState();
		}

		internal static bool InFrame { get { return s_InFrame; } }
	}
}
