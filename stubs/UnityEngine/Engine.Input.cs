// Stand-in only, not a Unity API: the player's input as the host and the tests give it (click, hold, type, drag, IMGUI buttons) and a text dump of what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Engine
    {
        private static readonly List<string> guiButtons = new List<string>();
        private static readonly List<string> guiLabels = new List<string>();
        private static string pendingGuiPress;
        private static bool guiPressed;

        /// <summary>The active object at a path: the full path from a root, or the frontmost one whose path ends with it.</summary>
        public static GameObject Find(string path)
        {
            path = path.Trim().Trim('/');
            List<GameObject> active = AllSceneObjects().Where(go => IsShown(go, true)).ToList();
            GameObject exact = active.LastOrDefault(go => PathOf(go) == path);
            if (exact != null)
            {
                return exact;
            }
            return active.LastOrDefault(go => PathOf(go).EndsWith("/" + path, StringComparison.Ordinal));
        }

        /// <summary>Active, and no CanvasGroup above it hides it (or, for the pointer, lets it through).</summary>
        private static bool IsShown(GameObject go, bool forPointer)
        {
            if (!go.activeInHierarchy)
            {
                return false;
            }
            for (Transform t = go.transform; t != null; t = t.parentValue)
            {
                CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && (group.alpha <= 0 || (forPointer && !group.blocksRaycasts)))
                {
                    return false;
                }
            }
            return true;
        }

        private static GameObject Require(string path) => Find(path) ?? throw new ArgumentException("no active object at " + path);

        /// <summary>Pointer down, up and click on the object at the path, each sent to the nearest handler up the hierarchy.</summary>
        public static void Click(string path) => Press(path, 0);

        /// <summary>Presses the object at the path, holds it for the seconds given, then releases it.</summary>
        public static void Hold(string path, float seconds) => Press(path, seconds);

        private static void Press(string path, float seconds)
        {
            GameObject target = Require(path);
            PointerEventData data = PointerAt(target);
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            if (seconds > 0)
            {
                Wait(seconds);
            }
            Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            Step();
        }

        /// <summary>Types into the InputField at the path: its text, then onEndEdit.</summary>
        public static void Type(string path, string text)
        {
            InputField field = Require(path).GetComponentInChildren<InputField>() ?? throw new ArgumentException("no InputField at " + path);
            field.text = text;
            field.onEndEdit.Invoke(text);
            Step();
        }

        /// <summary>Drags from the first path over the others: begin drag, drag and pointer enter/exit on each, end drag on the last.</summary>
        public static void Drag(params string[] paths)
        {
            GameObject start = Require(paths[0]);
            PointerEventData data = PointerAt(start);
            data.pointerPress = start;
            Execute<IPointerDownHandler>(start, h => h.OnPointerDown(data));
            GameObject dragHandler = Execute<IBeginDragHandler>(start, h => h.OnBeginDrag(data));
            data.pointerDrag = dragHandler;
            data.dragging = true;
            Step();
            foreach (string path in paths.Skip(1))
            {
                GameObject over = Require(path);
                Vector3 next = ScreenPosition(over);
                data.delta = (Vector2)(next - Input.mousePosition);
                Input.mousePosition = next;
                data.position = next;
                Hover(data, over);
                if (dragHandler != null)
                {
                    Execute<IDragHandler>(dragHandler, h => h.OnDrag(data));
                }
                Step();
            }
            data.delta = Vector2.zero;
            Execute<IPointerUpHandler>(start, h => h.OnPointerUp(data));
            if (dragHandler != null)
            {
                Execute<IEndDragHandler>(dragHandler, h => h.OnEndDrag(data));
            }
            data.dragging = false;
            Hover(data, null);
            Step();
        }

        private static void Hover(PointerEventData data, GameObject over)
        {
            var now = new List<GameObject>();
            for (Transform t = over?.transform; t != null; t = t.parent)
            {
                now.Add(t.gameObject);
            }
            foreach (GameObject left in data.hovered.Where(g => g != null && !now.Contains(g)).ToList())
            {
                Send<IPointerExitHandler>(left, h => h.OnPointerExit(data));
            }
            foreach (GameObject entered in now.Where(g => !data.hovered.Contains(g)).ToList())
            {
                Send<IPointerEnterHandler>(entered, h => h.OnPointerEnter(data));
            }
            data.pointerEnter = over;
            if (over != null)
            {
                data.hovered = now;
            }
        }

        private static Vector3 ScreenPosition(GameObject go)
        {
            Vector3 p = go.transform.position;
            return new Vector3(p.x + Screen.width / 2f, p.y + Screen.height / 2f, 0);
        }

        private static PointerEventData PointerAt(GameObject target)
        {
            Input.mousePosition = ScreenPosition(target);
            var data = new PointerEventData { position = Input.mousePosition, pressPosition = Input.mousePosition, pointerEnter = target };
            Hover(data, target);
            return data;
        }

        /// <summary>Sends to the nearest object up the hierarchy that has an enabled handler; returns it.</summary>
        private static GameObject Execute<T>(GameObject target, Action<T> call) where T : class
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                if (Send(t.gameObject, call))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static bool Send<T>(GameObject go, Action<T> call) where T : class
        {
            bool handled = false;
            foreach (Component c in go.components.ToArray())
            {
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
                {
                    handled = true;
                    Guard(() => call(handler));
                }
            }
            return handled;
        }

        internal static bool GuiButton(string text)
        {
            guiButtons.Add(text);
            if (!guiPressed && pendingGuiPress != null && pendingGuiPress == text)
            {
                guiPressed = true;
                return true;
            }
            return false;
        }

        internal static void GuiLabel(string text) => guiLabels.Add(text);

        private static void RunGui()
        {
            guiButtons.Clear();
            guiLabels.Clear();
            guiPressed = false;
            CallOnLive("OnGUI");
            if (guiPressed)
            {
                pendingGuiPress = null;
            }
        }

        /// <summary>The IMGUI buttons that the last frame drew.</summary>
        public static IReadOnlyList<string> GuiButtons => guiButtons.ToList();

        /// <summary>The IMGUI labels (and window titles) that the last frame drew.</summary>
        public static IReadOnlyList<string> GuiLabels => guiLabels.ToList();

        /// <summary>Presses the IMGUI button with this text in the next frame; false if no frame drew it.</summary>
        public static bool PressGui(string text)
        {
            pendingGuiPress = text;
            Step();
            bool pressed = guiPressed || pendingGuiPress == null;
            pendingGuiPress = null;
            Step();
            return pressed;
        }

        /// <summary>The active UI tree: each shown node's path, with what it shows.</summary>
        public static string Dump()
        {
            var sb = new StringBuilder();
            foreach (GameObject go in AllSceneObjects())
            {
                if (!IsShown(go, false))
                {
                    continue;
                }
                string detail = Describe(go);
                sb.Append(PathOf(go));
                if (detail.Length > 0)
                {
                    sb.Append("  ").Append(detail);
                }
                sb.Append('\n');
            }
            return sb.ToString();
        }

        /// <summary>What one object shows: its text, sprite, toggle, slider or input value, and a button that can't be pressed.</summary>
        public static string Describe(GameObject go)
        {
            var parts = new List<string>();
            foreach (Component c in go.components)
            {
                if (c is Behaviour b && !b.enabled)
                {
                    continue;
                }
                switch (c)
                {
                    case Text text:
                        parts.Add("\"" + text.text.Replace("\n", "\\n") + "\"");
                        break;
                    case Image image when image.sprite != null:
                        parts.Add("sprite=" + image.sprite.name);
                        break;
                    case Toggle toggle:
                        parts.Add("toggle=" + (toggle.isOn ? "on" : "off"));
                        break;
                    case Slider slider:
                        parts.Add("slider=" + slider.value.ToString(CultureInfo.InvariantCulture));
                        break;
                    case InputField input:
                        parts.Add("input=\"" + input.text + "\"");
                        break;
                    case Button button:
                        parts.Add(button.IsInteractable() ? "[button]" : "[button, not interactable]");
                        break;
                }
            }
            return string.Join(" ", parts);
        }
    }
}
