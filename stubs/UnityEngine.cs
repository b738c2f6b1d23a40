// Stand-in for the Unity engine (UnityEngine): the members the app's scripts call, plus a plain
// player loop (Awake, OnEnable, Start, Update, coroutines, OnGUI, OnDisable) on simulated time.
// Not the engine: nothing is rendered, and the device (GPS, compass) is fed by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return this == other as Object; }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class GameObject : Object
	{
		readonly List<Component> components = new List<Component>();
		public bool activeSelf = true;
		public Transform transform;

		public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); }

		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// Only sets the flag; unlike Unity, it calls no OnEnable or OnDisable, and the player sees
		/// the change only in later frames.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this, name = name };
			components.Add(component);
			Player.Add(component as MonoBehaviour);
			return component;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public T[] GetComponentsInChildren<T>()
		{
			if (!activeInHierarchy) return new T[0];
			return GetComponents<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		internal void Destroy()
		{
			destroyed = true;
			foreach (Component c in components) c.destroyed = true;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
	}

	public class Transform : Component
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get { return _parent; }
			set { if (_parent != null) _parent.children.Remove(this); _parent = value; if (value != null) value.children.Add(this); }
		}
		public Transform GetChild(int index) { return children[index]; }
	}

	/// <summary>
	/// A plain field here; setting it calls no OnEnable or OnDisable, as Unity would.
	/// </summary>
	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public void StartCoroutine(IEnumerator routine) { Player.StartCoroutine(routine); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
	}

	/// <summary>The player: runs the scene's behaviours frame by frame on simulated time.</summary>
	public static class Player
	{
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<IEnumerator> routines = new List<IEnumerator>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static void Add(MonoBehaviour behaviour) { if (behaviour != null) behaviours.Add(behaviour); }

		internal static void StartCoroutine(IEnumerator routine)
		{
			if (Step(routine)) routines.Add(routine);
		}

		public static void Frame()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.awoken || !b.gameObject.activeInHierarchy) continue;
				b.awoken = true;
				Call(b, "Awake");
				if (b.enabled) Call(b, "OnEnable");
			}
			foreach (MonoBehaviour b in Running()) if (!b.started) { b.started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in Running()) Call(b, "Update");
			// Every yield waits exactly one frame, whatever it yields, where Unity waits on a WWW
			// or WaitForSeconds until it is done. Routines also keep running after their object is
			// deactivated, which stops them in Unity.
			foreach (IEnumerator routine in routines.ToArray()) if (!Step(routine)) routines.Remove(routine);
			foreach (MonoBehaviour b in Running()) Call(b, "OnGUI");
			// Time advances by a fixed deltaTime each frame instead of following a real clock as
			// in Unity.
			Time.time += Time.deltaTime;
		}

		/// <summary>Ends the scene: OnDisable, then every object counts as destroyed.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour b in behaviours) if (b.awoken && b.enabled) Call(b, "OnDisable");
			foreach (MonoBehaviour b in behaviours) b.gameObject.Destroy();
			behaviours.Clear();
			routines.Clear();
			// Resets simulated time to 0, which Unity never does, so the next scene starts over
			// from 0.
			Time.time = 0;
		}

		static MonoBehaviour[] Running()
		{
			return behaviours.Where(b => b.awoken && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy).ToArray();
		}

		static bool Step(IEnumerator routine)
		{
			try { return routine.MoveNext(); }
			catch (Exception e) { Debug.LogError(e); return false; }
		}

		static void Call(MonoBehaviour b, string method)
		{
			string key = b.GetType().FullName + "." + method;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
				methods[key] = m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try { if (m != null) m.Invoke(b, null); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
		}
	}

	public class SerializeField : Attribute { }
	public class HideInInspector : Attribute { }

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Time
	{
		public static float deltaTime = 0.05f;
		public static float time;
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)(Math.PI * 2 / 360);
		public const float Rad2Deg = (float)(360 / (Math.PI * 2));
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Max(0f, Math.Min(1f, t)); }

		public static float LerpAngle(float a, float b, float t)
		{
			float delta = ((b - a) % 360 + 360) % 360;
			if (delta > 180) delta -= 360;
			return Lerp(a, a + delta, t);
		}
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return new Vector2(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t)); }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public class Texture2D : Object { }
	public class TextAsset : Object { public string text; }
	public class Material { public Color color; }
	public class MeshRenderer : Component { public bool enabled = true; public Material material = new Material(); }
	public class BoxCollider : Component { public bool enabled = true; }
	public class Camera : Behaviour { public float depth; }
	public class Light : Behaviour { }

	public class AudioSource : Behaviour
	{
		/// <summary>
		/// Play sets it and it stays true; it never ends by itself the way a Unity clip does.
		/// </summary>
		public bool isPlaying;
		public void Play() { isPlaying = true; }
	}

	public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Portuguese, Russian, Spanish, Unknown }

	public static class Application
	{
		/// <summary>
		/// Assignable here, unlike Unity's read-only property, so the host can move the data
		/// folder.
		/// </summary>
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SpeedcamMonitor");
		public static SystemLanguage systemLanguage = SystemLanguage.English;
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }
	public static class Screen { public static int sleepTimeout; }

	/// <summary>Loads from the Resources folder shipped beside the app: .txt as TextAsset, .png as Texture2D.</summary>
	public static class Resources
	{
		public static string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

		/// <summary>
		/// Reads loose files from the folder beside the app, not assets built into the player.
		/// </summary>
		public static Object Load(string path)
		{
			string file = Path.Combine(folder, path);
			if (File.Exists(file + ".txt")) return new TextAsset { name = path, text = File.ReadAllText(file + ".txt") };
			if (File.Exists(file + ".png")) return new Texture2D { name = path };
			return null;
		}
	}

	/// <summary>Player preferences, kept in a file under persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split(new[] { '\t' }, 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue) { string v; return Values.TryGetValue(key, out v) ? int.Parse(v) : defaultValue; }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		/// <summary>
		/// Each set rewrites the whole file at once, where Unity keeps changes in memory until Save
		/// or quit.
		/// </summary>
		public static void SetString(string key, string value) { Values[key] = value; Save(); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value));
		}
	}

	// The device's location service and compass: the host reports fixes and headings to them.
	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

	public struct LocationInfo
	{
		public float latitude, longitude, altitude, horizontalAccuracy;
		public double timestamp;
	}

	public class LocationService
	{
		public bool isEnabledByUser = true;
		public LocationServiceStatus status;
		public LocationInfo lastData;
		/// <summary>
		/// Switches the status at once to Running or Failed, where Unity's status passes through
		/// Initializing first.
		/// </summary>
		public void Start() { status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }
		public void Stop() { status = LocationServiceStatus.Stopped; }
	}

	public class Compass
	{
		public bool enabled;
		public float trueHeading;
	}

	public static class Input
	{
		public static LocationService location = new LocationService();
		public static Compass compass = new Compass();
	}

	public class WaitForEndOfFrame { }
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour { public string text; }
}
