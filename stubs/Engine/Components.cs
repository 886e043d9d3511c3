// Stand-in for the engine's built-in components: camera, renderers, text mesh, particles, audio
// (nothing is drawn and no sound is played; their state is kept), the animator with states,
// transitions and events given by the host, and physics (Rigidbody movement, trigger enter,
// OverlapSphere, the 2D raycast).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Plain classes keep the state that scripts set on components. Real behaviour lives in two
	/// places: the animator's Tick and the physics helpers, which Engine drives each frame through
	/// its physical list, and the collider overlap tests, which choose sphere or box maths by
	/// collider type.
	/// </summary>
	public class Sprite : Object
	{
		public Rect rect = new Rect(0, 0, 100, 100);
	}
	public class Texture : Object { }
	public class AudioClip : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		[SerializeField] Dictionary<string, float> floats = new Dictionary<string, float>();
		public Material() { }
		public Material(Material source) { color = source.color; floats = new Dictionary<string, float>(source.floats); }
		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) { return floats.TryGetValue(property, out float v) ? v : 0; }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public static Camera main
		{
			get { return (Camera)Engine.SceneComponents(false).FirstOrDefault(c => c is Camera cam && cam.enabled && cam.gameObject.tag == "MainCamera"); }
		}
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		/// <summary>
		/// Projects as if the camera were orthographic and never rotated, and z is just the
		/// difference in z. Unity uses the camera's orientation instead.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (orthographicSize * aspect) * Screen.width / 2 + Screen.width / 2f,
				(p.y - c.y) / orthographicSize * Screen.height / 2 + Screen.height / 2f, p.z - c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (s.x - Screen.width / 2f) / (Screen.width / 2f) * orthographicSize * aspect,
				c.y + (s.y - Screen.height / 2f) / (Screen.height / 2f) * orthographicSize, c.z + s.z);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingLayerID, sortingOrder;
		public Material sharedMaterial = new Material();
		[NonSerialized] Material instance;
		public Material material
		{
			get { return instance ?? (instance = sharedMaterial = new Material(sharedMaterial)); }
			set { instance = sharedMaterial = value; }
		}
		/// <summary>
		/// Unity takes bounds from the mesh. Here they are a box of lossyScale around the position,
		/// as for an unrotated unit cube.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		/// <summary>
		/// Unlike Unity, size is read at a fixed 100 pixels per unit, and pivot and rotation are
		/// ignored. A null sprite gives zero size.
		/// </summary>
		public override Bounds bounds
		{
			get
			{
				Rect r = sprite == null ? new Rect(0, 0, 0, 0) : sprite.rect;
				return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, new Vector3(r.width / 100f, r.height / 100f, 0)));
			}
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize = 30;
		public float lineSpacing = 1;
	}

	public class ParticleSystem : Component
	{
		public float duration = 1, startLifetime = 1;
		public bool emissionEnabled = true;
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
		public EmissionModule emission { get { return new EmissionModule { system = this }; } }
		public struct EmissionModule
		{
			internal ParticleSystem system;
			public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute, ignoreListenerVolume, ignoreListenerPause;
		[NonSerialized] public bool isPlaying;
		/// <summary>
		/// isPlaying stays true until Stop or Pause, since no clip ever ends here. In Unity it
		/// turns false when the clip finishes.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void UnPause() { isPlaying = true; }
	}

	public static class AudioListener
	{
		public static float volume = 1;
		public static bool pause;
	}

	public class Canvas : Behaviour { }

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1;
	}

	// The states, transitions and events of an animator; the host gives them.
	public class AnimatorController
	{
		public List<State> states = new List<State>();
		public List<Transition> transitions = new List<Transition>();

		public class State
		{
			public string name, next;
			public float length = 1;
			public bool loop;
			public List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
		}

		// From a state (null: any state) to another, on an int or bool parameter or a trigger.
		public class Transition
		{
			public string from, to, parameter;
			public int value;
			public bool trigger;
		}
	}

	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime;
		public bool IsName(string stateName) { return name == stateName; }
	}

	public class Animator : Behaviour
	{
		public AnimatorController controller;
		public float speed = 1;
		[NonSerialized] Dictionary<int, int> values = new Dictionary<int, int>();
		[NonSerialized] HashSet<int> triggers = new HashSet<int>();
		[NonSerialized] AnimatorController.State state;
		[NonSerialized] float time, lastTime;

		/// <summary>
		/// string.GetHashCode can differ between .NET processes, unlike Unity's fixed hashes, so
		/// ids must not be kept across runs.
		/// </summary>
		public static int StringToHash(string name) { return name.GetHashCode(); }
		public void SetInteger(string name, int value) { values[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { values[id] = value ? 1 : 0; }
		public void SetTrigger(string name) { triggers.Add(StringToHash(name)); }
		public bool IsInTransition(int layer) { return false; }

		// An animator starts again from its first state when its object becomes active.
		internal void Restart()
		{
			values.Clear();
			triggers.Clear();
			state = null;
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = 0)
		{
			Enter(stateName);
			time = normalizedTime;
			lastTime = normalizedTime;
		}

		void Enter(string stateName)
		{
			state = controller?.states.FirstOrDefault(s => s.name == stateName);
			time = 0;
			lastTime = -1e-4f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			if (state == null && controller != null && controller.states.Count > 0) Enter(controller.states[0].name);
			return new AnimatorStateInfo { name = state?.name, normalizedTime = time };
		}

		internal void Tick(float deltaTime)
		{
			if (controller == null) return;
			if (state == null && controller.states.Count > 0) Enter(controller.states[0].name);
			if (state == null) return;
			foreach (AnimatorController.Transition t in controller.transitions)
			{
				if (t.from != null && t.from != state.name || t.from == null && t.to == state.name) continue;
				int id = StringToHash(t.parameter);
				if (t.trigger ? triggers.Remove(id) : values.TryGetValue(id, out int v) && v == t.value)
				{
					Enter(t.to);
					break;
				}
			}
			lastTime = Math.Max(lastTime, time);
			time += deltaTime * speed / state.length;
			AnimatorController.State current = state;
			foreach (KeyValuePair<float, string> e in current.events)
				for (float k = (float)Math.Floor(lastTime); k <= time; k++)
				{
					float at = k + e.Key;
					if (at > lastTime && at <= time && (current.loop || k == 0) && state == current)
						gameObject.SendMessage(e.Value);
				}
			lastTime = time;
			if (state == current && !current.loop && time >= 1 && current.next != null) Enter(current.next);
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		[NonSerialized] internal HashSet<Collider> touching = new HashSet<Collider>();
	}

	public class Collider : Component
	{
		public bool enabled = true;
		internal virtual Bounds Box() { return new Bounds(transform.position, Vector3.zero); }
		internal virtual bool Overlaps(Vector3 c, float r)
		{
			Bounds b = Box();
			Vector3 min = b.min, max = b.max;
			Vector3 p = new Vector3(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y), Mathf.Clamp(c.z, min.z, max.z));
			return (p - c).magnitude <= r;
		}
		internal virtual bool Overlaps(Collider other)
		{
			if (other is SphereCollider s) return s.Overlaps(this);
			Bounds a = Box(), b = other.Box();
			return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y && a.min.z <= b.max.z && a.max.z >= b.min.z;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Bounds Box() { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size)); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		float WorldRadius() { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		internal override Bounds Box() { float r = WorldRadius() * 2; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r)); }
		internal override bool Overlaps(Collider other) { return other.Overlaps(transform.TransformPoint(center), WorldRadius()); }
		internal override bool Overlaps(Vector3 c, float r) { return (transform.TransformPoint(center) - c).magnitude <= r + WorldRadius(); }
	}

	public class Collider2D : Component
	{
		public bool enabled = true;
		public Vector2 offset, size = new Vector2(1, 1);
		internal bool Contains(Vector2 p)
		{
			Vector3 c = transform.position + (Vector3)offset, s = transform.lossyScale;
			return Mathf.Abs(p.x - c.x) <= size.x * Mathf.Abs(s.x) / 2 && Mathf.Abs(p.y - c.y) <= size.y * Mathf.Abs(s.y) / 2;
		}
	}
	public class BoxCollider2D : Collider2D { }

	public struct RaycastHit2D
	{
		public Collider2D collider;
	}

	public static class Physics2D
	{
		/// <summary>
		/// Direction is ignored, unlike Unity, which casts along it. The hit is the first live
		/// collider whose box holds the origin point.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			Collider2D hit = Engine.physical.OfType<Collider2D>().FirstOrDefault(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy && c.Contains(origin));
			return new RaycastHit2D { collider = hit };
		}
	}

	public static class Physics
	{
		static IEnumerable<Collider> Active()
		{
			return Engine.physical.OfType<Collider>().Where(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Active().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.Overlaps(position, radius)).ToArray();
		}

		// Moves each Rigidbody by its velocity; when one of its colliders first overlaps a collider
		// of an object without a Rigidbody, its object gets OnTriggerEnter.
		internal static void Simulate(float deltaTime)
		{
			List<Collider> all = Active().ToList();
			List<Collider> still = all.Where(c => c.GetComponent<Rigidbody>() == null).ToList();
			foreach (Rigidbody rb in Engine.physical.OfType<Rigidbody>().Where(r => !r.destroyed).ToList())
			{
				if (!rb.gameObject.activeInHierarchy) { rb.touching.Clear(); continue; }
				if (!rb.isKinematic) rb.transform.position += rb.velocity * deltaTime;
				HashSet<Collider> now = new HashSet<Collider>();
				foreach (Collider own in all.Where(c => c.gameObject == rb.gameObject))
					foreach (Collider other in still)
						if (own.Overlaps(other)) now.Add(other);
				// Unity also needs a trigger collider and tells both objects. Here there is no
				// trigger flag, and only the Rigidbody's object is told.
				foreach (Collider other in now.ToList())
					if (!rb.touching.Contains(other) && rb.gameObject.activeInHierarchy && !rb.destroyed)
						rb.gameObject.SendMessage("OnTriggerEnter", other);
				rb.touching = now;
			}
		}
	}
}
