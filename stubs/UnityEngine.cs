// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI): only what the game's scripts use.
// There is no renderer. The host (example/, tests/) builds the scene and runs frames through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
	public static class EngineHost {
		public static List<GameObject> objects = new List<GameObject>();
		public static float time;
		// Raised when the scene is cleared: the stand-ins forget what this run of the game did.
		public static event Action cleared = delegate {};
		static int frame;
		static List<Action> later = new List<Action>();
		static List<Routine> routines = new List<Routine>();

		class Routine {
			public IEnumerator body;
			public int frame;
			public float time;
		}

		public static string DeviceFolder {
			get { return Environment.GetEnvironmentVariable("DEVICE_FOLDER") ?? "device"; }
		}

		// A folder of what the online services keep; null while the online folder does not exist.
		public static string Online(string part) {
			string root = Environment.GetEnvironmentVariable("ONLINE_FOLDER") ?? "online";
			return Directory.Exists(root) ? Directory.CreateDirectory(Path.Combine(root, part)).FullName : null;
		}

		// Runs the action at the next frame.
		public static void Later(Action action) {
			later.Add(action);
		}

		// Calls the method of that name and parameter count, as Unity sends a message.
		public static void Send(object target, string message, params object[] args) {
			MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
			if(method != null) {
				method.Invoke(target, args);
			}
		}

		public static void Broadcast(string message, params object[] args) {
			foreach(MonoBehaviour behaviour in objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray()) {
				Send(behaviour, message, args);
			}
		}

		internal static void Step(IEnumerator body) {
			if(body.MoveNext()) {
				WaitForSeconds wait = body.Current as WaitForSeconds;
				routines.Add(new Routine { body = body, frame = frame + 1, time = wait == null ? 0 : time + wait.seconds });
			}
		}

		public static void Frame(float deltaTime) {
			frame++;
			time += deltaTime;
			foreach(MonoBehaviour behaviour in objects.SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => !b.started).ToArray()) {
				behaviour.started = true;
				Send(behaviour, "Start");
			}
			foreach(Routine routine in routines.Where(r => r.frame <= frame && r.time <= time + 0.001f).ToArray()) {
				routines.Remove(routine);
				Step(routine.body);
			}
			Action[] now = later.ToArray();
			later.Clear();
			foreach(Action action in now) {
				action();
			}
			Network.Poll();
		}

		// Runs frames of a tenth of a second over that much game time.
		public static void Run(float seconds) {
			for(float run = 0; run < seconds - 0.001f; run += 0.1f) {
				Frame(0.1f);
			}
		}

		public static void Clear() {
			Broadcast("OnDestroy");
			MasterServer.UnregisterHost();
			objects.Clear();
			routines.Clear();
			later.Clear();
			time = 0;
			Application.quitRequested = false;
			cleared();
		}
	}

	public class GameObject {
		public string name;
		internal List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name) {
			this.name = name;
			EngineHost.objects.Add(this);
			// Every object gets a RectTransform here. In Unity a new GameObject gets a plain
			// Transform.
			AddComponent<RectTransform>();
		}

		public Transform transform {
			get { return (Transform)components[0]; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			active = value;
		}

		public static GameObject Find(string name) {
			return EngineHost.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			EngineHost.Send(component, "Awake");
			return component;
		}

		public T GetComponent<T>() where T : class {
			return components.OfType<T>().FirstOrDefault();
		}
	}

	public class Component {
		public GameObject gameObject;

		public T GetComponent<T>() where T : class {
			return gameObject.GetComponent<T>();
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public void StartCoroutine(IEnumerator routine) {
			EngineHost.Step(routine);
		}

		// Frees a texture; with no renderer it holds nothing to free.
		public static void Destroy(Texture2D texture) {}
	}

	public class Transform : Component {
		public Transform parent;
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
	}

	public class RectTransform : Transform {}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public override string ToString() {
			return "(" + x + ", " + y + ", " + z + ")";
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite {
		public string name;
	}

	public enum TextureFormat { RGB24 }

	// Keeps its size only: with no renderer there are no pixels to read.
	public class Texture2D {
		public int width, height;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.width = width;
			this.height = height;
		}

		public void ReadPixels(Rect source, int destX, int destY) {}

		public void Apply() {}
	}

	public static class Screen {
		/// <summary>
		/// These sizes are fixed here. Unity reports the size of the real screen.
		/// </summary>
		public static int width = 1920;
		public static int height = 1080;
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine("Log: " + message);
		}
	}

	public enum RuntimePlatform { Android, IPhonePlayer }

	public static class Application {
		public static RuntimePlatform platform;
		public static bool quitRequested;

		public static void Quit() {
			// Only a flag is set here, and the host stops on it. In Unity, Quit closes the player.
			quitRequested = true;
		}
	}

	// Strings kept in the device folder, written as they are set.
	public static class PlayerPrefs {
		static string PrefsFile {
			get { return Path.Combine(EngineHost.DeviceFolder, "PlayerPrefs.json"); }
		}

		static Dictionary<string, string> Load() {
			return File.Exists(PrefsFile) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(PrefsFile)) : new Dictionary<string, string>();
		}

		public static bool HasKey(string key) {
			return Load().ContainsKey(key);
		}

		public static string GetString(string key) {
			string value;
			return Load().TryGetValue(key, out value) ? value : string.Empty;
		}

		public static void SetString(string key, string value) {
			Dictionary<string, string> prefs = Load();
			prefs[key] = value;
			Directory.CreateDirectory(EngineHost.DeviceFolder);
			File.WriteAllText(PrefsFile, JsonSerializer.Serialize(prefs));
		}

		/// <summary>
		/// SetString already writes the file, so nothing is left to save. In Unity, Save writes
		/// pending changes to disk.
		/// </summary>
		public static void Save() {}
	}

	public class WaitForEndOfFrame {}

	public class WaitForSeconds {
		public float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute {}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = string.Empty;
	}

	public class InputField : Component {
		public string text = string.Empty;
	}

	public class Button : Component {}

	public class Image : Component {
		public Sprite sprite;
	}
}
