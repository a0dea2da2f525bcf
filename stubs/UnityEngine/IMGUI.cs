// Stand-in for Unity's IMGUI (GUI, GUILayout): nothing is drawn; what OnGUI draws is recorded, and the host can press a button by its text.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public sealed class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle window = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();

        public delegate void WindowFunction(int id);

        /// <summary>
        /// Does nothing here; in Unity it lets the window be dragged by the given area.
        /// </summary>
        public static void DragWindow(Rect position)
        {
        }

        public static bool Button(Rect position, string text) => Engine.GuiButton(text);

        public static void Label(Rect position, string text) => Engine.GuiLabel(text);
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) => Engine.GuiButton(text);

        public static void Label(string text, params GUILayoutOption[] options) => Engine.GuiLabel(text);

        public static void Space(float pixels)
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        /// <summary>Each cell is a button; pressing one selects its index.</summary>
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            int result = selected;
            for (int i = 0; i < texts.Length; i++)
            {
                if (Engine.GuiButton(texts[i]))
                {
                    result = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Runs func at once and returns screenRect unchanged, where Unity returns the rectangle
        /// the window was laid out to.
        /// </summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            Engine.GuiLabel("[" + text + "]");
            func(id);
            return screenRect;
        }
    }
}
