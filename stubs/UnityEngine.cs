// Stand-in for the Unity engine (UnityEngine), which is not rebuilt: only the members that the game
// scripts call, and Engine, the host-side part that keeps the scene's objects, runs frames and
// coroutines, and loads scenes through the host's loader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static List<GameObject> scene = new List<GameObject>();
		public static List<string> scenes = new List<string>();
		public static string loadedScene;
		public static Action<string> loader;
		public static HashSet<KeyCode> held = new HashSet<KeyCode>();
		public static bool quit;
		internal static string pending;
		static List<IEnumerator> routines = new List<IEnumerator>();

		/// <summary>
		/// One frame: waiting coroutines go on, then Start (once) and Update of each behaviour of an
		/// active object. A scene load asked for meanwhile takes effect at the end.
		/// </summary>
		public static void Frame(float seconds)
		{
			Run(() =>
			{
				Time.deltaTime = seconds * Time.timeScale;
				foreach (var routine in routines.ToArray())
					if (!(routine.Current is WaitForSeconds wait) || (wait.left -= wait.real ? seconds : Time.deltaTime) <= 0)
						Step(routine);
				var live = scene.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
				foreach (var behaviour in live.Where(b => !b.started))
				{
					behaviour.started = true;
					Send(behaviour, "Start");
				}
				foreach (var behaviour in live)
					Send(behaviour, "Update");
			});
			held.Clear();
		}

		/// <summary>
		/// Runs a click or a frame, then loads the scene that it asked for: the old scene's objects
		/// and coroutines go, and the loader builds the new one.
		/// </summary>
		public static void Run(Action action)
		{
			action();
			if (pending == null)
				return;
			loadedScene = pending;
			pending = null;
			if (!scenes.Contains(loadedScene))
				scenes.Add(loadedScene);
			scene.Clear();
			routines.Clear();
			loader(loadedScene);
		}

		/// <summary>
		/// Calls a message such as OnTriggerEnter on the behaviour by name, private or not.
		/// </summary>
		public static void Send(MonoBehaviour behaviour, string message, params object[] args) =>
			behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);

		internal static void Step(IEnumerator routine)
		{
			if (!routine.MoveNext())
				routines.Remove(routine);
		}

		internal static void Start(IEnumerator routine)
		{
			routines.Add(routine);
			Step(routine);
		}
	}

	public class Object
	{
		public string name;

		public static Object FindObjectOfType(Type type) =>
			Engine.scene.SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);

		public static void Destroy(Object obj)
		{
			if (obj is GameObject gameObject)
				Engine.scene.Remove(gameObject);
		}

		public override string ToString() => name;
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			Engine.scene.Add(this);
			transform = AddComponent<Transform>();
		}

		public void SetActive(bool value) => activeSelf = value;

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this, name = name };
			components.Add(component);
			return component;
		}

		public static GameObject Find(string name) => Engine.scene.Find(g => g.activeSelf && g.name == name);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Vector3 forward = new Vector3(0, 0, 1);

		public void LookAt(Transform target) => forward = (target.position - position).normalized;
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		public static void print(object message) => Console.WriteLine(message);

		public void StartCoroutine(IEnumerator routine) => Engine.Start(routine);
	}

	public class Rigidbody : Component
	{
		public bool detectCollisions = true;
		public RigidbodyConstraints constraints;
	}

	public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

	public class Collider : Component { }

	public class AudioSource : Component
	{
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine("sound " + clip);
	}

	public class AudioClip : Object { }

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class Sprite : Object { }

	public static class Resources
	{
		/// <summary>
		/// Loads Resources/PATH.png from beside the build; null where there is none.
		/// </summary>
		public static T Load<T>(string path) where T : Object, new() =>
			File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new T { name = path } : null;
	}

	public record struct Vector3(float x, float y, float z)
	{
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

		public Vector3 normalized
		{
			get
			{
				var length = MathF.Sqrt(x * x + y * y + z * z);
				return length > 0 ? new Vector3(x / length, y / length, z / length) : this;
			}
		}

		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	public record struct Color(float r, float g, float b, float a)
	{
		public static Color white => new Color(1, 1, 1, 1);
		public static Color yellow => new Color(1, 0.92f, 0.016f, 1);
		public static Color red => new Color(1, 0, 0, 1);

		public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
	}

	public static class Mathf
	{
		public static float Floor(float f) => MathF.Floor(f);
		public static int FloorToInt(float f) => (int)MathF.Floor(f);
	}

	public static class Time
	{
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => Engine.held.Contains(key);
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key) => values.GetValueOrDefault(key) is int value ? value : 0;
		public static void SetInt(string key, int value) => values[key] = value;
		public static string GetString(string key) => values.GetValueOrDefault(key) as string ?? "";
		public static void SetString(string key, string value) => values[key] = value;
	}

	public static class Application
	{
		public static int loadedLevel => Engine.scenes.IndexOf(Engine.loadedScene);

		public static void LoadLevel(string name) => Engine.pending = name;
		public static void LoadLevel(int index) => LoadLevel(Engine.scenes[index]);
		public static void OpenURL(string url) => Console.WriteLine("open " + url);

		public static void Quit()
		{
			Console.WriteLine("quit");
			Engine.quit = true;
		}
	}

	public static class Debug
	{
		public static void LogError(object message) => Console.WriteLine("error: " + message);
	}

	/// <summary>
	/// Waits the given seconds of scaled time, as Time.deltaTime counts them.
	/// </summary>
	public class WaitForSeconds
	{
		internal float left;
		internal bool real;

		public WaitForSeconds(float seconds) => left = seconds;
	}

	/// <summary>
	/// Waits the given seconds of the frames' own time, whatever the time scale.
	/// </summary>
	public class WaitForSecondsRealtime : WaitForSeconds
	{
		public WaitForSecondsRealtime(float seconds) : base(seconds) => real = true;
	}

	public class HideInInspector : Attribute { }
}
