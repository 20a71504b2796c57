// Stand-in for the Unity engine's core: objects, components, transforms, messages, coroutines, the frame
// loop, scenes, time, application, player prefs and resources. Unity cannot run here; this plain
// stand-in lets the game's scripts run headless. `Engine` is the host's side (scene builders, frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public partial class Object {
		static int nextId;
		internal int id = ++nextId;
		internal bool destroyed;
		string objName = string.Empty;
		/// <summary>
		/// The flags are only stored: LoadScene destroys a root whose flags include DontSave like
		/// any other root, while Unity does not destroy such objects when a new scene is loaded.
		/// </summary>
		public HideFlags hideFlags;
		public virtual string name { get => objName; set => objName = value; }
		static bool Dead(Object o) => o is null || o.destroyed;
		public static implicit operator bool(Object o) => !Dead(o);
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object x ? this == x : o == null && Dead(this);
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().Name + ")";
		public static void Destroy(Object o) => Destroy(o, 0);
		public static void Destroy(Object o, float t) { if (!Dead(o)) Engine.destroyQueue.Add((o, Time.time + t)); }
		public static void DestroyImmediate(Object o) => Engine.DestroyNow(o);
		public static void DontDestroyOnLoad(Object o) {
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.kept = true;
		}
		internal virtual Object CloneObject() { Object c = (Object)MemberwiseClone(); c.id = ++nextId; return c; }
		public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position, rotation);
		public static Object FindObjectOfType(Type t) => FindObjectsOfType(t).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object[] FindObjectsOfType(Type t) {
			IEnumerable<Object> found = t == typeof(GameObject) || t.IsSubclassOf(typeof(GameObject))
				? Engine.objects.Where(g => g.Live)
				: Engine.components.Where(c => c.gameObject.Live);
			Object[] list = found.Where(t.IsInstanceOfType).ToArray();
			Array typed = Array.CreateInstance(t, list.Length);
			Array.Copy(list, typed, list.Length);
			return (Object[])typed;
		}
		public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
	}

	/// <summary>Layer names: Unity's built-in ones; the host names the game's own.</summary>
	public partial struct LayerMask {
		public static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer(string name) => Array.IndexOf(Engine.LayerNames, name);
	}

	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	public enum Space { World, Self }

	public partial class GameObject : Object {
		internal readonly List<Component> comps = new List<Component>();
		internal bool activeField = true, kept, asset;
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; }
		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types) {
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Engine.objects.Add(this);
			foreach (Type t in types) AddComponent(t);
		}
		internal bool Live => !destroyed && !asset && activeInHierarchy;
		internal IEnumerable<GameObject> Tree() { yield return this; foreach (Transform c in transform.children.ToArray()) foreach (GameObject g in c.gameObject.Tree()) yield return g; }
		public GameObject gameObject => this;
		public bool activeInHierarchy => activeField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public bool active { get => activeInHierarchy; set => SetActive(value); }
		public void SetActive(bool value) {
			if (value == activeField) return;
			bool was = activeInHierarchy;
			activeField = value;
			if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
		}
		public void SetActiveRecursively(bool value) { foreach (GameObject g in Tree().ToList()) g.SetActive(value); }
		public bool CompareTag(string t) => tag == t;
		void Attach(Component c) { c.gameObjectField = this; c.name = name; comps.Add(c); Engine.components.Add(c); }
		/// <summary>
		/// Types named by RequireComponent on the class are not added with the component here,
		/// unlike Unity's AddComponent, which adds any required component that is missing.
		/// </summary>
		public Component AddComponent(Type t) {
			Component c = (Component)Activator.CreateInstance(t, true);
			Attach(c);
			Engine.Wake(this);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component GetComponent(Type t) => comps.FirstOrDefault(c => !c.destroyed && t.IsInstanceOfType(c));
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(string typeName) => comps.FirstOrDefault(c => !c.destroyed && c.GetType().Name == typeName);
		public Component[] GetComponents(Type t) => comps.Where(c => !c.destroyed && t.IsInstanceOfType(c)).ToArray();
		public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
		public Component GetComponentInChildren(Type t) => Tree().Where(g => g.activeInHierarchy).Select(g => g.GetComponent(t)).FirstOrDefault(c => c != null);
		public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) =>
			Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents(t)).ToArray();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public void SendMessage(string method) => SendMessage(method, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string method, object value) => SendMessage(method, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string method, SendMessageOptions options) => SendMessage(method, null, options);
		public void SendMessage(string method, object value, SendMessageOptions options) {
			bool received = false;
			foreach (Component c in comps.ToArray()) if (!c.destroyed && c is MonoBehaviour) received |= Engine.Call(c, method, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver on " + name);
		}
		/// <summary>
		/// The options argument is ignored and each object is sent DontRequireReceiver, so nothing
		/// is logged when no script receives the message; in Unity the default RequireReceiver logs
		/// an error then.
		/// </summary>
		public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			foreach (GameObject g in Tree().Where(g => g.activeInHierarchy).ToList()) g.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
		}
		public static GameObject Find(string path) {
			string[] parts = path.TrimStart('/').Split('/');
			string rest = string.Join("/", parts.Skip(1));
			foreach (GameObject g in Engine.objects.Where(g => g.Live && g.name == parts[0] && (!path.StartsWith("/") || g.transform.parent == null))) {
				GameObject found = parts.Length == 1 ? g : g.transform.Find(rest)?.gameObject;
				if (found != null && found.Live) return found;
			}
			return null;
		}
	}

	public partial class Component : Object {
		internal GameObject gameObjectField;
		internal bool awoken, started;
		public GameObject gameObject => gameObjectField;
		public Transform transform => gameObjectField.transform;
		public override string name { get => gameObjectField?.name ?? base.name; set { if (gameObjectField != null) gameObjectField.name = value; else base.name = value; } }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public bool CompareTag(string t) => gameObject.tag == t;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(string t) => gameObject.GetComponent(t);
		public Component[] GetComponents(Type t) => gameObject.GetComponents(t);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => gameObject.GetComponentsInChildren(t, includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string m) => gameObject.SendMessage(m);
		public void SendMessage(string m, object v) => gameObject.SendMessage(m, v);
		public void SendMessage(string m, SendMessageOptions o) => gameObject.SendMessage(m, o);
		public void SendMessage(string m, object v, SendMessageOptions o) => gameObject.SendMessage(m, v, o);
		public void BroadcastMessage(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => gameObject.BroadcastMessage(m, v, o);
	}

	public partial class Behaviour : Component {
		internal bool enabledField = true, enableSent;
		public bool enabled {
			get => enabledField;
			set {
				if (value == enabledField) return;
				enabledField = value;
				if (awoken && gameObject.activeInHierarchy) Engine.SetEnabled(this, value);
			}
		}
		public bool isActiveAndEnabled => enabledField && gameObject.activeInHierarchy;
	}

	public partial class YieldInstruction { }
	public partial class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public partial class WaitForEndOfFrame : YieldInstruction { }
	public partial class WaitForFixedUpdate : YieldInstruction { }
	public sealed partial class Coroutine : YieldInstruction {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal object waitingFor;
		internal float resumeAt;
		internal int yieldFrame;
		internal bool done;
	}

	public partial class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine { routine = routine, owner = this };
			Engine.coroutines.Add(c);
			Engine.Step(c);
			return c;
		}
		public Coroutine StartCoroutine(string method) => StartCoroutine((IEnumerator)Engine.Method(GetType(), method, false).Invoke(this, null));
		public void StopCoroutine(Coroutine c) { if (c != null) c.done = true; }
		/// <summary>
		/// Stops every coroutine running this enumerator, whichever behaviour started it, while
		/// Unity's StopCoroutine stops only those on the behaviour it is called on.
		/// </summary>
		public void StopCoroutine(IEnumerator r) { foreach (Coroutine c in Engine.coroutines) if (c.routine == r) c.done = true; }
		public static void print(object message) => Debug.Log(message);
	}

	public partial class Transform : Component, IEnumerable {
		internal Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		public Transform parent { get => parentField; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 pos = position; Quaternion rot = rotation;
			parentField?.children.Remove(this);
			parentField = p;
			p?.children.Add(this);
			// Only world position and rotation are kept; localScale stays unchanged, whereas
			// Unity's worldPositionStays also adjusts the local scale so the world scale stays the
			// same.
			if (worldPositionStays) { position = pos; rotation = rot; }
		}
		public Transform root => parentField == null ? this : parentField.root;
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				t = t.children.FirstOrDefault(c => !c.destroyed && c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public bool IsChildOf(Transform p) => this == p || (parentField != null && parentField.IsChildOf(p));
		public Vector3 lossyScale => parentField == null ? localScale : Vector3.Scale(parentField.lossyScale, localScale);
		public Vector3 position {
			get => parentField == null ? localPosition : parentField.TransformPoint(localPosition);
			set => localPosition = parentField == null ? value : parentField.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parentField == null ? localRotation : parentField.rotation * localRotation;
			set => localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localRotation * Vector3.Scale(localScale, p) + localPosition;
			return parentField == null ? local : parentField.TransformPoint(local);
		}
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (parentField != null) p = parentField.InverseTransformPoint(p);
			Vector3 q = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(Div(q.x, localScale.x), Div(q.y, localScale.y), Div(q.z, localScale.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 TransformDirection(float x, float y, float z) => rotation * new Vector3(x, y, z);
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		public Vector3 InverseTransformDirection(float x, float y, float z) => InverseTransformDirection(new Vector3(x, y, z));
		public void Translate(Vector3 v) => Translate(v, Space.Self);
		public void Translate(Vector3 v, Space space) => position += space == Space.Self ? TransformDirection(v) : v;
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void Translate(float x, float y, float z, Space space) => Translate(new Vector3(x, y, z), space);
		public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
		public void Rotate(Vector3 euler, Space space) {
			Quaternion q = Quaternion.Euler(euler);
			if (space == Space.Self) localRotation = localRotation * q; else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public void Rotate(float x, float y, float z, Space space) => Rotate(new Vector3(x, y, z), space);
		public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
		public void Rotate(Vector3 axis, float angle, Space space) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (space == Space.Self) localRotation = localRotation * q; else rotation = q * rotation;
		}
		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
		public void LookAt(Transform target, Vector3 up) => LookAt(target.position, up);
		public void LookAt(Vector3 p) => LookAt(p, Vector3.up);
		public void LookAt(Vector3 p, Vector3 up) { if (p != position) rotation = Quaternion.LookRotation(p - position, up); }
	}

	public static partial class Time {
		public static float time, fixedTime, timeSinceLevelLoad, realtimeSinceStartup, timeScale = 1, fixedDeltaTime = 0.02f;
		public static int frameCount;
		internal static bool inFixed;
		public static float deltaTime => inFixed ? fixedDeltaTime : Engine.DeltaTime * timeScale;
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Hindi, Unknown }

	public static partial class Application {
		internal static bool quitting, quitCancelled, quitAgain;
		/// <summary>
		/// Platform and language are fixed values that only the host changes, where Unity reports
		/// the platform and system language the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/');
		public static string persistentDataPath => Engine.Home;
		public static string loadedLevelName => SceneManagement.SceneManager.GetActiveScene().name;
		public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
		/// <summary>
		/// Only logs the address; Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
		public static void CancelQuit() => quitCancelled = true;
		/// <summary>
		/// Sends OnApplicationQuit; a script may cancel and quit again itself. A quit asked for while the message
		/// goes round is taken at the end of the frame, and sends it again. Prefs are saved on quit.
		/// </summary>
		public static void Quit() {
			if (quitting) { quitAgain = true; return; }
			quitting = true; quitCancelled = quitAgain = false;
			foreach (Component c in Engine.components.ToList()) if (c is MonoBehaviour && c.gameObject.Live) Engine.Call(c, "OnApplicationQuit", null, false);
			quitting = false;
			if (!quitCancelled) { PlayerPrefs.Save(); Engine.quitted = true; quitAgain = false; }
		}
	}

	public static partial class Screen {
		/// <summary>
		/// Fixed sizes that nothing here changes; Unity reports the current window or screen
		/// resolution.
		/// </summary>
		public static int width = 1280, height = 720;
	}

	public static partial class Debug {
		public static void Log(object message) => Console.Error.WriteLine(message);
		public static void LogWarning(object message) => Console.Error.WriteLine("warning: " + message);
		public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
		/// <summary>
		/// These draw nothing; in Unity they draw lines in the Scene view, and in the Game view
		/// when gizmos are on.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color c) { }
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
	}

	public static partial class SystemInfo {
		/// <summary>
		/// A lowercase hex SHA-1 of the machine name, so two machines with the same name get the
		/// same value; Unity derives its identifier from device or system IDs.
		/// </summary>
		public static string deviceUniqueIdentifier =>
			Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
	}

	/// <summary>Kept in a file under $HOME and written on Save (and on quit).</summary>
	public static partial class PlayerPrefs {
		static Dictionary<string, object> prefs;
		static string FilePath => Path.Combine(Engine.Home, ".game-prefs");
		static Dictionary<string, object> Prefs {
			get {
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath)) foreach (string line in File.ReadAllLines(FilePath)) {
					string[] p = line.Split('\t', 3);
					if (p.Length < 3) continue;
					string v = p[2].Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
					prefs[p[1]] = p[0] == "i" ? int.Parse(v) : p[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
				}
				return prefs;
			}
		}
		internal static void Reset() => prefs = null;
		public static void Save() {
			Directory.CreateDirectory(Engine.Home);
			File.WriteAllLines(FilePath, Prefs.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + kv.Key + "\t" +
				Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t")));
		}
		public static int GetInt(string key, int def = 0) => Prefs.TryGetValue(key, out object v) && v is int i ? i : def;
		public static float GetFloat(string key, float def = 0) => Prefs.TryGetValue(key, out object v) && v is float f ? f : def;
		public static string GetString(string key, string def = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : def;
		public static void SetInt(string key, int v) => Prefs[key] = v;
		public static void SetFloat(string key, float v) => Prefs[key] = v;
		public static void SetString(string key, string v) => Prefs[key] = v ?? string.Empty;
		public static void DeleteKey(string key) => Prefs.Remove(key);
	}

	public partial class TextAsset : Object {
		public string text;
		public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
	}

	public static partial class Resources {
		/// <summary>Resources/&lt;path&gt;.txt beside the program, as a TextAsset; null when missing.</summary>
		public static Object Load(string path) {
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } : null;
		}
		/// <summary>
		/// The type argument is ignored, so a request for any type gets the TextAsset from the .txt
		/// file, or null; Unity returns only an asset of the requested type.
		/// </summary>
		public static Object Load(string path, Type t) => Load(path);
		public static T Load<T>(string path) where T : Object => Load(path) as T;
		/// <summary>
		/// Unloads nothing and returns an operation that is already done; Unity frees assets that
		/// nothing references and finishes later.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}
	public partial class AsyncOperation : YieldInstruction { public bool isDone => true; }

	/// <summary>
	/// SerializeField and HideInInspector change nothing here: CopyFields copies private fields
	/// with or without SerializeField, while Unity's Instantiate copies only serialized fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

	/// <summary>
	/// The host's side of the stand-in: scene builders, the frame loop, and the bookkeeping of objects,
	/// messages and coroutines. A frame runs in Unity's order: Start, FixedUpdate steps with physics,
	/// Update, coroutines, LateUpdate, OnGUI, then destroys and a pending scene load.
	/// </summary>
	public static class Engine {
		public static float DeltaTime = 1f / 60f;
		public static readonly string[] LayerNames = LayerMask.names.Concat(new string[26]).ToArray();
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		static List<Component> startQueue = new List<Component>();
		internal static string activeScene = string.Empty, pendingScene;
		internal static bool quitted, building;
		static float fixedAccumulator, levelLoadTime;
		public static string Home => Environment.GetEnvironmentVariable("HOME") ?? AppContext.BaseDirectory;
		public static bool Quitted => quitted;
		public static string ActiveScene => activeScene;

		/// <summary>Forgets every object and all engine state, for a fresh start (tests).</summary>
		public static void Reset() {
			objects.Clear(); components.Clear(); coroutines.Clear(); destroyQueue.Clear(); startQueue.Clear();
			activeScene = string.Empty; pendingScene = null; quitted = Application.quitAgain = false; building = false;
			Time.time = Time.fixedTime = Time.timeSinceLevelLoad = 0; Time.frameCount = 0; fixedAccumulator = levelLoadTime = 0;
			PlayerPrefs.Reset();
		}

		/// <summary>Marks a hierarchy as an asset (a prefab): it gets no messages and is not found; copies of it are live.</summary>
		public static GameObject Asset(GameObject go) { foreach (GameObject g in go.Tree()) g.asset = true; return go; }

		public static IEnumerable<T> All<T>() where T : class => components.Where(c => !c.destroyed && c.gameObject.Live).OfType<T>();

		/// <summary>Loads a scene now: every root not kept is destroyed, then the scene's builder runs and its objects wake.</summary>
		public static void LoadScene(string name) {
			foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.kept && !g.destroyed).ToList()) DestroyNow(g);
			activeScene = name;
			levelLoadTime = Time.time; Time.timeSinceLevelLoad = 0;
			building = true;
			try { if (Scenes.TryGetValue(name, out Action build)) build(); else Debug.LogWarning("no builder for scene " + name); }
			finally { building = false; }
			foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList()) Wake(g);
		}

		/// <summary>Runs one frame.</summary>
		public static void Frame() {
			Time.frameCount++;
			Time.time += DeltaTime * Time.timeScale;
			// Grows by the frame step rather than wall-clock time, so a frame that takes long in
			// real time still adds only DeltaTime; in Unity this is real time since startup.
			Time.realtimeSinceStartup += DeltaTime;
			Time.timeSinceLevelLoad = Time.time - levelLoadTime;
			Network.Poll();
			RunStarts();
			fixedAccumulator += DeltaTime * Time.timeScale;
			while (fixedAccumulator >= Time.fixedDeltaTime) {
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixed = true;
				try { Broadcast("FixedUpdate"); Physics.Simulate(Time.fixedDeltaTime); } finally { Time.inFixed = false; }
			}
			Broadcast("Update");
			foreach (Coroutine c in coroutines.ToList()) if (!c.done && Ready(c)) Step(c);
			coroutines.RemoveAll(c => c.done);
			Broadcast("LateUpdate");
			GUI.BeginFrame();
			try { Broadcast("OnGUI"); } finally { GUI.EndFrame(); }
			Input.EndFrame();
			foreach (var d in destroyQueue.ToList()) if (d.at <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.obj); }
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadScene(s); }
			if (Application.quitAgain) { Application.quitAgain = false; Application.Quit(); }
		}

		/// <summary>Runs frames for the given game seconds (or until quit).</summary>
		public static void Run(float seconds) {
			for (int n = Mathf.RoundToInt(seconds / DeltaTime); n > 0 && !quitted; n--) Frame();
		}

		static void RunStarts() {
			while (startQueue.Count > 0) {
				List<Component> batch = startQueue.Where(c => c.destroyed || ((Behaviour)c).isActiveAndEnabled).ToList();
				if (batch.Count == 0) break;
				startQueue.RemoveAll(batch.Contains);
				foreach (Component c in batch) if (!c.destroyed && !c.started) { c.started = true; Call(c, "Start", null, false); }
			}
		}

		static void Broadcast(string method) {
			foreach (Component c in components.ToArray())
				if (c.started && c is Behaviour b && b.enabledField && !c.destroyed && c.gameObject.Live) {
					if (method == "OnGUI") { if (Method(c.GetType(), method, false) == null) continue; GUI.BeginScript(); }
					Call(c, method, null, false);
				}
		}

		internal static void Wake(GameObject go) {
			if (building || go.asset || go.destroyed || !go.activeInHierarchy) return;
			foreach (GameObject g in go.Tree().ToList()) {
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.comps.ToArray()) {
					if (c.destroyed) continue;
					if (!c.awoken) {
						c.awoken = true;
						if (c is MonoBehaviour) startQueue.Add(c);
						Call(c, "Awake", null, false);
					}
					if (c is Behaviour b && b.enabledField && !b.enableSent) { b.enableSent = true; Call(c, "OnEnable", null, false); }
				}
			}
		}

		internal static void ActiveChanged(GameObject go, bool nowActive) {
			if (nowActive) { Wake(go); return; }
			foreach (GameObject g in go.Tree().ToList()) foreach (Component c in g.comps.ToArray())
				if (c is Behaviour b && b.enableSent) { b.enableSent = false; Call(c, "OnDisable", null, false); }
			foreach (Coroutine c in coroutines) if (!c.owner.gameObject.activeInHierarchy) c.done = true;
		}

		internal static void SetEnabled(Behaviour b, bool on) {
			if (on) { if (!b.enableSent) { b.enableSent = true; Call(b, "OnEnable", null, false); } }
			else if (b.enableSent) { b.enableSent = false; Call(b, "OnDisable", null, false); }
		}

		internal static void DestroyNow(Object o) {
			if (o is null || o.destroyed) return;
			if (o is GameObject go) {
				foreach (GameObject g in go.Tree().Reverse().ToList()) {
					foreach (Component c in g.comps.ToArray()) DestroyComponent(c);
					g.destroyed = true;
					objects.Remove(g);
				}
				go.transform.parentField?.children.Remove(go.transform);
			} else if (o is Transform t) DestroyNow(t.gameObject);
			else if (o is Component c) { DestroyComponent(c); c.gameObject.comps.Remove(c); }
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c) {
			if (c.destroyed) return;
			if (c is Behaviour b && b.enableSent) { b.enableSent = false; Call(c, "OnDisable", null, false); }
			if (c.awoken) Call(c, "OnDestroy", null, false);
			c.destroyed = true;
			components.Remove(c);
			foreach (Coroutine co in coroutines) if (co.owner == c) co.done = true;
		}

		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static MethodInfo Method(Type t, string name, bool withArg) {
			if (methods.TryGetValue((t, name, withArg), out MethodInfo m)) return m;
			for (Type k = t; k != null && m == null; k = k.BaseType)
				m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1)
					.OrderBy(x => withArg == (x.GetParameters().Length == 1) ? 0 : 1).FirstOrDefault();
			return methods[(t, name, withArg)] = m;
		}

		/// <summary>Calls a message on a component by reflection; a returned IEnumerator runs as a coroutine. Script exceptions are logged.</summary>
		internal static bool Call(Component c, string name, object arg, bool withArg) {
			MethodInfo m = Method(c.GetType(), name, withArg);
			if (m == null) return false;
			try {
				object r = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
				if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
			} catch (TargetInvocationException ex) {
				Debug.LogError(c.GetType().Name + "." + name + ": " + ex.InnerException);
			}
			return true;
		}

		static bool Ready(Coroutine c) {
			switch (c.waitingFor) {
				case WaitForSeconds _: return Time.time >= c.resumeAt;
				case Coroutine child: return child.done;
				// WaitForEndOfFrame and WaitForFixedUpdate resume after the next frame's Update,
				// just as yield null does; Unity resumes the first at the end of the same frame
				// and the second after the next FixedUpdate.
				case null: case YieldInstruction _: return Time.frameCount > c.yieldFrame;
				default:
					PropertyInfo p = c.waitingFor.GetType().GetProperty("isDone");
					return p == null ? Time.frameCount > c.yieldFrame : (bool)p.GetValue(c.waitingFor);
			}
		}

		internal static void Step(Coroutine c) {
			if (c.owner == null || c.owner.destroyed) { c.done = true; return; }
			bool more;
			try { more = c.routine.MoveNext(); } catch (Exception ex) { Debug.LogError("coroutine " + c.owner.GetType().Name + ": " + ex); more = false; }
			if (!more) { c.done = true; return; }
			object y = c.routine.Current;
			c.yieldFrame = Time.frameCount;
			if (y is IEnumerator inner) y = c.owner.StartCoroutine(inner);
			if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
			c.waitingFor = y;
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return original.CloneObject();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(src, null, map);
			foreach (var pair in map.ToList()) if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			Wake(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(src.transform.parent == null && parent == null ? src.name + "(Clone)" : src.name) { layer = src.layer, tag = src.tag, activeField = src.activeField };
			map[src] = g; map[src.transform] = g.transform;
			g.transform.parentField = parent; parent?.children.Add(g.transform);
			g.transform.localPosition = src.transform.localPosition; g.transform.localRotation = src.transform.localRotation; g.transform.localScale = src.transform.localScale;
			foreach (Component c in src.comps) if (!(c is Transform) && !c.destroyed) {
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObjectField = g; g.comps.Add(n); components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children) CopyTree(child.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized && t.Assembly != typeof(Engine).Assembly) continue;
					if (f.Name == "enableSent") continue;
					Type ft = f.FieldType;
					object v = f.GetValue(from);
					if (v is Object o) v = map.TryGetValue(o, out Object m) ? m : o;
					else if (v is Array a) {
						Array n = (Array)a.Clone();
						for (int i = 0; i < n.Length; i++) if (n.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) n.SetValue(me, i);
						v = n;
					} else if (!(ft.IsValueType || ft == typeof(string) || ft.IsEnum || v == null)) continue;
					f.SetValue(to, v);
				}
		}
	}
}

namespace UnityEngine.SceneManagement {
	public partial struct Scene {
		public string name;
	}
	public static partial class SceneManager {
		public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadScene(string name) => Engine.pendingScene = name;
	}
}
