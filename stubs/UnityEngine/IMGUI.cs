// Stand-in for Unity's immediate-mode GUI: nothing is drawn, a button is never pressed, a toggle keeps its value.
namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, Repaint = 7, Layout = 8 }
	public enum TextAnchor { MiddleCenter }

	public sealed class Event
	{
		public static Event current { get; internal set; }
		public EventType type { get; internal set; }
		public int button { get; internal set; }
		public void Use() { }
	}

	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle label { get; } = new GUIStyle();
	}

	public sealed class GUILayoutOption { }

	public class GUI
	{
		static GUISkin m_Skin = new GUISkin();

		public static GUISkin skin { get { return m_Skin; } }
		public static bool changed { get; set; }
		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
	}

	public class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
	}
}
