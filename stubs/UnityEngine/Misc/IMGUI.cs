// Stands in for Unity's immediate-mode GUI (GUIStyle, GUIStyleState, GUIContent, GUILayout, GUI, GUIUtility, Event):
// data only, nothing is drawn (GUILayout only checks that its areas are balanced); GUIUtility.systemCopyBuffer is a
// process-wide string.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextClipping { Overflow = 0, Clip = 1 }

    public sealed class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public sealed class GUIStyle
    {
        /// <summary>
        /// Returns a new style on each read, while Unity returns one shared instance, so edits made
        /// to it are not kept here.
        /// </summary>
        public static GUIStyle none => new GUIStyle();
        public string name { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool richText { get; set; } = true;
        public bool wordWrap { get; set; }
        public TextAnchor alignment { get; set; }
        public TextClipping clipping { get; set; }
        public Vector2 contentOffset { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool stretchWidth { get; set; } = true;
        public bool stretchHeight { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset border { get; set; } = new RectOffset();
        public RectOffset overflow { get; set; } = new RectOffset();
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public GUIStyleState onFocused { get; set; } = new GUIStyleState();
        public GUIStyle() { }
        /// <summary>
        /// States and RectOffsets are copied by reference, so editing the copy's normal or padding
        /// also changes the original; in Unity the copy's states and offsets are its own.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name; font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; richText = other.richText;
            wordWrap = other.wordWrap; alignment = other.alignment; clipping = other.clipping;
            contentOffset = other.contentOffset; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
            stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
            padding = other.padding; margin = other.margin; border = other.border; overflow = other.overflow;
            normal = other.normal; hover = other.hover; active = other.active; focused = other.focused;
            onNormal = other.onNormal; onHover = other.onHover; onActive = other.onActive; onFocused = other.onFocused;
        }
        /// <summary>
        /// Makes an empty style that only carries the name, while Unity looks the name up in the
        /// current GUI skin.
        /// </summary>
        public static implicit operator GUIStyle(string str) => new GUIStyle { name = str };
    }

    public sealed class GUILayoutOption
    {
        internal readonly string type;
        internal readonly object value;
        internal GUILayoutOption(string type, object value) { this.type = type; this.value = value; }
    }

    public class GUILayout
    {
        static readonly Stack<Rect> areas = new Stack<Rect>();
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void BeginArea(Rect screenRect) => areas.Push(screenRect);
        public static void EndArea()
        {
            if (areas.Count == 0) throw new ArgumentException("You are popping more GUIClips than you are pushing. Make sure they are balanced.");
            areas.Pop();
        }
        public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);
        public static GUILayoutOption Height(float height) => new GUILayoutOption("Height", height);
    }

    public class GUIUtility
    {
        static readonly object gate = new object();
        static string copyBuffer = "";
        public static string systemCopyBuffer
        {
            get { lock (gate) return copyBuffer; }
            set { lock (gate) copyBuffer = value ?? ""; }
        }
    }

    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
        DragUpdated = 9, DragPerform = 10, DragExited = 15, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14,
        ContextClick = 16, MouseEnterWindow = 20, MouseLeaveWindow = 21
    }

    [Flags]
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }

    public sealed class Event
    {
        public static Event current { get; set; }
        public EventType type { get; set; }
        /// <summary>
        /// Mirrors type, so after Use() it reads Used; in Unity rawType keeps the unfiltered type
        /// and never reports Used or Ignore.
        /// </summary>
        public EventType rawType => type;
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public EventModifiers modifiers { get; set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public string commandName { get; set; }
        public bool shift => (modifiers & EventModifiers.Shift) != 0;
        public bool control => (modifiers & EventModifiers.Control) != 0;
        public bool alt => (modifiers & EventModifiers.Alt) != 0;
        public bool command => (modifiers & EventModifiers.Command) != 0;
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
        public bool isMouse => type >= EventType.MouseDown && type <= EventType.MouseDrag || type == EventType.ContextClick;
        public Event() { }
        public Event(Event other)
        {
            type = other.type; mousePosition = other.mousePosition; delta = other.delta; button = other.button; clickCount = other.clickCount;
            modifiers = other.modifiers; keyCode = other.keyCode; character = other.character; commandName = other.commandName;
        }
        public void Use() { type = EventType.Used; }
        /// <summary>
        /// Only a bare KeyCode name is parsed, ignoring case, so Unity's modifier prefixes such as
        /// "^" or "#" give KeyCode.None with no modifiers set, and character stays unset.
        /// </summary>
        public static Event KeyboardEvent(string key) =>
            new Event { type = EventType.KeyDown, keyCode = Enum.TryParse(key, true, out KeyCode k) ? k : KeyCode.None };
    }
}
