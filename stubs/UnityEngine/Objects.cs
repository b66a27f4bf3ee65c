// Stand-in for UnityEngine's object model: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour and the built-in components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;
		public virtual string name { get => _name; set => _name = value; }
		static bool Dead(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override string ToString() => name + " (" + GetType().Name + ")";
		public static Object Instantiate(Object original) => Engine.Instantiate(original);
		public static void Destroy(Object o) { if (!Dead(o)) Engine.pendingDestroy.Add(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			var go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal bool activeSelfField = true, keep, asset;
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool join)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			comps.Add(transform);
			if (join) Engine.objects.Add(this);
		}
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfField;
		public bool activeInHierarchy => !destroyed && activeSelfField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public Collider collider => GetComponent<Collider>();
		public void SetActive(bool v)
		{
			if (activeSelfField == v) return;
			activeSelfField = v;
			Engine.SyncTree(this);
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.gameObject = this;
			comps.Add(c);
			Engine.Sync(c);
			return c;
		}
		public Component GetComponent(Type t) => comps.FirstOrDefault(c => !c.destroyed && t.IsInstanceOfType(c));
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var r = new List<T>();
			foreach (var go in Engine.Tree(this))
				if (includeInactive || go.activeInHierarchy)
					foreach (var c in go.comps) if (c is T t && !c.destroyed) r.Add(t);
			return r.ToArray();
		}
		public void SendMessage(string m, SendMessageOptions o) => SendMessage(m, null, o);
		public void SendMessage(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.Send(this, m, v) && o == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + m + " has no receiver on " + name);
		}
		public void BroadcastMessage(string m, object v = null)
		{
			bool any = false;
			foreach (var go in Engine.Tree(this)) any |= Engine.Send(go, m, v);
			if (!any) Debug.LogError("BroadcastMessage " + m + " has no receiver on " + name);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public Collider collider => gameObject.GetComponent<Collider>();
		public Component GetComponent(Type t) => gameObject.GetComponent(t);
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string m, object v = null) => gameObject.SendMessage(m, v);
		public void BroadcastMessage(string m, object v = null) => gameObject.BroadcastMessage(m, v);
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		internal bool awoken, on;
		public bool enabled
		{
			get => _enabled;
			set { if (_enabled == value) return; _enabled = value; Engine.Sync(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopAllCoroutines() => Engine.StopCoroutines(this);
		public void Invoke(string method, float seconds) => Engine.invokes.Add((this, method, Time.time + seconds, Time.frameCount));
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition, localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;
		public Transform parent { get => _parent; set => SetParent(value); }
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			if (p == _parent) return;
			for (var t = p; t != null; t = t._parent) if (t == this) throw new InvalidOperationException("parenting loop");
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				var ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			Engine.SyncTree(gameObject);
		}
		internal void Attach(Transform p) { _parent = p; p.children.Add(this); }
		static float Div(float a, float b) => b == 0 ? 0 : a / b;
		public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
		public Vector3 position
		{
			// World position adds the parent's lossy scale times the local position to the
			// parent's position without turning it by the parent's rotation, unlike Unity, where a
			// rotated parent also rotates its children's offsets; the setter and lossyScale here
			// ignore rotation as well.
			get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
			set
			{
				if (_parent == null) { localPosition = value; return; }
				Vector3 d = value - _parent.position, s = _parent.lossyScale;
				localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
			}
		}
		public Quaternion rotation
		{
			get => _parent == null ? localRotation : _parent.rotation * localRotation;
			set
			{
				if (_parent == null) { localRotation = value; return; }
				var p = _parent.rotation;
				localRotation = new Quaternion(-p.x, -p.y, -p.z, p.w) * value;
			}
		}
		public int childCount => children.Count;
		public Transform GetChild(int i) => children[i];
		public Transform root => _parent == null ? this : _parent.root;
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var n in path.Split('/')) if ((t = t.children.FirstOrDefault(c => c.name == n)) == null) return null;
			return t;
		}
	}

	public class Renderer : Behaviour
	{
		[NonSerialized] internal bool visible;
		public int sortingLayerID;
		public Material sharedMaterial = new Material();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class Collider : Behaviour { }

	public class Animator : Behaviour
	{
		public float speed = 1;
		public readonly List<string> triggers = new List<string>();
		/// <summary>
		/// Only records the trigger name in the list; no state machine runs, unlike Unity's
		/// Animator, which drives its controller's transitions.
		/// </summary>
		public void SetTrigger(string name) => triggers.Add(name);
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public float aspect => (float)Screen.width / Screen.height;
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (var go in Engine.objects)
					foreach (var c in go.comps)
						if (c is Camera cam && cam.enabled && go.activeInHierarchy && !cam.destroyed)
						{
							if (go.tag == "MainCamera") return cam;
							// With no enabled, active camera tagged MainCamera, this falls back to
							// the first such camera found, unlike Unity, whose Camera.main then
							// gives null.
							first ??= cam;
						}
				return first;
			}
		}
		/// <summary>
		/// Both conversions treat the camera as orthographic and unrotated, mapping the screen
		/// linearly onto a box of half height orthographicSize and half width orthographicSize
		/// times aspect. Unity instead applies the camera's actual projection and rotation.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (s.x / Screen.width * 2 - 1) * orthographicSize * aspect, p.y + (s.y / Screen.height * 2 - 1) * orthographicSize, p.z + s.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 p = transform.position;
			return new Vector3(((w.x - p.x) / (orthographicSize * aspect) + 1) / 2 * Screen.width, ((w.y - p.y) / orthographicSize + 1) / 2 * Screen.height, w.z - p.z);
		}
		internal bool InView(Vector3 w)
		{
			Vector3 p = transform.position;
			return Math.Abs(w.x - p.x) <= orthographicSize * aspect && Math.Abs(w.y - p.y) <= orthographicSize;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal Func<bool> ready;
		internal bool done;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
