// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUILayoutUtility, GUISkin, GUIStyle,
// Event) and the mouse buttons of Input. OnGUI runs once a frame, after LateUpdate, with that frame's
// event; each pass records what is drawn. A button or toggle answers true when the user pressed it by
// its text, a text field gives what the user typed, a slider the value the user set (host hooks).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperRight = 2 }
	public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, Repaint = 7 }

	public partial class RectOffset
	{
		public int left, right;
	}

	public partial class GUIStyle
	{
		public TextAnchor alignment;
		public RectOffset padding = new RectOffset();
	}

	public sealed partial class GUISettings
	{
		public Color cursorColor = Color.white;
	}

	public partial class GUISkin : Object
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();
		public GUISettings settings = new GUISettings();
		public GUIStyle label { get { return GetStyle("label"); } }
		public GUIStyle horizontalScrollbarThumb { get { return GetStyle("horizontalscrollbarthumb"); } }
		/// <summary>The skin's style of that name; every name has one, made when first asked for.</summary>
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle style;
			if (!styles.TryGetValue(styleName, out style))
				styles[styleName] = style = new GUIStyle();
			return style;
		}
	}

	/// <summary>The frame's input as OnGUI sees it: a key, a mouse button, or a press on a drawn control.</summary>
	public sealed partial class Event
	{
		public EventType type = EventType.Repaint;
		public KeyCode keyCode = KeyCode.None;
		public Vector2 mousePosition = new Vector2(-1, -1);
		public static Event current { get { return GUI.currentEvent; } }
	}

	/// <summary>One thing an OnGUI pass drew (host hook: GUI.drawn).</summary>
	public sealed class GuiItem
	{
		public string kind, text, value;
		public bool enabled;
		/// <summary>Windows nest their contents one level deeper.</summary>
		public int depth;
		/// <summary>Among the enabled pressable items of the same text, which one this is (1 = first); for sliders, which slider.</summary>
		public int ordinal;
		internal Rect rect;

		public override string ToString()
		{
			string line = kind + (kind == "slider" ? " " + ordinal + ":" : " \"" + text + "\"") + (value != null ? " " + value : "");
			if (ordinal > 1 && (kind == "button" || kind == "toggle"))
				line += " #" + ordinal;
			return enabled ? line : line + " (disabled)";
		}
	}

	public static partial class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin defaultSkin, currentSkin;
		internal static Event currentEvent = new Event();
		/// <summary>What the last OnGUI pass drew, in order.</summary>
		internal static List<GuiItem> drawn = new List<GuiItem>();
		/// <summary>What the last pass left unused of the input the user gave for it, or null.</summary>
		internal static string unused;
		static List<GuiItem> drawing = new List<GuiItem>();
		static readonly Dictionary<string, int> textCount = new Dictionary<string, int>();
		static int depth, sliderCount;
		static string pressText, typedText;
		static int pressOrdinal, sliderNumber;
		static float sliderValue;
		static bool pressTaken, typedTaken, sliderTaken;

		public static bool enabled = true;
		public static GUISkin skin
		{
			get { return currentSkin ?? (defaultSkin ?? (defaultSkin = new GUISkin { name = "Default" })); }
			set { currentSkin = value; }
		}

		// ---- host hooks: input for the next pass ----

		/// <summary>The user presses the enabled button, toggle or label drawn with this text (the Nth of that text).</summary>
		internal static void Press(string text, int ordinal)
		{
			pressText = Plain(text);
			pressOrdinal = ordinal;
		}
		/// <summary>The user types this text into the text field.</summary>
		internal static void Type(string text) { typedText = text; }
		/// <summary>The user moves the Nth slider (1 = first drawn) to this value.</summary>
		internal static void Slide(int number, float value)
		{
			sliderNumber = number;
			sliderValue = value;
		}

		static string Plain(string text) { return string.Join(" ", (text ?? string.Empty).Split(new char[] { ' ', '\n' }, StringSplitOptions.RemoveEmptyEntries)); }

		internal static void BeginPass()
		{
			drawing = new List<GuiItem>();
			textCount.Clear();
			sliderCount = 0;
			pressTaken = typedTaken = sliderTaken = false;
			currentEvent = new Event();
			KeyCode key = ((KeyCode[])Enum.GetValues(typeof(KeyCode))).FirstOrDefault(k => k != KeyCode.None && Input.GetKeyDown(k));
			if (pressText != null)
			{
				GuiItem target = drawn.FirstOrDefault(i => Pressable(i) && i.text == pressText && i.ordinal == pressOrdinal);
				currentEvent.type = EventType.MouseDown;
				if (target != null)
					currentEvent.mousePosition = new Vector2(target.rect.x + target.rect.width / 2, target.rect.y + target.rect.height / 2);
			}
			else if (Input.mouseButton >= 0)
				currentEvent.type = Input.mouseDown ? EventType.MouseDown : EventType.MouseUp;
			else if (key != KeyCode.None)
			{
				currentEvent.type = EventType.KeyDown;
				currentEvent.keyCode = key;
			}
		}

		/// <summary>Each OnGUI call starts with the default skin, GUI enabled and an empty layout.</summary>
		internal static void BeginBehaviour()
		{
			currentSkin = null;
			enabled = true;
			depth = 0;
			GUILayout.Start(new Rect(0, 0, Screen.width, Screen.height));
		}

		internal static void EndPass()
		{
			drawn = drawing;
			unused = null;
			if (pressText != null && !pressTaken)
				unused = "nothing enabled drawn as \"" + pressText + "\"" + (pressOrdinal > 1 ? " #" + pressOrdinal : "") + " took the press";
			else if (typedText != null && !typedTaken)
				unused = "no enabled text field was drawn";
			else if (sliderNumber > 0 && !sliderTaken)
				unused = "no enabled slider " + sliderNumber + " was drawn";
			pressText = typedText = null;
			sliderNumber = 0;
			Input.mouseButton = -1;
		}

		static bool Pressable(GuiItem item) { return item.kind == "button" || item.kind == "toggle" || item.kind == "label"; }

		static GuiItem Draw(string kind, string text, Rect position)
		{
			GuiItem item = new GuiItem { kind = kind, text = Plain(text), enabled = enabled, depth = depth, rect = position };
			if (Pressable(item) && item.enabled)
			{
				int count;
				textCount.TryGetValue(item.text, out count);
				textCount[item.text] = item.ordinal = count + 1;
			}
			drawing.Add(item);
			return item;
		}

		/// <summary>True for the control the user pressed (once a pass; disabled controls take no press).</summary>
		static bool Pressed(GuiItem item)
		{
			if (pressTaken || !item.enabled || item.text != pressText || item.ordinal != pressOrdinal)
				return false;
			pressTaken = true;
			return true;
		}

		public static void Box(Rect position, string text) { Draw("box", text, position); }
		/// <summary>A label takes a press that lands on it (code reads Event.current to see it).</summary>
		public static void Label(Rect position, string text)
		{
			GuiItem item = Draw("label", text, position);
			if (position.Contains(currentEvent.mousePosition))
				Pressed(item);
		}
		public static bool Button(Rect position, string text) { return Pressed(Draw("button", text, position)); }

		public static bool Toggle(Rect position, bool value, string text)
		{
			GuiItem item = Draw("toggle", text, position);
			if (Pressed(item))
				value = !value;
			item.value = value ? "on" : "off";
			return value;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			GuiItem item = Draw("slider", null, position);
			item.ordinal = ++sliderCount;
			if (item.enabled && item.ordinal == sliderNumber && !sliderTaken)
			{
				sliderTaken = true;
				value = Mathf.Clamp(sliderValue, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
			}
			item.value = string.Format(CultureInfo.InvariantCulture, "{0:0.00} ({1:0.##} to {2:0.##})", value, leftValue, rightValue);
			return value;
		}

		public static string TextArea(Rect position, string text) { return TextField(position, text, int.MaxValue); }

		internal static string TextField(Rect position, string text, int maxLength)
		{
			GuiItem item = Draw("textfield", null, position);
			if (item.enabled && typedText != null && !typedTaken)
			{
				typedTaken = true;
				text = typedText;
			}
			text = text ?? string.Empty;
			if (text.Length > maxLength)
				text = text.Substring(0, maxLength);
			item.text = Plain(text);
			return text;
		}

		/// <summary>Draws the window and runs its function at once, its contents laid out inside it.</summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
		{
			Draw("window", text, clientRect);
			depth++;
			GUILayout.Start(clientRect);
			try { func(id); }
			finally { depth--; }
			return clientRect;
		}

		public static void DragWindow() { }
	}

	public sealed partial class GUILayoutOption
	{
		internal float width = -1, height = -1;
	}

	/// <summary>Lays controls out one after another, down a vertical group or across a horizontal one.</summary>
	public static partial class GUILayout
	{
		class Group
		{
			public bool horizontal;
			public Rect area;
			public float width = -1, height = -1;
		}
		static readonly Stack<Group> groups = new Stack<Group>();
		internal static Rect lastRect;

		internal static void Start(Rect area)
		{
			groups.Clear();
			groups.Push(new Group { area = new Rect(area.x, area.y, 0, 0) });
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption { width = width }; }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption { height = height }; }

		static Rect Advance(float width, float height)
		{
			Group g = groups.Peek();
			Rect r = g.horizontal ? new Rect(g.area.x + g.area.width, g.area.y, width, height) : new Rect(g.area.x, g.area.y + g.area.height, width, height);
			if (g.horizontal)
			{
				g.area.width += width;
				g.area.height = Mathf.Max(g.area.height, height);
			}
			else
			{
				g.area.height += height;
				g.area.width = Mathf.Max(g.area.width, width);
			}
			return r;
		}

		static Rect Place(string text, GUILayoutOption[] options)
		{
			float width = options.Select(o => o.width).Where(w => w >= 0).DefaultIfEmpty((text ?? string.Empty).Length * 8 + 8).Last();
			float height = options.Select(o => o.height).Where(h => h >= 0).DefaultIfEmpty(20).Last();
			return lastRect = Advance(width, height);
		}

		static void Begin(bool horizontal, GUILayoutOption[] options)
		{
			Group parent = groups.Peek();
			Rect next = parent.horizontal ? new Rect(parent.area.x + parent.area.width, parent.area.y, 0, 0) : new Rect(parent.area.x, parent.area.y + parent.area.height, 0, 0);
			Group g = new Group { horizontal = horizontal, area = next };
			foreach (GUILayoutOption o in options)
			{
				g.width = o.width >= 0 ? o.width : g.width;
				g.height = o.height >= 0 ? o.height : g.height;
			}
			groups.Push(g);
		}

		static void End()
		{
			Group g = groups.Pop();
			lastRect = Advance(g.width >= 0 ? g.width : g.area.width, g.height >= 0 ? g.height : g.area.height);
		}

		public static void BeginVertical() { Begin(false, new GUILayoutOption[0]); }
		public static void EndVertical() { End(); }
		public static void BeginHorizontal() { Begin(true, new GUILayoutOption[0]); }
		public static void EndHorizontal() { End(); }
		/// <summary>Nothing scrolls here: the view shows all its contents.</summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
		{
			Begin(false, options);
			return scrollPosition;
		}
		public static void EndScrollView() { End(); }
		public static void Space(float pixels)
		{
			bool across = groups.Peek().horizontal;
			Advance(across ? pixels : 0, across ? 0 : pixels);
		}

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(Place(text, options), text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Label(text, options); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(Place(text, options), text); }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
		{
			return GUI.TextField(Place(text, options), text, maxLength);
		}
	}

	public static partial class GUILayoutUtility
	{
		public static Rect GetLastRect() { return GUILayout.lastRect; }
	}

	public static partial class Input
	{
		internal static int mouseButton = -1;
		internal static bool mouseDown;

		/// <summary>Host hook: the mouse button goes down (or up) in the next frame, seen by Update and OnGUI.</summary>
		internal static void QueueMouse(int button, bool down)
		{
			mouseButton = button;
			mouseDown = down;
			if (down)
				heldButtons.Add(button);
			else
				heldButtons.Remove(button);
		}

		public static bool GetMouseButtonDown(int button) { return mouseDown && mouseButton == button; }
	}

	public static partial class UnityHost
	{
		/// <summary>Calls OnGUI on every live behaviour, each with a fresh GUI state, recording what they draw.</summary>
		static void GuiPass()
		{
			GUI.BeginPass();
			foreach (MonoBehaviour b in Behaviours())
			{
				if (Live(b) && FindMethod(b.GetType(), "OnGUI", 0) != null)
				{
					GUI.BeginBehaviour();
					Call(b, "OnGUI");
				}
			}
			GUI.EndPass();
		}
	}
}
