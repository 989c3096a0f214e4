// Stand-in for the Unity engine (UnityEngine): the members the game calls, with a frame loop that the host and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public string name;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object o)
		{
			return o is Object other ? this == other : o == null && destroyed;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Only a GameObject is destroyed, and at once: a component passed here is ignored, whereas
		/// Unity removes it and delays any destruction until the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			(obj as GameObject)?.DestroyObject();
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			var go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null)
				go.keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Player.Components().OfType<T>().Where(c => !(c is Component k) || k.gameObject.activeSelf).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keep;
		bool active = true;
		public string tag = "Untagged";
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Player.objects.Add(this);
		}

		public GameObject gameObject => this;

		public static GameObject Find(string name)
		{
			return Player.objects.FirstOrDefault(o => o.active && o.name == name);
		}

		public bool activeSelf => active;

		public T AddComponent<T>() where T : Component
		{
			var c = (T)Activator.CreateInstance(typeof(T), true);
			c.gameObject = this;
			components.Add(c);
			Player.FillSerializedFields(c);
			if (active && c is MonoBehaviour b)
				b.Wake();
			return c;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Inactive objects are searched too, unlike Unity, which by default returns a component
		/// only from an active GameObject.
		/// </summary>
		public T GetComponentInChildren<T>()
		{
			var own = GetComponent<T>();
			if (own != null)
				return own;
			foreach (var child in transform.children)
			{
				var found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		/// <summary>
		/// Only this object's behaviours get Awake, OnEnable or OnDisable, and children are left as
		/// they are; unlike in Unity, they keep running under an inactive parent, since Frame
		/// checks only activeSelf.
		/// </summary>
		public void SetActive(bool value)
		{
			if (active == value || destroyed)
				return;
			active = value;
			foreach (var b in components.OfType<MonoBehaviour>().ToArray())
			{
				if (value)
					b.Wake();
				else if (b.enabled)
					b.Send("OnDisable");
			}
		}

		/// <summary>
		/// A message that no behaviour defines is dropped silently, while Unity by default logs an
		/// error for a message with no receiver.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (var b in components.OfType<MonoBehaviour>().ToArray())
				b.Send(methodName, value);
		}

		internal void RemoveComponent(Component c)
		{
			if (c is MonoBehaviour b)
			{
				if (active && b.enabled)
					b.Send("OnDisable");
				b.Send("OnDestroy");
			}
			c.destroyed = true;
			components.Remove(c);
		}

		internal void DestroyObject()
		{
			if (destroyed)
				return;
			foreach (var child in transform.children.ToArray())
				child.gameObject.DestroyObject();
			foreach (var c in components.ToArray())
				RemoveComponent(c);
			destroyed = true;
			transform.SetParent(null);
			Player.objects.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return gameObject.GetComponentInChildren<T>();
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 position;

		public void SetParent(Transform p)
		{
			_parent?.children.Remove(this);
			_parent = p;
			p?.children.Add(this);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine(this, routine);
			Player.coroutines.Add(c);
			c.Step();
			return c;
		}

		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				Send("Awake");
			}
			if (enabled)
				Send("OnEnable");
		}

		internal void Begin()
		{
			started = true;
			if (Send("Start") is IEnumerator routine)
				StartCoroutine(routine);
		}

		internal object Send(string method, params object[] args)
		{
			var key = (GetType(), method + args.Length);
			if (!messages.TryGetValue(key, out var m))
			{
				for (var t = GetType(); m == null && t != null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
				messages[key] = m;
			}
			try
			{
				return m?.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException);
				return null;
			}
		}
	}

	public sealed class Coroutine
	{
		readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		Coroutine waitFor;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal void Step()
		{
			if (done || (waitFor != null && !waitFor.done))
				return;
			try
			{
				// The coroutine stops once its owner is destroyed, because the overloaded ==
				// treats a destroyed owner as null; Unity also stops coroutines when the owner's
				// GameObject is deactivated.
				if (owner != null && routine.MoveNext())
					waitFor = routine.Current as Coroutine;
				else
					done = true;
			}
			catch (Exception e)
			{
				done = true;
				Debug.Log(e);
			}
		}
	}

	/// <summary>
	/// The player's frame loop, stand-in only: the host and the tests call Frame.
	/// </summary>
	public static class Player
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

		internal static IEnumerable<Component> Components()
		{
			return objects.ToArray().SelectMany(o => o.components.ToArray());
		}

		public static void Frame(float dt)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			var live = Components().OfType<MonoBehaviour>().ToArray();
			var routines = coroutines.ToArray();
			Func<MonoBehaviour, bool> runs = b => !b.destroyed && b.enabled && b.gameObject.activeSelf;
			foreach (var b in live.Where(b => runs(b) && !b.started))
				b.Begin();
			// FixedUpdate runs exactly once per frame with the frame's delta time, unlike Unity,
			// which runs it on its fixed timestep zero or more times a frame.
			foreach (var b in live.Where(runs))
				b.Send("FixedUpdate");
			foreach (var b in live.Where(runs))
				b.Send("Update");
			LeanTween.Tick();
			foreach (var c in routines)
				c.Step();
			coroutines.RemoveAll(c => c.done);
			// OnGUI is sent once per frame here, while Unity calls it once for each GUI event,
			// often several times a frame.
			foreach (var b in live.Where(runs))
				b.Send("OnGUI");
			Input.EndFrame();
		}

		/// <summary>
		/// A pointer click on the object, as the event system delivers it.
		/// </summary>
		public static void Click(GameObject go)
		{
			foreach (var h in go.components.OfType<EventSystems.IPointerClickHandler>().ToArray())
				h.OnPointerClick(new EventSystems.PointerEventData());
		}

		/// <summary>
		/// Destroys every object, kept ones too, and sets the clock, input and scene back, for tests.
		/// </summary>
		public static void Reset()
		{
			foreach (var o in objects.ToArray())
				o.DestroyObject();
			coroutines.Clear();
			LeanTween.Clear();
			Input.EndFrame();
			Input.ReleaseMouse(Vector3.zero);
			Input.EndFrame();
			Time.time = 0f;
			Application.loadedLevelName = "";
			Application.hasQuit = false;
		}

		internal static void FillSerializedFields(Component c)
		{
			foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				var t = f.FieldType;
				bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
				if (serialized && f.GetValue(c) == null && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t != typeof(string)
					&& !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, Activator.CreateInstance(t));
			}
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool mouseHeld, mouseDown, mouseUp;

		public static Vector3 mousePosition { get; set; }
		public static bool anyKeyDown => keysDown.Count > 0 || mouseDown;

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseDown;
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && mouseHeld;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && mouseUp;
		}

		public static void PressKey(KeyCode key)
		{
			keysDown.Add(key);
		}

		public static void PressMouse(Vector3 position)
		{
			mousePosition = position;
			mouseHeld = mouseDown = true;
		}

		public static void ReleaseMouse(Vector3 position)
		{
			mousePosition = position;
			mouseUp = mouseHeld;
			mouseHeld = false;
		}

		internal static void EndFrame()
		{
			keysDown.Clear();
			mouseDown = mouseUp = false;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(FilePath)
						? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1]))
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			// Every set rewrites the whole file at once, while Unity keeps changes in memory until
			// PlayerPrefs.Save or quitting.
			File.WriteAllLines(FilePath, values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}

		public static string GetString(string key, string defaultValue)
		{
			return Values.TryGetValue(key, out var v) ? v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Values.TryGetValue(key, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}
	}

	public enum SystemLanguage
	{
		Chinese, English, French, German, Japanese, Korean, Spanish, Unknown
	}

	public enum RuntimePlatform
	{
		LinuxPlayer, OSXPlayer, WindowsPlayer
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static bool hasQuit { get; internal set; }
		public static string persistentDataPath { get; set; } =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Puzzle");

		public static SystemLanguage systemLanguage
		{
			get
			{
				var c = CultureInfo.CurrentUICulture;
				var neutral = c.IsNeutralCulture || c.Parent == CultureInfo.InvariantCulture ? c : c.Parent;
				return Enum.TryParse(neutral.EnglishName, out SystemLanguage lang) ? lang : SystemLanguage.Unknown;
			}
		}

		public static RuntimePlatform platform =>
			OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
			: OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

		public static void LoadLevel(string name)
		{
			foreach (var o in Player.objects.Where(o => !o.keep).ToArray())
				o.DestroyObject();
			// Only the name is recorded and no scene objects are created, whereas Unity builds the
			// named scene's contents.
			loadedLevelName = name;
		}

		public static void Quit()
		{
			hasQuit = true;
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; } =
			Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
		public static string deviceModel => Environment.OSVersion.ToString();
		public static string deviceName => Environment.MachineName;
	}

	public sealed class Camera : Behaviour
	{
		float? setAspect;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		public float aspect
		{
			get { return setAspect ?? rect.width * Screen.width / (rect.height * Screen.height); }
			set { setAspect = value; }
		}

		public static Camera[] allCameras =>
			Player.Components().OfType<Camera>().Where(c => c.enabled && c.gameObject.activeSelf).ToArray();

		// Unity sets it only while a camera renders, and the stand-in renders nothing.
		public static Camera current => null;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// Takes effect at once and ignores fullscreen; Unity applies a resolution change when
			// the current frame ends.
			Screen.width = width;
			Screen.height = height;
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Vector3
	{
		public float x, y, z;
		public static Vector3 zero => new Vector3();

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public override string ToString() =>
			string.Format(CultureInfo.InvariantCulture, "(x:{0:0.###}, y:{1:0.###}, width:{2:0.###}, height:{3:0.###})", x, y, width, height);
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white => new Color(1f, 1f, 1f);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", r, g, b, a);
	}

	public static class Mathf
	{
		public static float Abs(float f) => Math.Abs(f);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static int Max(int a, int b) => Math.Max(a, b);
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Debug
	{
		public static bool developerConsoleVisible { get; set; }
		/// <summary>
		/// Always true here; in Unity it is true only in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild => true;

		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Physics2D
	{
		public static Collider2D[] OverlapPointAll(Vector2 point)
		{
			return Player.Components().OfType<BoxCollider2D>()
				.Where(c => c.enabled && c.gameObject.activeSelf
					&& Math.Abs(point.x - c.transform.position.x) <= c.size.x / 2f
					&& Math.Abs(point.y - c.transform.position.y) <= c.size.y / 2f)
				.ToArray();
		}
	}

	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);
	}

	public class AudioClip : Object
	{
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing, paused;
		public AudioClip clip;

		/// <summary>
		/// Playback never ends on its own here, since no clip is played; in Unity a non-looping
		/// source stops when its clip finishes.
		/// </summary>
		public bool isPlaying => playing && !paused;

		public void Play()
		{
			playing = true;
			paused = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
			Console.WriteLine("sound: " + clip.name);
		}

		public void Pause()
		{
			paused = true;
		}

		public void UnPause()
		{
			paused = false;
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Every asset is a blank placeholder named after its path.
		/// </summary>
		public static T Load<T>(string path) where T : Object, new()
		{
			// Never null here, unlike Unity, which returns null for a path with no asset.
			return new T { name = path };
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored, so AddComponent never adds the required component, which Unity does
		/// for this attribute.
		/// </summary>
		public RequireComponent(Type type)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
