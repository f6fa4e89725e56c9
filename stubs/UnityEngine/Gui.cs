// Stand-in for the Unity engine: immediate-mode GUI and input, recorded for the screen dump and fed by the host.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Emulates Unity's immediate-mode GUI and input for a host-driven loop. Host calls queue keys,
	/// buttons, axes, presses and touches, Input.BeginFrame makes them this frame's state,
	/// Input.Events turns that state into the events OnGUI sees, and Input.EndFrame clears the
	/// one-frame flags. GUI calls record what they draw through Engine.Draw instead of rendering
	/// it.
	/// </summary>
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

	public class Event
	{
		public static Event current;
		public EventType type;
		internal EventType rawType;
		public int button;
		public string keyName;
		public bool isMouse { get { return rawType == EventType.MouseDown || rawType == EventType.MouseUp || rawType == EventType.MouseDrag; } }
		public void Use() { type = EventType.Used; }
	}

	[Serializable]
	public class GUIStyle
	{
		public string name;
		public GUIStyle() { }
		public GUIStyle(string name) { this.name = name; }
	}

	public class GUISkin : Object
	{
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix;
		public static GUISkin skin;

		public static int depth
		{
			get { return Engine.guiOwner != null ? Engine.guiOwner.guiDepth : 0; }
			set { if (Engine.guiOwner != null) Engine.guiOwner.guiDepth = value; }
		}

		static string Quote(string s) { return "\"" + (s ?? "").Replace("\n", "\\n") + "\""; }
		static string Name(Texture t) { return t == null ? "(none)" : t.name; }

		public static void DrawTexture(Rect r, Texture t) { if (t != null) Engine.Draw(r, "texture " + t.name + " {rect}"); }
		public static void DrawTexture(Rect r, Texture t, ScaleMode mode) { DrawTexture(r, t); }
		public static void DrawTexture(Rect r, Texture t, ScaleMode mode, bool alphaBlend) { DrawTexture(r, t); }
		public static void Label(Rect r, string text, GUIStyle style) { Engine.Draw(r, "label {rect} " + Quote(text)); }

		static bool Clicked(Rect r)
		{
			Event e = Event.current;
			// Only the release has to be inside the rect, unlike Unity, which also needs the press
			// to have started on the same button.
			if (e != null && e.type == EventType.MouseUp && e.button == 0 && r.Contains(Input.GuiMouse)) {
				e.Use();
				return true;
			}
			return false;
		}

		public static bool Button(Rect r, string text, GUIStyle style)
		{
			Engine.Draw(r, "button {rect} " + Quote(text));
			return Clicked(r);
		}
		public static bool Button(Rect r, Texture image)
		{
			Engine.Draw(r, "button {rect} " + Name(image));
			return Clicked(r);
		}

		/// <summary>Takes typed text while it holds focus: the last mouse press inside it.</summary>
		public static string TextField(Rect r, string text)
		{
			int id = Engine.NextFieldId();
			Event e = Event.current;
			if (e != null && e.type == EventType.MouseDown && r.Contains(Input.GuiMouse)) {
				Engine.fieldFocus = id;
				Engine.focusClaimed = true;
			}
			bool focused = Engine.fieldFocus == id;
			if (focused && e != null && e.type == EventType.Repaint) {
				if (Input.GetKeyDown("backspace") && !string.IsNullOrEmpty(text)) text = text.Substring(0, text.Length - 1);
				if (Engine.typed != null) {
					text = (text ?? "") + Engine.typed;
					Engine.typed = null;
				}
			}
			Engine.Draw(r, "field {rect} " + Quote(text) + (focused ? " focus" : ""));
			return text;
		}

		/// <summary>Follows the mouse's height while the mouse is held after a press inside it.</summary>
		public static float VerticalSlider(Rect r, float value, float top, float bottom)
		{
			int id = Engine.NextFieldId();
			Event e = Event.current;
			if (e != null && e.type == EventType.MouseDown && r.Contains(Input.GuiMouse)) {
				Engine.sliderHeld = id;
				e.Use();
			}
			if (Engine.sliderHeld == id) {
				value = Mathf.Lerp(top, bottom, (Input.GuiMouse.y - r.y) / r.height);
				if (!Input.GetMouseButton(0)) Engine.sliderHeld = null;
			}
			Engine.Draw(r, string.Format(CultureInfo.InvariantCulture, "slider {{rect}} {0:0.##}", value));
			return value;
		}
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, C = 99, V = 118, Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), queuedKeys = new HashSet<string>();
		static HashSet<string> buttons = new HashSet<string>(), queuedButtons = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>(), queuedAxes = new Dictionary<string, float>();
		static bool mouseHeld, mouseDown, mouseUp, mouseMoved, pressQueued, releaseQueued;
		public static Vector3 mousePosition;
		static Touch[] queuedTouches;
		public static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int i) { return touches[i]; }

		internal static Vector2 GuiMouse { get { return new Vector2(mousePosition.x, Screen.height - mousePosition.y); } }

		static string Name(KeyCode k)
		{
			string n = k.ToString();
			return (n.EndsWith("Arrow") ? n.Substring(0, n.Length - 5) : n).ToLowerInvariant();
		}

		public static bool GetKey(KeyCode k) { return held.Contains(Name(k)) || down.Contains(Name(k)); }
		public static bool GetKeyDown(KeyCode k) { return down.Contains(Name(k)); }
		public static bool GetKeyDown(string k) { return down.Contains(k); }
		public static bool GetButtonDown(string name) { return buttons.Contains(name); }
		/// <summary>
		/// Any button but 0 always reads as not held, pressed or released, while Unity tracks the
		/// other mouse buttons too.
		/// </summary>
		public static bool GetMouseButton(int b) { return b == 0 && (mouseHeld || mouseDown); }
		public static bool GetMouseButtonDown(int b) { return b == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && mouseUp; }

		public static float GetAxis(string name)
		{
			float v;
			if (axes.TryGetValue(name, out v)) return v;
			// Keys give a raw -1, 0 or 1 at once, and an unknown axis gives 0, unlike Unity, which
			// smooths keyboard axes and throws for an axis that is not set up.
			if (name == "Horizontal") return (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0);
			if (name == "Vertical") return (GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.DownArrow) ? 1 : 0);
			return 0;
		}

		internal static void Press(float x, float y) { mousePosition = new Vector3(x, Screen.height - y, 0); pressQueued = true; }
		internal static void Move(float x, float y) { mousePosition = new Vector3(x, Screen.height - y, 0); mouseMoved = true; }
		internal static void Release(float x, float y) { mousePosition = new Vector3(x, Screen.height - y, 0); releaseQueued = true; }
		internal static void QueueTouches(Touch[] t) { queuedTouches = t; }
		internal static void QueueKey(string k) { queuedKeys.Add(k); }
		internal static void QueueButton(string b) { queuedButtons.Add(b); }
		internal static void QueueAxis(string a, float v) { queuedAxes[a] = v; }
		internal static void HoldKey(string k, bool on)
		{
			if (on) {
				if (held.Add(k)) queuedKeys.Add(k);
			} else held.Remove(k);
		}

		internal static void BeginFrame()
		{
			down = queuedKeys;
			queuedKeys = new HashSet<string>();
			buttons = queuedButtons;
			queuedButtons = new HashSet<string>();
			axes = queuedAxes;
			queuedAxes = new Dictionary<string, float>();
			mouseDown = pressQueued;
			mouseUp = releaseQueued;
			if (mouseDown) mouseHeld = true;
			if (mouseUp) mouseHeld = false;
			pressQueued = releaseQueued = false;
			// On a handheld the pointer is also the first touch, unless the host sends touches of its own.
			if (queuedTouches != null) touches = queuedTouches;
			else if (Engine.device == DeviceType.Handheld && (mouseDown || mouseUp || mouseHeld))
				touches = new[] { new Touch { position = mousePosition, phase = mouseDown ? TouchPhase.Began : mouseUp ? TouchPhase.Ended : mouseMoved ? TouchPhase.Moved : TouchPhase.Stationary } };
			else touches = new Touch[0];
			queuedTouches = null;
		}

		internal static IEnumerable<Event> Events()
		{
			List<Event> list = new List<Event>();
			if (mouseDown) list.Add(new Event { type = EventType.MouseDown, rawType = EventType.MouseDown });
			if (mouseMoved && mouseHeld) list.Add(new Event { type = EventType.MouseDrag, rawType = EventType.MouseDrag });
			if (mouseUp) list.Add(new Event { type = EventType.MouseUp, rawType = EventType.MouseUp });
			foreach (string k in down) list.Add(new Event { type = EventType.KeyDown, rawType = EventType.KeyDown, keyName = k });
			return list;
		}

		internal static void EndFrame()
		{
			mouseDown = mouseUp = mouseMoved = false;
			down.Clear();
			buttons.Clear();
			axes.Clear();
		}

		internal static void Reset()
		{
			held.Clear();
			queuedKeys.Clear();
			queuedButtons.Clear();
			queuedAxes.Clear();
			EndFrame();
			mouseHeld = pressQueued = releaseQueued = false;
			mousePosition = Vector3.zero;
			touches = new Touch[0];
			queuedTouches = null;
		}
	}
}
