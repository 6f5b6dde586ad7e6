// Stand-in for the Unity engine, a host this machine lacks: only the members that src/ calls and a
// plain frame loop (Host) that calls the scripts' lifecycle methods. No rendering, no real physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name = "";
		internal bool destroyed;

		/// <summary>
		/// Only this bool test treats a destroyed object as gone. Here == null stays false for it,
		/// unlike Unity, whose overloaded == treats destroyed objects as null.
		/// </summary>
		public static implicit operator bool(Object o)
		{
			return o != null && !o.destroyed;
		}

		public static void Destroy(Object obj, float t = 0)
		{
			Host.Schedule(t, null, obj.Remove);
		}

		internal virtual void Remove()
		{
			destroyed = true;
		}

		/// <summary>
		/// The copy gets only name, tag, layer, position and rotation, with no components or
		/// children, and it is always active. Unity clones the whole object with its components,
		/// children and active state.
		/// </summary>
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = new GameObject(original.name + "(Clone)");
			copy.tag = original.tag;
			copy.layer = original.layer;
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return Host.scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
		}

		public static T FindObjectOfType<T>() where T : Component
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}
	}

	public class GameObject : Object
	{
		public Transform transform;
		public string tag = "Untagged";
		public int layer;
		internal List<Component> components = new List<Component>();
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name)
		{
			this.name = name;
			Host.scene.Add(this);
			transform = new Transform { gameObject = this };
			components.Add(transform);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		internal IEnumerable<GameObject> Descendants()
		{
			return Host.scene.Where(o => o.transform.parent == transform).SelectMany(o => o.Descendants().Prepend(o)).ToList();
		}

		/// <summary>
		/// Deactivating calls no OnDisable, unlike Unity.
		/// </summary>
		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			activeSelf = value;
			if (!was && activeInHierarchy)
			{
				foreach (GameObject o in Descendants().Prepend(this).Where(o => o.activeInHierarchy))
				{
					o.components.ToList().ForEach(Host.Wake);
				}
			}
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy)
			{
				Host.Wake(c);
			}
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInParent<T>() where T : Component
		{
			return GetComponent<T>() ?? (transform.parent == null ? null : transform.parent.gameObject.GetComponentInParent<T>());
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return Descendants().Prepend(this).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (Component c in components.ToList())
			{
				Host.Call(c, methodName, value);
			}
		}

		internal override void Remove()
		{
			base.Remove();
			foreach (GameObject child in Descendants().ToList())
			{
				child.Remove();
			}
			components.ToList().ForEach(c => c.Remove());
			Host.scene.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool awake;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return gameObject.GetComponentInChildren<T>();
		}

		internal override void Remove()
		{
			base.Remove();
			gameObject.components.Remove(this);
			Host.Cancel(t => t.owner == this);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field here: setting it calls neither OnEnable nor OnDisable, unlike Unity.
		/// </summary>
		public bool enabled = true;
		internal bool started;

		public bool isActiveAndEnabled
		{
			get { return enabled && !destroyed && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public void StartCoroutine(IEnumerator routine)
		{
			Host.Start(this, routine, null);
		}

		public void StartCoroutine(string methodName)
		{
			Host.Start(this, (IEnumerator)Host.Call(this, methodName, null), methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Host.Cancel(t => t.routine == routine);
		}

		public void StopCoroutine(string methodName)
		{
			Host.Cancel(t => t.owner == this && t.name == methodName);
		}

		public void StopAllCoroutines()
		{
			Host.Cancel(t => t.owner == this && t.routine != null);
		}

		public void Invoke(string methodName, float time)
		{
			Host.Schedule(time, this, () => Host.Call(this, methodName, null));
		}

		public void CancelInvoke()
		{
			Host.Cancel(t => t.owner == this && t.routine == null);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	/// <summary>
	/// The host's part: the scene, the frame loop, timed calls (coroutines, Invoke, delayed
	/// Destroy), key presses and trigger contacts.
	/// </summary>
	public static class Host
	{
		internal static List<GameObject> scene = new List<GameObject>();
		static List<Timer> timers = new List<Timer>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static float time;

		/// <summary>Empties the scene before a level is built.</summary>
		public static void NewScene()
		{
			scene.Clear();
			timers.Clear();
			touching.Clear();
		}

		/// <summary>The key counts as pressed down during the next frame.</summary>
		public static void PressKey(KeyCode key)
		{
			Input.pressed.Add(key);
		}

		/// <summary>Advances one frame of deltaTime seconds.</summary>
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			time += deltaTime;
			Input.down = Input.pressed;
			Input.pressed = new HashSet<KeyCode>();
			foreach (Behaviour b in Object.FindObjectsOfType<Behaviour>().Where(b => !b.started))
			{
				if (b.isActiveAndEnabled)
				{
					b.started = true;
					Call(b, "Start", null);
				}
			}
			foreach (Behaviour b in Object.FindObjectsOfType<Behaviour>().Where(b => b.started))
			{
				if (b.isActiveAndEnabled)
				{
					Call(b, "Update", null);
				}
			}
			Collider[] colliders = Object.FindObjectsOfType<Collider>();
			foreach (Collider a in colliders)
			{
				foreach (Collider b in colliders.Where(b => b != a && (a.isTrigger || b.isTrigger)))
				{
					// Colliders count as spheres measured by centre distance, only OnTriggerEnter
					// is sent, and no Rigidbody is needed. Unity uses the real shapes, also sends
					// OnTriggerStay and OnTriggerExit, and needs a Rigidbody on one of the pair.
					bool overlap = Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius;
					if (overlap && touching.Add((a, b)) && a)
					{
						a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
					}
					else if (!overlap)
					{
						touching.Remove((a, b));
					}
				}
			}
			foreach (Timer t in timers.Where(t => t.due <= time).OrderBy(t => t.due).ToList())
			{
				if (timers.Remove(t))
				{
					t.Run();
				}
			}
		}

		internal static void Wake(Component c)
		{
			if (!c.awake)
			{
				c.awake = true;
				Call(c, "Awake", null);
			}
			if (c is Behaviour b && b.enabled)
			{
				Call(c, "OnEnable", null);
			}
		}

		/// <summary>Calls a lifecycle or message method by name, private ones too.</summary>
		internal static object Call(Component c, string method, object value)
		{
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null || c.destroyed)
			{
				return null;
			}
			ParameterInfo[] p = m.GetParameters();
			if (p.Length == 0)
			{
				return m.Invoke(c, null);
			}
			Type type = p[0].ParameterType;
			return m.Invoke(c, new[] { type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture) });
		}

		internal static void Schedule(float delay, Component owner, Action action)
		{
			Resume(new Timer { owner = owner, action = action }, delay);
		}

		internal static void Start(Component owner, IEnumerator routine, string name)
		{
			new Timer { owner = owner, routine = routine, name = name }.Run();
		}

		internal static void Cancel(Predicate<Timer> match)
		{
			timers.RemoveAll(match);
		}

		internal static void Resume(Timer t, float delay)
		{
			t.due = time + delay;
			timers.Add(t);
		}
	}

	/// <summary>A timed call: a coroutine, an Invoke or a delayed Destroy.</summary>
	internal class Timer
	{
		internal float due;
		internal Component owner;
		internal string name;
		internal IEnumerator routine;
		internal Action action;

		internal void Run()
		{
			if (routine == null)
			{
				action();
			}
			else if (routine.MoveNext())
			{
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				Host.Resume(this, wait == null ? 0 : wait.seconds);
			}
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class HideInInspector : Attribute
	{
	}

	public enum SendMessageOptions
	{
		DontRequireReceiver
	}

	public enum KeyCode
	{
		RightControl
	}

	public enum ForceMode
	{
		Impulse
	}

	public enum RigidbodyConstraints
	{
		None
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public static class Input
	{
		internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public float magnitude
		{
			get { return (float)Math.Sqrt(x * x + y * y + z * z); }
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).magnitude;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Quaternion
	{
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask)
		{
			return mask.value;
		}

		public static implicit operator LayerMask(int value)
		{
			return new LayerMask { value = value };
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation;
		public Transform parent;
	}

	public class Collider : Component
	{
		public bool isTrigger;
		/// <summary>The collider is taken as a sphere of this radius for trigger contacts.</summary>
		public float radius = 0.5f;
	}

	public class BoxCollider : Collider
	{
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		/// <summary>
		/// Forces only change these values. Nothing moves the body or applies gravity, unlike
		/// Unity's physics.
		/// </summary>
		public Vector3 velocity;
		public Vector3 angularVelocity;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			velocity += force * (1 / mass);
		}

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			angularVelocity += torque * (1 / mass);
		}
	}

	public static class Physics
	{
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			// Measures only to each collider's centre, whereas Unity tests the collider's shape
			// against the sphere.
			return Object.FindObjectsOfType<Collider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Vector3.Distance(c.transform.position, position) <= radius).ToArray();
		}
	}

	/// <summary>Moves its transform straight toward the destination, stopping at stoppingDistance.</summary>
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float stoppingDistance;
		Vector3? destination;
		bool stopped;

		public float remainingDistance
		{
			get { return destination == null ? 0 : Vector3.Distance(transform.position, destination.Value); }
		}

		/// <summary>Straight paths are ready as soon as they are set, so none is ever pending.</summary>
		public bool pathPending
		{
			get { return false; }
		}

		public void SetDestination(Vector3 target)
		{
			destination = target;
		}

		public void Stop()
		{
			stopped = true;
		}

		public void Resume()
		{
			stopped = false;
		}

		void Update()
		{
			// The agent moves in a straight line at full speed from the first frame, with no
			// acceleration, braking or obstacles, unlike Unity's agent.
			float step = Math.Min(speed * Time.deltaTime, remainingDistance - stoppingDistance);
			if (!stopped && step > 0)
			{
				transform.position += (destination.Value - transform.position) * (step / remainingDistance);
			}
		}
	}

	public class Animator : Behaviour
	{
		Dictionary<string, bool> parameters = new Dictionary<string, bool>();

		public void SetBool(string name, bool value)
		{
			parameters[name] = value;
		}

		public void SetTrigger(string name)
		{
			// The trigger stays set until it is overwritten, whereas Unity resets a trigger once a
			// transition uses it.
			parameters[name] = true;
		}

		public bool GetBool(string name)
		{
			return parameters.ContainsKey(name) && parameters[name];
		}
	}

	public class AudioClip : Object
	{
	}

	/// <summary>Stands in for the speakers by logging each clip it plays.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying;

		public void Play()
		{
			// No sound plays, and isPlaying stays true until Stop, whereas Unity clears it when a
			// non-looping clip ends.
			isPlaying = true;
			Debug.Log(gameObject.name + " plays " + clip.name);
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); }
		}
	}

	/// <summary>Kept in a file beside the program, so values last from one run to the next.</summary>
	public static class PlayerPrefs
	{
		static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		static Dictionary<string, string> prefs;

		static Dictionary<string, string> Prefs
		{
			get { return prefs ??= File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>(); }
		}

		static void Set(string key, object value)
		{
			Prefs[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
			File.WriteAllLines(file, Prefs.Select(p => p.Key + "\t" + p.Value));
		}

		public static bool HasKey(string key)
		{
			return Prefs.ContainsKey(key);
		}

		public static void DeleteAll()
		{
			Prefs.Clear();
			File.Delete(file);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static float GetFloat(string key)
		{
			return HasKey(key) ? float.Parse(Prefs[key], CultureInfo.InvariantCulture) : 0;
		}

		public static int GetInt(string key)
		{
			return HasKey(key) ? int.Parse(Prefs[key], CultureInfo.InvariantCulture) : 0;
		}

		public static string GetString(string key)
		{
			return HasKey(key) ? Prefs[key] : "";
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public float fillAmount = 1;
	}

	public class Text : Behaviour
	{
		public string text = "";
	}
}
