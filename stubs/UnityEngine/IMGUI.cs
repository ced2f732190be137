// Stand-in for Unity's immediate-mode GUI: nothing is drawn. A GUILayout button or toggle takes the click that the start
// program names by its label (Player.Click) on the next OnGUI pass; else a button is never pressed, a toggle keeps its value.
using System;
using System.Collections.Generic;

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
		/// <summary>The label clicked on the next OnGUI pass; the labels of the controls of the last pass and this one.</summary>
		internal static string clicked;
		internal static List<string> shown = new List<string>(), drawing = new List<string>();

		public static bool Button(string text, params GUILayoutOption[] options) { return take(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return take(text) ? !value : value; }

		static bool take(string text)
		{
			drawing.Add(text);
			return string.Equals(text, clicked, StringComparison.OrdinalIgnoreCase);
		}

		internal static void endPass()
		{
			(shown, drawing) = (drawing, shown);
			drawing.Clear();
			clicked = null;
		}
	}
}
