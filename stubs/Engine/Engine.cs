// Stand-in for the engine's player loop: the registry of scene objects, the life cycle, frames of
// 1/60 s, coroutines, Invoke, scene loading at the end of the frame, Destroy and the deep clone of
// Instantiate. The host drives it through Engine.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Static lists of objects, behaviours and physics components are driven frame by frame through
	/// Step, which finds messages by reflection and caches them per type and name. Deferred work
	/// (destroys, invokes, coroutines and a pending scene) is queued and settled at fixed points
	/// within a Step. Cloner copies fields by reflection and remaps references that point into the
	/// cloned hierarchy onto their copies.
	/// </summary>
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		internal static bool loading, buildingPrefabs;
		static int serial;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Component> physical = new List<Component>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static string pendingScene;
		public static int frame, loads;
		public static string activeScene;
		public static readonly List<string> errors = new List<string>();
		public static bool quitRequested;

		// The host registers a builder for each scene, in build order.
		public static void AddScene(string name, Action builder)
		{
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = builder;
		}
		public static int SceneIndex(string name) { return sceneOrder.IndexOf(name); }
		public static string SceneName(int index) { return sceneOrder[index]; }

		// Objects made inside build are prefabs: they never wake and Find never sees them.
		public static GameObject Prefab(Func<GameObject> build)
		{
			bool was = buildingPrefabs;
			buildingPrefabs = true;
			try { return build(); }
			finally { buildingPrefabs = was; }
		}

		public static void LoadScene(string name) { pendingScene = name; }

		public static void LoadNow(string name)
		{
			pendingScene = null;
			loads++;
			foreach (GameObject g in Roots().Where(g => !g.kept).ToList()) DestroyNow(g);
			destroyQueue.Clear();
			activeScene = name;
			Time.levelLoadTime = Time.time;
			int first = serial;
			loading = true;
			try { scenes[name](); }
			finally { loading = false; }
			foreach (GameObject g in Roots().Where(g => g.serial >= first).ToList())
				if (g.activeInHierarchy) Wake(g);
			foreach (MonoBehaviour m in behaviours.ToList())
				if (!m.destroyed && m.awoken && m.isActiveAndEnabled) Call(m, "OnLevelWasLoaded", SceneIndex(name));
		}

		// Everything goes, kept objects too: a fresh start for the next run.
		public static void Reset()
		{
			foreach (GameObject g in Roots().ToList()) DestroyNow(g);
			objects.Clear(); behaviours.Clear(); physical.Clear(); destroyQueue.Clear();
			routines.Clear(); invokes.Clear(); errors.Clear();
			pendingScene = null; activeScene = null; frame = 0; quitRequested = false;
			Time.Reset(); Input.Reset(); Random.InitState(1); Resources.Reset(); GUI.labels.Clear();
			AudioListener.volume = 1; AudioListener.pause = false;
		}

		public static void Step()
		{
			frame++;
			Time.Advance();
			GUI.labels.Clear();
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (!m.destroyed && m.awoken && !m.started && m.isActiveAndEnabled) { m.started = true; Call(m, "Start"); }
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (!m.destroyed && m.started && m.isActiveAndEnabled) Call(m, "Update");
			foreach (Invocation i in invokes.ToArray())
				if (Time.time >= i.time && invokes.Remove(i) && !i.owner.destroyed) Call(i.owner, i.method);
			foreach (Routine r in routines.ToArray())
				if (!r.done && frame >= r.resumeFrame && Time.time >= r.waitUntil) Advance(r);
			routines.RemoveAll(r => r.done);
			foreach (Component c in physical.ToArray())
				if (c is Animator a && !a.destroyed && a.isActiveAndEnabled) a.Tick(Time.deltaTime);
			// Physics runs once per frame, after Update and the animators, whereas Unity steps it
			// at fixed intervals before Update. FixedUpdate and LateUpdate are never sent here.
			Physics.Simulate(Time.deltaTime);
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (!m.destroyed && m.started && m.isActiveAndEnabled) { GUI.caller = m.name; Call(m, "OnGUI"); }
			Input.EndFrame();
			foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
			behaviours.RemoveAll(m => m.destroyed);
			physical.RemoveAll(c => c.destroyed);
			if (pendingScene != null) LoadNow(pendingScene);
		}

		internal static void Register(GameObject g)
		{
			g.serial = serial++;
			objects.Add(g);
		}

		internal static void Track(Component c)
		{
			if (c is MonoBehaviour m) behaviours.Add(m);
			else if (c is Animator || c is Rigidbody || c is Collider || c is Collider2D) physical.Add(c);
		}

		internal static IEnumerable<GameObject> Roots()
		{
			return objects.Where(g => !g.destroyed && g.transform.parentT == null);
		}

		// Scene objects top to bottom of the hierarchy.
		public static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject r in Roots().ToList())
				foreach (GameObject g in Walk(r.transform)) yield return g;
		}
		static IEnumerable<GameObject> Walk(Transform t)
		{
			yield return t.go;
			foreach (Transform c in t.children.ToList())
				foreach (GameObject g in Walk(c)) yield return g;
		}
		internal static IEnumerable<Component> SceneComponents(bool includeInactive)
		{
			return SceneObjects().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.ToList()).Where(c => !c.destroyed);
		}

		internal static void Wake(GameObject g)
		{
			if (g.isPrefab || loading || g.destroyed) return;
			foreach (Component c in g.components.ToArray())
				if (g.activeInHierarchy) WakeComponent(c);
			foreach (Transform t in g.transform.children.ToArray())
				if (t.go.active && t.go.activeInHierarchy) Wake(t.go);
		}

		internal static void WakeComponent(Component c)
		{
			if (c is Animator a) a.Restart();
			if (!(c is MonoBehaviour m) || m.destroyed) return;
			if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
			if (m.enabled && !m.onEnableCalled && !m.destroyed && m.go.activeInHierarchy) { m.onEnableCalled = true; Call(m, "OnEnable"); }
		}

		internal static void Deactivate(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour m && m.onEnableCalled)
				{
					m.onEnableCalled = false;
					StopCoroutines(m);
					Call(m, "OnDisable");
				}
			foreach (Transform t in g.transform.children.ToArray()) Deactivate(t.go);
		}

		internal static void QueueDestroy(Object o)
		{
			if (!(o is null) && !destroyQueue.Contains(o)) destroyQueue.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (o is null || o.destroyed) return;
			if (o is GameObject g)
			{
				if (g.activeInHierarchy) Deactivate(g);
				List<GameObject> all = Walk(g.transform).ToList();
				foreach (GameObject x in all)
					foreach (Component c in x.components.ToArray())
						if (c is MonoBehaviour m && m.awoken && !m.destroyed) Call(m, "OnDestroy");
				if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
				g.transform.parentT = null;
				foreach (GameObject x in all)
				{
					x.destroyed = true;
					foreach (Component c in x.components) c.destroyed = true;
				}
				objects.RemoveAll(x => x.destroyed);
			}
			else if (o is Transform t) DestroyNow(t.go);
			else if (o is Component c)
			{
				if (c is MonoBehaviour m)
				{
					if (m.onEnableCalled) { m.onEnableCalled = false; Call(m, "OnDisable"); }
					if (m.awoken) Call(m, "OnDestroy");
					StopCoroutines(m);
				}
				c.go.components.Remove(c);
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		// Messages are found by name whatever their visibility, in the class or a base class.
		public static object Call(MonoBehaviour m, string name, object arg = null)
		{
			MethodInfo mi = FindMethod(m.GetType(), name);
			if (mi == null) return null;
			try
			{
				ParameterInfo[] ps = mi.GetParameters();
				object result = mi.Invoke(m, ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) });
				if (result is IEnumerator e) StartCoroutine(m, e);
				return result;
			}
			catch (TargetInvocationException e)
			{
				Report(m.GetType().Name + "." + name, e.InnerException);
				return null;
			}
		}

		internal static void Report(string where, Exception e)
		{
			string line = where + ": " + e.GetType().Name + ": " + e.Message;
			errors.Add(line + "\n" + e.StackTrace);
			Console.Error.WriteLine("error: " + line);
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo mi)) return mi;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
				if (mi != null) break;
			}
			methods[(type, name)] = mi;
			return mi;
		}

		class Routine
		{
			public MonoBehaviour owner;
			public int resumeFrame;
			public float waitUntil;
			public Coroutine handle;
			public bool done { get { return handle.routine == null; } }
		}

		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
		{
			Routine r = new Routine { owner = owner, handle = new Coroutine { routine = e } };
			routines.Add(r);
			Advance(r);
			return r.handle;
		}

		// Runs the routine to its next yield: null or a number wait a frame, WaitForSeconds waits
		// that much scaled time.
		static void Advance(Routine r)
		{
			IEnumerator e = r.handle.routine;
			bool moved;
			try { moved = e.MoveNext(); }
			catch (Exception x) { Report(r.owner.GetType().Name + " coroutine", x); moved = false; }
			if (!moved) { r.handle.routine = null; return; }
			r.resumeFrame = frame + 1;
			// Any other yielded value, a running Coroutine included, waits just one frame. Unity
			// instead waits for a nested coroutine to finish.
			r.waitUntil = e.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
		}

		internal static void StopCoroutines(MonoBehaviour m)
		{
			foreach (Routine r in routines.Where(r => r.owner == (object)m)) r.handle.routine = null;
		}

		internal static void AddInvoke(MonoBehaviour m, string method, float time)
		{
			invokes.Add(new Invocation { owner = m, method = method, time = Time.time + time });
		}

		internal static void CancelInvoke(MonoBehaviour m, string method)
		{
			invokes.RemoveAll(i => i.owner == (object)m && (method == null || i.method == method));
		}
	}

	// Instantiate: clones the whole hierarchy; public and [SerializeField] fields are copied,
	// references into the cloned hierarchy point at the copies, private fields keep their
	// initialisers.
	static class Cloner
	{
		static readonly object Skip = new object();

		public static Object Clone(Object original)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(src, null, map);
			foreach (KeyValuePair<object, object> p in map.ToList())
				if (p.Key is Component) CopyFields(p.Key, p.Value, map, 0);
			clone.name = src.name + "(Clone)";
			if (clone.activeInHierarchy && !clone.isPrefab && !Engine.loading) Engine.Wake(clone);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			g.active = src.active;
			g.layer = src.layer;
			g.tag = src.tag;
			map[src] = g;
			map[src.transform] = g.transform;
			if (parent != null) { g.transform.parentT = parent; parent.children.Add(g.transform); }
			foreach (Component c in src.components.Skip(1).Where(c => !c.destroyed))
			{
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.go = g;
				g.components.Add(n);
				if (!g.isPrefab) Engine.Track(n);
				map[c] = n;
			}
			foreach (Transform t in src.transform.children.Where(t => !t.destroyed))
				CloneTree(t.go, g.transform, map);
			return g;
		}

		static bool IsStub(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!IsStub(t) && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object v = Copy(f.GetValue(src), map, IsStub(t), depth);
					if (v != Skip) f.SetValue(dst, v);
				}
		}

		static object Copy(object v, Dictionary<object, object> map, bool share, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			if (v is Events.UnityEventBase ev) return ev.Copy();
			Type t = v.GetType();
			if (depth > 7) return Skip;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object x = Copy(a.GetValue(i), map, share, depth + 1); n.SetValue(x == Skip ? null : x, i); }
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) { object x = Copy(e, map, share, depth + 1); n.Add(x == Skip ? null : x); }
				return n;
			}
			if (t.IsValueType)
			{
				if (IsStub(t)) return v;
				object n = RuntimeHelpers.GetObjectValue(v);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			if (t.IsSerializable && !(t.Namespace ?? "").StartsWith("System") && !(v is Delegate))
			{
				object n = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, n, map, depth + 1);
				return n;
			}
			return share ? v : Skip;
		}
	}
}
