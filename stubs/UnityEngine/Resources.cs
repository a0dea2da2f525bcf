// Stand-in for Unity's Resources folder: reads the output's Resources/ (TextAssets from .json/.txt, ScriptableObjects from .json, prefabs from *.view); art is a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.U2D;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> views = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>The Resources folder beside the running program.</summary>
        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            string file = FilePath(path);
            if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type) || (type == typeof(Object) && File.Exists(file + ".view")))
            {
                GameObject view = LoadView(path);
                if (view == null || type == typeof(GameObject) || type == typeof(Object))
                {
                    return view;
                }
                return view.GetComponent(type);
            }
            if (typeof(TextAsset).IsAssignableFrom(type) || type == typeof(Object))
            {
                foreach (string ext in new[] { ".json", ".txt", ".bytes" })
                {
                    if (File.Exists(file + ext))
                    {
                        // A .bytes file is read as text in this stub, unlike Unity, where a
                        // TextAsset from a .bytes file keeps its raw bytes.
                        return new TextAsset(File.ReadAllText(file + ext)) { name = Path.GetFileName(path) };
                    }
                }
                return null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string key = type.FullName + ":" + path;
                if (!assets.TryGetValue(key, out Object asset))
                {
                    if (!File.Exists(file + ".json"))
                    {
                        return null;
                    }
                    var instance = ScriptableObject.CreateRaw(type);
                    instance.name = Path.GetFileName(path);
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file + ".json")))
                    {
                        Populate(instance, doc.RootElement);
                    }
                    instance.SendLoaded();
                    assets[key] = asset = instance;
                }
                return asset;
            }
            // For a path with no file, a Sprite, AudioClip, Font or SpriteAtlas still comes back
            // as a blank asset named after the path, and any other type gives null. Unity's Load
            // returns null whenever nothing is at the path.
            return Placeholder(type, Path.GetFileName(path));
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path ?? "");
            if (!Directory.Exists(dir))
            {
                return new T[0];
            }
            var result = new List<T>();
            foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string relative = Path.GetRelativePath(Root, file);
                string withoutExt = Path.ChangeExtension(relative, null).Replace('\\', '/');
                if (Load(withoutExt, typeof(T)) is T asset)
                {
                    result.Add(asset);
                }
            }
            return result.Distinct().ToArray();
        }

        /// <summary>The path under Root, its folders matched regardless of case as Unity does ("ui/Equip" finds "UI/Equip").</summary>
        private static string FilePath(string path)
        {
            string dir = Root;
            string[] parts = path.Replace('\\', '/').Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                string exact = Path.Combine(dir, parts[i]);
                dir = Directory.Exists(exact) || !Directory.Exists(dir) ? exact
                    : Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) ?? exact;
            }
            return Path.Combine(dir, parts[parts.Length - 1]);
        }

        /// <summary>A blank named asset for art that has no file.</summary>
        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Sprite))
            {
                return new Sprite(name);
            }
            if (type == typeof(AudioClip))
            {
                return new AudioClip(name);
            }
            if (type == typeof(Font))
            {
                return new Font(name);
            }
            if (type == typeof(SpriteAtlas))
            {
                return new SpriteAtlas(name);
            }
            return null;
        }

        private static GameObject LoadView(string path)
        {
            if (views.TryGetValue(path, out GameObject cached) && cached != null)
            {
                return cached;
            }
            string file = FilePath(path) + ".view";
            if (!File.Exists(file))
            {
                return null;
            }
            GameObject root = ViewParser.Parse(File.ReadAllLines(file), path);
            views[path] = root;
            return root;
        }

        /// <summary>Sets an object's fields from a JSON object, as Unity's serializer reads an asset.</summary>
        internal static void Populate(object target, JsonElement json)
        {
            foreach (JsonProperty property in json.EnumerateObject())
            {
                MemberInfo member = ViewParser.FindMember(target.GetType(), property.Name);
                if (member == null)
                {
                    Debug.LogWarning("Resources: no field " + property.Name + " on " + target.GetType().Name);
                    continue;
                }
                Type memberType = member is FieldInfo f ? f.FieldType : ((PropertyInfo)member).PropertyType;
                object value = FromJson(property.Value, memberType);
                if (member is FieldInfo field)
                {
                    field.SetValue(target, value);
                }
                else
                {
                    ((PropertyInfo)member).SetValue(target, value);
                }
            }
        }

        private static object FromJson(JsonElement json, Type type)
        {
            switch (json.ValueKind)
            {
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.String:
                    return ViewParser.Convert(json.GetString(), type, null);
                case JsonValueKind.Number:
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return ViewParser.Convert(json.GetRawText(), type, null);
                case JsonValueKind.Array:
                    Type elementType = ViewParser.ElementType(type);
                    var items = json.EnumerateArray().Select(e => FromJson(e, elementType)).ToList();
                    return ViewParser.MakeCollection(type, elementType, items);
                default:
                    if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color))
                    {
                        var parts = json.EnumerateObject().Select(p => p.Value.GetRawText());
                        return ViewParser.Convert(string.Join(",", parts), type, null);
                    }
                    object nested = Activator.CreateInstance(type, true);
                    Populate(nested, json);
                    return nested;
            }
        }
    }

    /// <summary>
    /// Reads a *.view file: a prefab in its plainest form (see DESIGN.md, "Views"). Besides
    /// `.active = false`, a node takes `.tag = NAME`; an event field takes `path/Component.Method`
    /// or `path/GameObject.SetActive(true)`, a call set in the prefab (the root's when there is no
    /// path); a plain serializable
    /// class takes `{field = value; field = value}`, and a list of them a comma list of those.
    /// </summary>
    internal static class ViewParser
    {
        private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        public static GameObject Parse(string[] lines, string viewPath)
        {
            GameObject root = null;
            var stack = new List<(int indent, GameObject go)>();
            var fields = new List<(GameObject go, string spec, int line)>();
            using (Engine.SuspendLifecycle())
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    string raw = lines[i].TrimEnd('\r');
                    string content = raw.TrimStart(' ');
                    if (content.Length == 0 || content.StartsWith("#"))
                    {
                        continue;
                    }
                    int indent = (raw.Length - content.Length) / 2;
                    while (stack.Count > 0 && stack[stack.Count - 1].indent >= indent)
                    {
                        stack.RemoveAt(stack.Count - 1);
                    }
                    if (content.StartsWith("."))
                    {
                        if (stack.Count == 0)
                        {
                            throw new FormatException(viewPath + ".view:" + (i + 1) + ": a field line needs a node above it");
                        }
                        fields.Add((stack[stack.Count - 1].go, content.Substring(1), i + 1));
                        continue;
                    }
                    string name = content;
                    string[] components = new string[0];
                    int colon = content.IndexOf(':');
                    if (colon >= 0)
                    {
                        name = content.Substring(0, colon).Trim();
                        components = content.Substring(colon + 1).Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToArray();
                    }
                    var go = new GameObject(name, true);
                    if (stack.Count > 0)
                    {
                        go.transform.SetParent(stack[stack.Count - 1].go.transform, false);
                    }
                    else if (root == null)
                    {
                        root = go;
                    }
                    else
                    {
                        throw new FormatException(viewPath + ".view:" + (i + 1) + ": a view has one root");
                    }
                    go.isAsset = true;
                    foreach (string componentName in components)
                    {
                        Type type = FindComponentType(componentName) ?? throw new FormatException(viewPath + ".view:" + (i + 1) + ": no component " + componentName);
                        go.AddComponentRaw((Component)Activator.CreateInstance(type, true));
                    }
                    stack.Add((indent, go));
                }
                foreach (var (go, spec, line) in fields)
                {
                    try
                    {
                        SetField(root, go, spec);
                    }
                    catch (Exception e) when (!(e is FormatException))
                    {
                        throw new FormatException(viewPath + ".view:" + line + ": " + e.Message, e);
                    }
                }
            }
            return root;
        }

        private static void SetField(GameObject root, GameObject go, string spec)
        {
            int eq = spec.IndexOf('=');
            string left = (eq < 0 ? spec : spec.Substring(0, eq)).Trim();
            string value = eq < 0 ? "" : spec.Substring(eq + 1).Trim();
            if (left == "active")
            {
                go.activeSelfValue = bool.Parse(value);
                return;
            }
            if (left == "tag")
            {
                go.tag = value;
                return;
            }
            int dot = left.LastIndexOf('.');
            if (dot < 0)
            {
                throw new FormatException("expected .Component.field = value: " + spec);
            }
            string componentName = left.Substring(0, dot);
            string memberName = left.Substring(dot + 1);
            object target = go.components.FirstOrDefault(c => IsNamed(c.GetType(), componentName));
            if (target == null)
            {
                throw new FormatException("no component " + componentName + " on " + go.name);
            }
            MemberInfo member = FindMember(target.GetType(), memberName) ?? throw new FormatException("no field " + memberName + " on " + componentName);
            if (member is FieldInfo field)
            {
                field.SetValue(target, Convert(value, field.FieldType, root));
            }
            else
            {
                var property = (PropertyInfo)member;
                property.SetValue(target, Convert(value, property.PropertyType, root));
            }
        }

        private static bool IsNamed(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.Name == name || t.FullName == name)
                {
                    return true;
                }
            }
            return false;
        }

        internal static MemberInfo FindMember(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, flags);
                if (field != null)
                {
                    return field;
                }
                PropertyInfo property = t.GetProperty(name, flags);
                if (property != null && property.CanWrite)
                {
                    return property;
                }
            }
            return null;
        }

        private static Type FindComponentType(string name)
        {
            if (componentTypes.TryGetValue(name, out Type cached))
            {
                return cached;
            }
            Type found = null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == typeof(Engine).Assembly ? 1 : 0))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                found = types.FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.Name == name || t.FullName == name));
                if (found != null)
                {
                    break;
                }
            }
            componentTypes[name] = found;
            return found;
        }

        internal static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            return type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
        }

        internal static object MakeCollection(Type type, Type elementType, List<object> items)
        {
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            var list = (IList)Activator.CreateInstance(type);
            foreach (object item in items)
            {
                list.Add(item);
            }
            return list;
        }

        /// <summary>A comma list; commas inside {…} belong to the item.</summary>
        private static IEnumerable<string> SplitList(string value)
        {
            int depth = 0;
            int start = 0;
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '{')
                {
                    depth++;
                }
                else if (value[i] == '}')
                {
                    depth--;
                }
                else if (value[i] == ',' && depth == 0)
                {
                    yield return value.Substring(start, i - start);
                    start = i + 1;
                }
            }
            yield return value.Substring(start);
        }

        private static float[] Floats(string value) => value.Split(',').Select(s => float.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();

        /// <summary>A literal, an art name, or a path from the view's root, as the field's type wants.</summary>
        internal static object Convert(string value, Type type, GameObject root)
        {
            if (type == typeof(string))
            {
                return value.Replace("\\n", "\n");
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type elementType = ElementType(type);
                var items = value.Length == 0 ? new List<object>() : SplitList(value).Select(v => Convert(v.Trim(), elementType, root)).ToList();
                return MakeCollection(type, elementType, items);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value, true);
            }
            if (type == typeof(bool))
            {
                return bool.Parse(value);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return System.Convert.ChangeType(double.Parse(value, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Vector2))
            {
                float[] f = Floats(value);
                return new Vector2(f[0], f[1]);
            }
            if (type == typeof(Vector3))
            {
                float[] f = Floats(value);
                return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
            }
            if (type == typeof(Color))
            {
                if (ColorUtility.TryParseHtmlString(value, out Color color))
                {
                    return color;
                }
                float[] f = Floats(value);
                return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1);
            }
            if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type))
            {
                // "path/Component.Method" or "path/GameObject.SetActive(true)" (the root when no
                // path): a persistent call, with one bool argument at most.
                int open = value.IndexOf('(');
                string callText = open < 0 ? value : value.Substring(0, open);
                object argument = open < 0 ? null : (object)bool.Parse(value.Substring(open + 1).TrimEnd(')'));
                int slash = callText.LastIndexOf('/');
                string node = slash < 0 ? "." : callText.Substring(0, slash);
                string[] call = callText.Substring(slash + 1).Split('.');
                var unityEvent = (UnityEngine.Events.UnityEventBase)Activator.CreateInstance(type);
                GameObject target = node == "." ? root : root.transform.Find(node)?.gameObject ?? throw new FormatException("no node " + node);
                Object callee = call[0] == "GameObject" ? target : (Object)target.components.FirstOrDefault(c => IsNamed(c.GetType(), call[0])) ?? throw new FormatException(node + " has no " + call[0]);
                unityEvent.persistentCalls.Add((callee, call[1], argument));
                return unityEvent;
            }
            if (value.StartsWith("{") && !typeof(Object).IsAssignableFrom(type))
            {
                // A plain serializable class: {field = value; field = value}.
                object nested = Activator.CreateInstance(type, true);
                foreach (string pair in value.Trim('{', '}').Split(';').Where(p => p.Contains('=')))
                {
                    int eq = pair.IndexOf('=');
                    MemberInfo member = FindMember(type, pair.Substring(0, eq).Trim()) ?? throw new FormatException("no field " + pair.Substring(0, eq).Trim() + " on " + type.Name);
                    object fieldValue = Convert(pair.Substring(eq + 1).Trim(), member is FieldInfo fi ? fi.FieldType : ((PropertyInfo)member).PropertyType, root);
                    if (member is FieldInfo field)
                    {
                        field.SetValue(nested, fieldValue);
                    }
                    else
                    {
                        ((PropertyInfo)member).SetValue(nested, fieldValue);
                    }
                }
                return nested;
            }
            if (type == typeof(TextAsset))
            {
                return Resources.Load<TextAsset>(value);
            }
            Object placeholder = Resources.Placeholder(type, value);
            if (placeholder != null)
            {
                return placeholder;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value.Length == 0 || value == "null")
                {
                    return null;
                }
                GameObject target = root == null ? null : value == "." ? root : root.transform.Find(value)?.gameObject;
                if (target == null)
                {
                    // Not a node of this view: another view (a prefab reference).
                    target = Resources.Load<GameObject>(value);
                }
                if (target == null)
                {
                    throw new FormatException("no node or view " + value);
                }
                if (type == typeof(GameObject) || type == typeof(Object))
                {
                    return target;
                }
                return target.GetComponent(type) ?? throw new FormatException(value + " has no " + type.Name);
            }
            throw new FormatException("can't set a " + type.Name + " from text");
        }
    }
}

namespace UnityEngine.U2D
{
    /// <summary>Blank atlas: every sprite asked for is a blank sprite of that name.</summary>
    public class SpriteAtlas : Object
    {
        internal SpriteAtlas(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// In this stub any name gives a new blank sprite, unlike Unity, which returns null for a
        /// name the atlas does not hold.
        /// </summary>
        public Sprite GetSprite(string name) => new Sprite(name);
    }
}
