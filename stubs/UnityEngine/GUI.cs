// Stands in for Unity's immediate-mode GUI (GUI, GUIUtility, GUISkin, GUIStyle) and the text components
// GUIText and TextMesh, without drawing: each OnGUI pass records the controls it draws (the screen), a
// pending click goes to the first enabled control under it and typed text to the focused text field.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public partial class GUIStyleState { public Color textColor = Color.black; }

	public partial class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
		// A style named by a string is the current skin's style of that name ("" is a plain style).
		public static implicit operator GUIStyle(string name) => GUI.skin.Find(name);
	}

	public partial class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(), toggle = new GUIStyle(),
			textField = new GUIStyle(), window = new GUIStyle();

		internal GUIStyle Find(string name)
		{
			switch (name.ToLowerInvariant()) {
				case "label": return label;
				case "button": return button;
				case "box": return box;
				case "toggle": return toggle;
				case "textfield": return textField;
				case "window": return window;
				default: return new GUIStyle();
			}
		}
	}

	public partial class GUIText : Behaviour
	{
		public string text = "";
		public int fontSize;
	}

	public partial class TextMesh : Component
	{
		public string text = "";
		public TextAnchor anchor;
		public TextAlignment alignment;
		public float lineSpacing = 1f;
	}

	public static partial class GUIUtility
	{
		// Rotates what follows around the pivot, as Unity does (the pivot is taken before GUI.matrix).
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Vector3 p = new Vector3(pivotPoint.x + GUI.offset.x, pivotPoint.y + GUI.offset.y, 0f);
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0f, 0f, angle), Vector3.one)
				* Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	public static partial class GUI
	{
		// One drawn control: its kind, screen rect, text, state mark and whether it was enabled.
		partial class Shown
		{
			public string kind, text, mark;
			public Rect r;
			public bool enabled;
			public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} [{1:0},{2:0},{3:0},{4:0}] \"{5}\"{6}{7}",
				kind, r.x, r.y, r.width, r.height, text.Replace("\n", "\\n"), mark == null ? "" : " " + mark, enabled ? "" : " disabled");
		}

		public delegate void WindowFunction(int id);

		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static bool enabled = true;
		static GUISkin current, standard;
		public static GUISkin skin { get => current != null ? current : standard ??= new GUISkin(); set => current = value; }

		static List<Shown> shown = new List<Shown>(), drawing = new List<Shown>();
		static Vector2? pending, click;
		static Vector2 at;                     // where the click taken in this pass fell
		static string typed = "", typing = "";
		static int focus, fields;              // the focused text field, by its order in the pass
		internal static Vector2 offset;        // scroll view and window origins, before the matrix
		static Rect clip;                      // screen area a click must fall in (scroll views, windows)
		static readonly Stack<(Vector2, Rect)> nest = new Stack<(Vector2, Rect)>();
		static readonly Rect everywhere = new Rect(-1e9f, -1e9f, 2e9f, 2e9f);

		// Host API: a click at a screen point for the next OnGUI pass, text typed into the focused field,
		// and the last pass's controls with the visible GUIText and TextMesh texts, one a line.
		public static void Click(float x, float y)
		{
			pending = new Vector2(x, y);
			// The mouse is where it clicks (Input counts y up from the bottom of the screen).
			Input.SetMousePosition(new Vector3(x, Screen.height - y, 0));
		}
		public static void Type(string text) => typed += text;

		public static string[] ScreenLines()
		{
			var lines = shown.Select(s => s.ToString()).ToList();
			foreach (GUIText t in Engine.All<GUIText>())
				if (t.enabled && t.gameObject.activeInHierarchy && t.text != "") lines.Add("GUIText " + t.gameObject.name + " \"" + t.text.Replace("\n", "\\n") + "\"");
			foreach (TextMesh t in Engine.All<TextMesh>())
				if (t.gameObject.activeInHierarchy && t.text != "") lines.Add("TextMesh " + t.gameObject.name + " \"" + t.text.Replace("\n", "\\n") + "\" " + t.alignment);
			return lines.ToArray();
		}

		internal static void BeginFrame()
		{
			matrix = Matrix4x4.identity; enabled = true; current = null;
			offset = Vector2.zero; clip = everywhere; nest.Clear(); drawing.Clear(); fields = 0;
			click = pending; pending = null;
			if (click != null) focus = 0;
			typing = typed; typed = "";
		}

		// Unity begins each script's OnGUI with the default skin, no matrix and the GUI enabled.
		internal static void BeginScript() { matrix = Matrix4x4.identity; enabled = true; current = null; }

		internal static void EndFrame()
		{
			(shown, drawing) = (drawing, shown);
			click = null; typing = "";
			if (focus > fields) focus = 0;
		}

		static Rect ToScreen(Rect r)
		{
			float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
			for (int i = 0; i < 4; i++) {
				Vector3 p = matrix.MultiplyPoint3x4(new Vector3(r.x + offset.x + (i & 1) * r.width, r.y + offset.y + (i >> 1) * r.height, 0f));
				x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y); x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y);
			}
			return new Rect(x0, y0, x1 - x0, y1 - y0);
		}

		static Shown Add(string kind, Rect position, string text)
		{
			var s = new Shown { kind = kind, r = ToScreen(position), text = text ?? "", enabled = enabled };
			drawing.Add(s);
			return s;
		}

		// Takes the pending click when it falls on this enabled control.
		static bool Hit(Shown s)
		{
			if (!s.enabled || click == null || !s.r.Contains(click.Value) || !clip.Contains(click.Value)) return false;
			at = click.Value; click = null;
			return true;
		}

		static string Image(Texture image) => image == null ? "" : "<" + image.name + ">";

		public static void Label(Rect position, string text) => Add("Label", position, text);
		public static void Label(Rect position, string text, GUIStyle style) => Add("Label", position, text);
		public static void Label(Rect position, Texture image, GUIStyle style) => Add("Label", position, Image(image));
		public static void Box(Rect position, string text) => Add("Box", position, text);
		public static void Box(Rect position, Texture image, GUIStyle style) => Add("Box", position, Image(image));
		public static void DrawTexture(Rect position, Texture image) => Add("DrawTexture", position, Image(image));
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) => DrawTexture(position, image);

		public static bool Button(Rect position, string text) => Hit(Add("Button", position, text));

		public static bool Toggle(Rect position, bool value, string text)
		{
			Shown s = Add("Toggle", position, text);
			if (Hit(s)) value = !value;
			s.mark = value ? "on" : "off";
			return value;
		}

		// Cells are laid out xCount to a row; a click on a cell selects it.
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			int rows = Math.Max(1, (texts.Length + xCount - 1) / xCount), result = selected;
			float w = position.width / xCount, h = position.height / rows;
			for (int i = 0; i < texts.Length; i++) {
				Shown s = Add("SelectionGrid", new Rect(position.x + i % xCount * w, position.y + i / xCount * h, w, h), texts[i]);
				if (i == selected) s.mark = "selected";
				if (Hit(s)) result = i;
			}
			return result;
		}

		// A click sets the value found at the click's place along the slider.
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Shown s = Add("HorizontalSlider", position, null);
			if (Hit(s)) value = leftValue + (rightValue - leftValue) * Mathf.Clamp01((at.x - s.r.x) / s.r.width);
			s.text = value.ToString("0.##", CultureInfo.InvariantCulture);
			return value;
		}

		public static string TextField(Rect position, string text) => Field("TextField", position, text, null);
		public static string PasswordField(Rect position, string password, char maskChar) => Field("PasswordField", position, password, maskChar);

		// A click focuses the field; the focused field takes the typed text up to a line end or the return key.
		static string Field(string kind, Rect position, string text, char? mask)
		{
			int id = ++fields;
			Shown s = Add(kind, position, null);
			if (Hit(s)) focus = id;
			if (focus == id && s.enabled) {
				foreach (char c in typing) {
					if (c == '\n') { focus = 0; break; }
					text = c == '\b' ? text.Substring(0, Math.Max(0, text.Length - 1)) : text + c;
				}
				typing = "";
				if (Input.GetKeyDown("return")) focus = 0;
			}
			s.text = mask == null ? text : new string(mask.Value, text.Length);
			if (focus == id) s.mark = "focused";
			return text;
		}

		// Controls inside are placed from the area's corner (less the scroll) and clicked only within it.
		static void Enter(Rect area, Vector2 scroll)
		{
			nest.Push((offset, clip));
			Rect r = ToScreen(area);
			float x0 = Math.Max(r.x, clip.x), y0 = Math.Max(r.y, clip.y);
			clip = new Rect(x0, y0, Math.Max(0f, Math.Min(r.x + r.width, clip.x + clip.width) - x0), Math.Max(0f, Math.Min(r.y + r.height, clip.y + clip.height) - y0));
			offset = new Vector2(offset.x + area.x - scroll.x, offset.y + area.y - scroll.y);
		}

		static void Leave() => (offset, clip) = nest.Pop();

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			Add("ScrollView", position, null);
			Enter(position, scrollPosition);
			return scrollPosition;
		}

		public static void EndScrollView() => Leave();

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Add("Window", clientRect, text);
			Enter(clientRect, Vector2.zero);
			func(id);
			Leave();
			return clientRect;
		}
	}
}
