// Stand-in for the Unity player: the scene, lifecycle messages, coroutines, Instantiate/Destroy, scene loads, and the host's API (Host).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> pendingDestroy = new List<Object>();
		internal static List<(MonoBehaviour owner, string method, float at, int frame)> invokes = new List<(MonoBehaviour, string, float, int)>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static List<(int scene, AsyncOperation op)> additive = new List<(int, AsyncOperation)>();
		internal static int pendingLoad = -1, building;
		internal static Stopwatch clock = Stopwatch.StartNew();
		internal static double last, skipped;
		static Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Type[] engineTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

		static MethodInfo[] Methods(Type t, string name)
		{
			if (!methods.TryGetValue((t, name), out var r))
			{
				var l = new List<MethodInfo>();
				for (var b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
					l.AddRange(b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
				methods[(t, name)] = r = l.ToArray();
			}
			return r;
		}

		internal static bool Call(MonoBehaviour m, string name, object[] args = null)
		{
			var ms = Methods(m.GetType(), name);
			if (ms.Length == 0) return false;
			int want = args == null ? 0 : 1;
			var f = ms.FirstOrDefault(x => x.GetParameters().Length == want) ?? ms[0];
			var ps = f.GetParameters();
			object[] a = null;
			if (ps.Length == 1) a = new[] { args?[0] ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				if (f.Invoke(m, a) is IEnumerator e) StartCoroutine(m, e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return true;
		}

		internal static bool Send(GameObject go, string m, object v)
		{
			if (!go.activeInHierarchy) return false;
			bool any = false;
			foreach (var c in go.comps.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) any |= Call(mb, m, v == null ? null : new[] { v });
			return any;
		}

		internal static List<GameObject> Tree(GameObject go)
		{
			var l = new List<GameObject>();
			void Add(Transform t) { l.Add(t.gameObject); foreach (var c in t.children) Add(c); }
			Add(go.transform);
			return l;
		}

		internal static void Sync(Component c)
		{
			if (!(c is Behaviour b) || c.destroyed || c.gameObject.asset || building > 0) return;
			var m = b as MonoBehaviour;
			bool act = c.gameObject.activeInHierarchy;
			if (act && !b.awoken) { b.awoken = true; if (m != null) Call(m, "Awake"); }
			bool want = c.gameObject.activeInHierarchy && b.enabled && !c.destroyed;
			if (want && !b.on) { b.on = true; if (m != null) Call(m, "OnEnable"); }
			else if (!want && b.on) { b.on = false; if (m != null) Call(m, "OnDisable"); }
			if (m != null && !c.gameObject.activeInHierarchy) StopCoroutines(m);
		}

		internal static void SyncTree(GameObject go)
		{
			foreach (var g in Tree(go)) foreach (var c in g.comps.ToArray()) Sync(c);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour m, IEnumerator e)
		{
			var co = new Coroutine { owner = m };
			if (e == null || !m || !m.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because " + (e == null ? "it is null" : "the game object is inactive or destroyed"));
				co.done = true;
				return co;
			}
			co.stack.Push(e);
			routines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour m) => routines.RemoveAll(c => c.owner == (object)m);

		static void Step(Coroutine co)
		{
			try
			{
				while (true)
				{
					var e = co.stack.Peek();
					if (!e.MoveNext())
					{
						co.stack.Pop();
						if (co.stack.Count > 0) continue;
						co.done = true;
						routines.Remove(co);
						return;
					}
					Func<bool> cond;
					switch (e.Current)
					{
						case IEnumerator n: co.stack.Push(n); continue;
						case WaitForSeconds w: float at = Time.time + w.seconds; cond = () => Time.time >= at; break;
						case WWW w: cond = () => w.isDone; break;
						case AsyncOperation a: cond = () => a.isDone; break;
						case Coroutine c: cond = () => c.done; break;
						default: cond = () => true; break;
					}
					int f = Time.frameCount;
					co.ready = () => Time.frameCount > f && cond();
					return;
				}
			}
			catch (Exception x)
			{
				Debug.LogException(x);
				co.done = true;
				routines.Remove(co);
			}
		}

		static List<MonoBehaviour> Live() => objects.SelectMany(g => g.comps).OfType<MonoBehaviour>().ToList();

		internal static void Frame()
		{
			double now = clock.Elapsed.TotalSeconds;
			// Time.deltaTime is the wall-clock time since the last frame plus any seconds added by
			// Host.Skip, with no upper limit, whereas Unity clamps it to Time.maximumDeltaTime.
			Time.deltaTime = (float)(now - last + skipped);
			last = now;
			skipped = 0;
			Time.time += Time.deltaTime;
			Time.frameCount++;
			var live = Live();
			foreach (var m in live) if (m.on && !m.started && !m.destroyed) { m.started = true; Call(m, "Start"); }
			// Only Start, Update and LateUpdate run each frame here; no FixedUpdate or physics
			// step is called, unlike Unity.
			foreach (var m in live) if (m.on && m.started && !m.destroyed) Call(m, "Update");
			foreach (var co in routines.ToArray())
				if (routines.Contains(co) && co.owner.gameObject.activeInHierarchy && co.ready()) Step(co);
			foreach (var iv in invokes.ToArray())
				if (iv.frame < Time.frameCount && Time.time >= iv.at)
				{
					invokes.Remove(iv);
					if (iv.owner && !iv.owner.gameObject.asset) Call(iv.owner, iv.method);
				}
			foreach (var m in live) if (m.on && m.started && !m.destroyed) Call(m, "LateUpdate");
			var cam = Camera.main;
			foreach (var go in objects.ToArray())
				foreach (var c in go.comps.ToArray())
					if (c is Renderer r && !r.destroyed)
					{
						// Visibility is judged only from the object's position against
						// Camera.main, while Unity tests the renderer's bounds against every
						// camera.
						bool v = cam != null && r.on && cam.InView(go.transform.position);
						if (v == r.visible) continue;
						r.visible = v;
						Send(go, v ? "OnBecameVisible" : "OnBecameInvisible", null);
					}
			Input.keysUp.Clear();
			while (pendingDestroy.Count > 0)
			{
				var l = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (var o in l) Kill(o);
			}
			if (pendingLoad >= 0) { int i = pendingLoad; pendingLoad = -1; Load(i); }
			foreach (var a in additive.ToArray()) { additive.Remove(a); Build(a.scene); a.op.isDone = true; }
		}

		internal static void Kill(Object o)
		{
			if (o.destroyed) return;
			if (o is Component c)
			{
				// Destroying a Transform destroys its whole GameObject here, while Unity refuses
				// that call and logs an error.
				if (c is Transform) { Kill(c.gameObject); return; }
				if (c.gameObject.asset) return;
				if (c is Behaviour b && b.on) { b.on = false; if (c is MonoBehaviour m) Call(m, "OnDisable"); }
				if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
				c.destroyed = true;
				c.gameObject.comps.Remove(c);
				if (c is MonoBehaviour mm) StopCoroutines(mm);
				return;
			}
			if (!(o is GameObject go)) { o.destroyed = true; return; }
			if (go.asset) return;
			var tree = Tree(go);
			foreach (var g in tree)
				foreach (var x in g.comps.ToArray())
					if (x is Behaviour b && b.on) { b.on = false; if (x is MonoBehaviour m) Call(m, "OnDisable"); }
			foreach (var g in tree)
				foreach (var x in g.comps.ToArray())
					if (x is MonoBehaviour m && m.awoken) Call(m, "OnDestroy");
			foreach (var g in tree)
			{
				g.destroyed = true;
				foreach (var x in g.comps) { x.destroyed = true; if (x is MonoBehaviour m) StopCoroutines(m); }
				objects.Remove(g);
			}
			go.transform.parent?.children.Remove(go.transform);
		}

		internal static void Load(int i)
		{
			foreach (var go in objects.Where(g => g.transform.parent is null && !g.keep).ToList()) Kill(go);
			Application.loadedLevel = i;
			Build(i);
		}

		static void Build(int i)
		{
			if (!scenes.TryGetValue(i, out var b)) { Debug.LogError("Scene " + i + " is not registered"); return; }
			building++;
			try { b(); }
			finally { building--; }
			foreach (var go in objects.ToList()) if (go.transform.parent is null) SyncTree(go);
		}

		internal static Object Instantiate(Object o)
		{
			var go = o as GameObject ?? (o as Component)?.gameObject;
			if (!go) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			var copy = Clone(go.transform, null, map);
			copy.name = go.name + "(Clone)";
			copy.transform.localPosition = go.transform.position;
			copy.transform.localRotation = go.transform.rotation;
			// Every instance field below the engine base classes is copied, private ones without
			// SerializeField included, skipping only NonSerialized and delegate fields, whereas
			// Unity copies serialized fields only; Remap makes new arrays and lists, but other
			// class instances stay shared with the original, where Unity gives the copy its own.
			foreach (var kv in map)
				if (kv.Key is Component s && !(s is Transform))
					for (var t = s.GetType(); !engineTypes.Contains(t); t = t.BaseType)
						foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(kv.Value, Remap(f.GetValue(s), map));
			var tree = Tree(copy);
			objects.AddRange(tree);
			SyncTree(copy);
			return o is GameObject ? copy : map[o];
		}

		static GameObject Clone(Transform s, Transform p, Dictionary<Object, Object> map)
		{
			var sg = s.gameObject;
			var g = new GameObject(sg.name, false) { tag = sg.tag, activeSelfField = sg.activeSelfField };
			var t = g.transform;
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			if (p != null) t.Attach(p);
			map[sg] = g;
			map[s] = t;
			foreach (var c in sg.comps)
				if (!(c is Transform) && !c.destroyed)
				{
					var d = (Component)Activator.CreateInstance(c.GetType(), true);
					d.gameObject = g;
					if (c is Behaviour b) ((Behaviour)d)._enabled = b._enabled;
					g.comps.Add(d);
					map[c] = d;
				}
			foreach (var ch in s.children) Clone(ch, t, map);
			return g;
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case Object o: return map.TryGetValue(o, out var r) ? r : o;
				case Array a when a.Rank == 1:
					var na = (Array)a.Clone();
					for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
					return na;
				case IList l when v.GetType().IsGenericType:
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (var x in l) nl.Add(Remap(x, map));
					return nl;
				default: return v;
			}
		}
	}

	public static class Host
	{
		public static void RegisterScene(int index, Action build) => Engine.scenes[index] = build;
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			foreach (var g in Engine.Tree(prefab))
			{
				g.asset = true;
				Engine.objects.Remove(g);
				foreach (var c in g.comps) if (c is MonoBehaviour m) Engine.StopCoroutines(m);
			}
			prefab.activeSelfField = true;
			Engine.prefabs[path] = prefab;
		}
		public static void LoadScene(int index) => Engine.Load(index);
		public static void Frame() => Engine.Frame();
		public static void Skip(float seconds) => Engine.skipped += seconds;
		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds; t += Time.deltaTime)
			{
				Skip(Math.Min(1 / 30f, seconds - t));
				Frame();
			}
		}
		public static void Touch(Vector2? screenPosition)
		{
			Input.touchCount = screenPosition.HasValue ? 1 : 0;
			if (screenPosition.HasValue) Input.mousePosition = screenPosition.Value;
		}
		public static void KeyUp(KeyCode key) => Input.keysUp.Add(key);
		public static GameObject Find(string path) => Find(Roots.Select(r => r.transform), path.Split('/'), 0)?.gameObject;
		// The first object of a segment's name that holds the rest of the path; a segment NAME#N takes the N-th of that name (from 1).
		static Transform Find(IEnumerable<Transform> level, string[] path, int i)
		{
			string name = path[i];
			int k = name.LastIndexOf('#'), n = 0;
			if (k >= 0 && int.TryParse(name.Substring(k + 1), out n)) name = name.Substring(0, k);
			var named = level.Where(t => t.name == name);
			if (n > 0) named = named.Skip(n - 1).Take(1);
			foreach (var t in named)
				if ((i == path.Length - 1 ? t : Find(t.children, path, i + 1)) is Transform found) return found;
			return null;
		}
		public static List<GameObject> Roots => Engine.objects.Where(g => g.transform.parent is null).ToList();
		public static bool QuitRequested { get; internal set; }
		public static void Reset()
		{
			foreach (var g in Roots) Engine.Kill(g);
			Engine.objects.Clear();
			Engine.pendingDestroy.Clear();
			Engine.invokes.Clear();
			Engine.routines.Clear();
			Engine.scenes.Clear();
			Engine.prefabs.Clear();
			Engine.additive.Clear();
			Engine.pendingLoad = -1;
			Engine.skipped = 0;
			Engine.last = Engine.clock.Elapsed.TotalSeconds;
			Input.touchCount = 0;
			Input.mousePosition = Vector3.zero;
			Input.keysUp.Clear();
			Screen.width = 800;
			Screen.height = 480;
			QuitRequested = false;
			PlayerPrefs.cache = null;
		}
	}
}
