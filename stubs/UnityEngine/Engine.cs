// Stand-in for the Unity engine: the player loop, scenes, instantiation, coroutines, and the calls the host and tests use to drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Drives a simulated Unity player loop in fixed 1/60 s frames for a host or tests. Scenes are
	/// registered builder actions. LoadScene destroys objects whose root is not kept, runs the
	/// builder with Awake held back, then wakes every behaviour and notifies it. Frame runs Start,
	/// FixedUpdate with Physics.Step, Update, coroutines and OnGUI, then flushes queued destroys
	/// and any pending load. Instantiate clones a tree and remaps references to the cloned objects,
	/// and the control methods at the end feed input and run frames.
	/// </summary>
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		static List<GameObject> all = new List<GameObject>();
		static List<Object> destroyQueue = new List<Object>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string pendingLoad;
		static int building, frame;
		internal static List<string> drawn = new List<string>();
		internal static int fieldFocus = -1, fieldIndex;
		internal static int? sliderHeld;
		internal static bool focusClaimed;
		internal static string typed;
		internal static MonoBehaviour guiOwner;

		public static List<string> log = new List<string>();
		public static List<string> errors = new List<string>();
		public static bool quit;
		public static bool echo;
		public static string dataPath = Path.Combine(Path.GetTempPath(), "game-data");
		public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static DeviceType device = DeviceType.Desktop;
		public static List<string> screen = new List<string>();

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>A prefab root: it and its children stay outside every scene until instantiated.</summary>
		public static GameObject Prefab(string name)
		{
			GameObject g = new GameObject(name);
			g.prefab = true;
			return g;
		}

		internal static void Register(GameObject g) { all.Add(g); }

		internal static IEnumerable<GameObject> Live()
		{
			all.RemoveAll(g => g.destroyed);
			return all.Where(g => g.inScene).ToArray();
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in Live())
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour && !c.destroyed) list.Add((MonoBehaviour)c);
			return list;
		}

		internal static void Added(Component c)
		{
			Defaults(c);
			if (building == 0 && c is MonoBehaviour && c.gameObject.inScene && c.gameObject.activeInHierarchy)
				Awake((MonoBehaviour)c);
		}

		/// <summary>As Unity's serializer leaves a script's fields: strings empty, arrays empty, serializable classes made.</summary>
		static void Defaults(Component c)
		{
			if (c.GetType().Assembly == typeof(Engine).Assembly) return;
			for (Type type = c.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.GetCustomAttribute<NonSerializedAttribute>() != null || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.GetValue(c) != null) continue;
					Type t = f.FieldType;
					if (t == typeof(string)) f.SetValue(c, "");
					else if (t.IsArray) f.SetValue(c, System.Array.CreateInstance(t.GetElementType(), 0));
					else if (t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null && !typeof(IEnumerable).IsAssignableFrom(t))
						f.SetValue(c, Activator.CreateInstance(t));
				}
		}

		internal static void WakeHierarchy(GameObject g)
		{
			if (building > 0 || !g.inScene || !g.activeInHierarchy) return;
			foreach (Component c in g.GetComponentsInChildren(typeof(MonoBehaviour)))
				Awake((MonoBehaviour)c);
		}

		static void Awake(MonoBehaviour b)
		{
			if (b.awoken || b.destroyed) return;
			b.awoken = true;
			Send(b, "Awake");
		}

		/// <summary>The message's method on the type or a base, looked up once.</summary>
		static MethodInfo Find(Type type, string message, int arguments)
		{
			string key = type.FullName + "." + message + "/" + arguments;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m)) {
				for (Type t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == message && x.GetParameters().Length == arguments);
				methods[key] = m;
			}
			return m;
		}

		internal static object Send(Component target, string message, params object[] args)
		{
			MethodInfo m = Find(target.GetType(), message, args.Length);
			if (m == null) return null;
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Error(e.InnerException);
				return null;
			}
		}

		static void Error(Exception e)
		{
			errors.Add(e.ToString());
			Console.Error.WriteLine(e);
		}

		internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			if (g == null && !(o is Component)) { o.destroyed = true; return; }
			foreach (Component c in g != null ? g.components.ToArray() : new[] { (Component)o })
				if (c is MonoBehaviour && ((MonoBehaviour)c).awoken && !c.destroyed) Send(c, "OnDestroy");
			if (g != null) {
				foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in g.components) c.destroyed = true;
				g.destroyed = true;
				Transform p = g.transform.parent;
				if (p != null) p.children.Remove(g.transform);
			} else {
				Component c = (Component)o;
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
		}

		static void FlushDestroys()
		{
			while (destroyQueue.Count > 0) {
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
			coroutines.RemoveAll(c => c.done || c.owner.destroyed);
		}

		public static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build)) {
				Error(new ArgumentException("Scene '" + name + "' is not registered"));
				return;
			}
			foreach (GameObject g in Live())
				if (!g.transform.root.gameObject.keep) DestroyNow(g);
			FlushDestroys();
			Application.loadedLevelName = name;
			foreach (KeyValuePair<string, Action> s in scenes)
				if (string.Equals(s.Key, name, StringComparison.OrdinalIgnoreCase)) Application.loadedLevelName = s.Key;
			Time.timeSinceLevelLoad = 0;
			building++;
			try {
				build();
			} finally {
				building--;
			}
			foreach (MonoBehaviour b in Behaviours()) Awake(b);
			FlushDestroys();
			// OnLevelWasLoaded always gets 0 here, while Unity passes the index of the loaded
			// level.
			foreach (MonoBehaviour b in Behaviours()) Send(b, "OnLevelWasLoaded", 0);
		}

		internal static void RequestLoad(string name) { pendingLoad = name; }

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			building++;
			GameObject clone;
			try {
				clone = CloneTree(src, map);
				foreach (KeyValuePair<Object, Object> pair in map.ToArray())
					if (pair.Key is Component) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			} finally {
				building--;
			}
			clone.name = src.name + "(Clone)";
			clone.transform.position = position ?? src.transform.position;
			clone.transform.rotation = rotation ?? src.transform.rotation;
			WakeHierarchy(clone);
			Object result;
			return map.TryGetValue(original, out result) ? result : clone;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name);
			map[src] = g;
			g.tag = src.tag;
			g.layer = src.layer;
			g.activeSelf = src.activeSelf;
			Transform t = g.transform;
			map[src.transform] = t;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType());
				copy.gameObject = g;
				g.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.children)
				CloneTree(child.gameObject, map).transform.SetParentRaw(t);
			return g;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Transform) return;
			for (Type type = from.GetType(); type != typeof(Component); type = type.BaseType) {
				bool engine = type.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.Name == "awoken" || f.Name == "started" || f.Name == "guiDepth") continue;
					if (!engine && (f.GetCustomAttribute<NonSerializedAttribute>() != null || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
					object value = f.GetValue(from);
					// Collections other than arrays are not serialized: the clone keeps its own.
					if (!engine && value is ICollection && !(value is System.Array)) continue;
					f.SetValue(to, Remap(value, map));
				}
			}
			to.OnCloned();
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			if (o != null && map.TryGetValue(o, out mapped)) return mapped;
			System.Array a = value as System.Array;
			if (a != null) {
				System.Array copy = (System.Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			return value;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.lastFrame = frame;
			bool more;
			try {
				more = co.routine.MoveNext();
			} catch (Exception e) {
				Error(e);
				more = false;
			}
			if (!more) {
				co.done = true;
				return;
			}
			co.waiting = co.routine.Current;
			WaitForSeconds w = co.waiting as WaitForSeconds;
			if (w != null) co.waitUntil = Time.time + w.seconds;
		}

		static void TickCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done || co.lastFrame == frame) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) {
					co.done = true;
					continue;
				}
				// Only WaitForSeconds and an unfinished nested Coroutine hold a routine back. Any
				// other yielded value, WaitForEndOfFrame or WaitForFixedUpdate included, resumes
				// it in the next frame's pass after Update. Unity resumes those at the end of the
				// frame or after FixedUpdate.
				if (co.waiting is WaitForSeconds && Time.time < co.waitUntil) continue;
				if (co.waiting is Coroutine && !((Coroutine)co.waiting).done) continue;
				Step(co);
			}
		}

		/// <summary>Whether Destroy was called on the component or on its object or one above it this frame.</summary>
		static bool Doomed(Component c)
		{
			if (destroyQueue.Contains(c)) return true;
			for (Transform t = c.transform; t != null; t = t.parent)
				if (destroyQueue.Contains(t.gameObject)) return true;
			return false;
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in Behaviours()) {
				if (b.started || !b.enabled || !b.awoken || Doomed(b)) continue;
				b.started = true;
				IEnumerator routine = Send(b, "Start") as IEnumerator;
				if (routine != null) StartCoroutine(b, routine);
			}
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour b in Behaviours())
				if (b.enabled && b.started && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, message);
		}

		/// <summary>Runs one frame of 1/60 s: Start, FixedUpdate and physics, Update, coroutines, OnGUI for each input event and to draw, then destroys and a pending scene load.</summary>
		public static void Frame()
		{
			frame++;
			Input.BeginFrame();
			float dt = FrameTime * Time.timeScale;
			Time.deltaTime = dt;
			RunStarts();
			Time.time += dt;
			Time.timeSinceLevelLoad += dt;
			while (Time.timeScale > 0 && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f) {
				Time.fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Each("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = dt;
			Time.smoothDeltaTime = dt;
			RunStarts();
			Each("Update");
			TickCoroutines();
			Gui();
			Input.EndFrame();
			FlushDestroys();
			if (pendingLoad != null) {
				string name = pendingLoad;
				pendingLoad = null;
				LoadScene(name);
			}
		}

		static void Gui()
		{
			List<MonoBehaviour> list = Behaviours().Where(b => b.enabled && b.started && Find(b.GetType(), "OnGUI", 0) != null).ToList();
			List<MonoBehaviour> byDepth = list.OrderBy(b => b.guiDepth).ToList();
			foreach (Event e in Input.Events()) {
				focusClaimed = false;
				Event.current = e;
				foreach (MonoBehaviour b in byDepth) Gui(b);
				if (e.rawType == EventType.MouseDown && !focusClaimed) fieldFocus = -1;
			}
			drawn.Clear();
			// Each OnGUI runs once per input event and once for Repaint, with no Layout pass,
			// unlike Unity, which sends a Layout event before each of these.
			Event.current = new Event { type = EventType.Repaint };
			foreach (MonoBehaviour b in list.OrderByDescending(b => b.guiDepth)) Gui(b);
			Event.current = null;
			typed = null;
			screen = drawn.Select((line, i) => new { line, i }).OrderBy(x => YOf(x.line)).ThenBy(x => x.i).Select(x => x.line.Substring(x.line.IndexOf('|') + 1)).ToList();
		}

		static float YOf(string line) { return float.Parse(line.Substring(0, line.IndexOf('|')), CultureInfo.InvariantCulture); }

		static void Gui(MonoBehaviour b)
		{
			if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy) return;
			guiOwner = b;
			fieldIndex = 0;
			GUI.color = Color.white;
			Send(b, "OnGUI");
			guiOwner = null;
		}

		internal static int NextFieldId() { return (guiOwner == null ? 0 : guiOwner.GetHashCode()) * 31 + fieldIndex++; }

		internal static void Draw(Rect r, string what)
		{
			if (Event.current == null || Event.current.type != EventType.Repaint) return;
			string alpha = GUI.color.a < 0.995f ? string.Format(CultureInfo.InvariantCulture, " a={0:0.##}", Math.Max(0, GUI.color.a)) : "";
			drawn.Add(r.y.ToString(CultureInfo.InvariantCulture) + "|" + what.Replace("{rect}", r.ToString()) + alpha);
		}

		// Host and test controls.

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames && !quit; i++) Frame();
		}

		public static void Click(float x, float y)
		{
			Input.Press(x, y);
			Frame();
			Input.Release(x, y);
			Frame();
		}

		public static void Down(float x, float y) { Input.Press(x, y); Frame(); }
		public static void Move(float x, float y) { Input.Move(x, y); Frame(); }
		public static void Up(float x, float y) { Input.Release(x, y); Frame(); }
		/// <summary>Two touches centred on x, y (GUI coordinates), their distance going from from to to over ten frames, then both end.</summary>
		public static void Pinch(float x, float y, float from, float to)
		{
			const int steps = 10;
			for (int i = 0; i <= steps + 1; i++) {
				float d = from + (to - from) * Math.Min(i, steps) / steps;
				TouchPhase phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
				Input.QueueTouches(new[] { new Touch { position = new Vector2(x - d / 2, Screen.height - y), phase = phase }, new Touch { position = new Vector2(x + d / 2, Screen.height - y), phase = phase } });
				Frame();
			}
		}
		public static void Key(string name) { Input.QueueKey(name.ToLowerInvariant()); Frame(); }
		public static void Hold(string name) { Input.HoldKey(name.ToLowerInvariant(), true); }
		public static void Release(string name) { Input.HoldKey(name.ToLowerInvariant(), false); }
		public static void Axis(string name, float value) { Input.QueueAxis(name, value); Frame(); }
		public static void Button(string name) { Input.QueueButton(name); Frame(); }
		public static void TypeText(string text) { typed = text; Frame(); }

		public static void Quit()
		{
			PlayerPrefs.Save();
			quit = true;
		}

		/// <summary>Empties the world between tests: every object but the prefabs, coroutines, time, input, prefs and logs.</summary>
		public static void Reset()
		{
			foreach (GameObject g in Live()) DestroyNow(g);
			destroyQueue.Clear();
			coroutines.Clear();
			pendingLoad = null;
			quit = false;
			log.Clear();
			errors.Clear();
			screen.Clear();
			drawn.Clear();
			fieldFocus = -1;
			sliderHeld = null;
			device = DeviceType.Desktop;
			typed = null;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Unload();
			AudioListener.volume = 1;
			Application.loadedLevelName = "";
		}

		internal static void Log(string line)
		{
			log.Add(line);
			if (echo) Console.WriteLine("log: " + line);
		}
	}

	public static class Time
	{
		/// <summary>
		/// These are writable fields advanced by Engine.Frame in fixed steps, and smoothDeltaTime
		/// simply equals deltaTime. In Unity they are read-only, measured and smoothed values.
		/// </summary>
		public static float time, deltaTime, fixedTime, smoothDeltaTime, timeSinceLevelLoad;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1;
		internal static void Reset() { time = deltaTime = fixedTime = smoothDeltaTime = timeSinceLevelLoad = 0; timeScale = 1; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed, writable pixel sizes, unlike Unity's read-only properties that follow the real
		/// window.
		/// </summary>
		public static int width = 800;
		public static int height = 500;
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo
	{
		public static DeviceType deviceType { get { return Engine.device; } }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

	public static class Application
	{
		public static string loadedLevelName = "";
		/// <summary>
		/// Always LinuxPlayer and English here, whatever the machine, unlike Unity, which reports
		/// the running platform and the system language.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string persistentDataPath { get { return Engine.dataPath; } }
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		/// <summary>
		/// Only logs the address, while Unity opens it in a browser.
		/// </summary>
		public static void OpenURL(string url) { Engine.Log("OpenURL " + url); }
		public static void Quit() { Engine.Quit(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
	}

	/// <summary>
	/// Keeps prefs in one tab-separated, escaped text file under Engine.dataPath, read on first use
	/// and written only by Save (which Application.Quit also calls), unlike Unity, which uses the
	/// platform's own store.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string File { get { return Path.Combine(Engine.dataPath, "prefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null) {
					values = new Dictionary<string, string>();
					if (System.IO.File.Exists(File))
						foreach (string line in System.IO.File.ReadAllLines(File)) {
							int tab = line.IndexOf('\t');
							if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
						}
				}
				return values;
			}
		}

		internal static void Unload() { values = null; }

		public static int GetInt(string key, int def)
		{
			string v;
			return Values.TryGetValue(key, out v) ? int.Parse(v, CultureInfo.InvariantCulture) : def;
		}
		public static float GetFloat(string key, float def)
		{
			string v;
			return Values.TryGetValue(key, out v) ? float.Parse(v, CultureInfo.InvariantCulture) : def;
		}
		public static string GetString(string key, string def)
		{
			string v;
			return Values.TryGetValue(key, out v) ? v : def;
		}
		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void Save()
		{
			if (values == null) return;
			Directory.CreateDirectory(Engine.dataPath);
			System.IO.File.WriteAllLines(File, values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}
	}

	public class TextAsset : Object
	{
		/// <summary>
		/// A writable field here, while Unity's TextAsset.text is read-only.
		/// </summary>
		public string text;
	}

	public static class Resources
	{
		public static Object Load(string path, Type type)
		{
			// The type argument is ignored. It looks only for path plus ".xml" under
			// Engine.resourcesPath and returns a TextAsset, or null when there is no such file,
			// while Unity loads assets of the requested type.
			string file = Path.Combine(Engine.resourcesPath, path + ".xml");
			if (!File.Exists(file)) return null;
			return new TextAsset { name = path, text = File.ReadAllText(file) };
		}
	}
}
