// Stand-in only, not a Unity API: the engine's loop that the host and the tests call (step frames, reset the scene), and the life cycle it runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>Fixed frame step in seconds.</summary>
        public const float FrameStep = 1f / 30f;

        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<(Object obj, float time)> pendingDestroys = new List<(Object, float)>();
        private static List<Action> nextFrameActions = new List<Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        private static int suspendCount;

        /// <summary>Exceptions thrown by game code that the engine caught and logged, as Unity does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Called each frame with the scaled and unscaled frame time (the tween engine hooks here).</summary>
        internal static event Action<float, float> Tick;

        /// <summary>Called on Reset, so other stand-ins can drop their state.</summary>
        internal static event Action OnReset;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        public static int FrameCount { get; private set; }

        internal sealed class Invocation
        {
            public string methodName;
            public MethodInfo method;
            public float dueTime;
            public float repeatRate;
        }

        /// <summary>Runs the action during the next frame step.</summary>
        internal static void RunNextFrame(Action action) => nextFrameActions.Add(action);

        /// <summary>Runs frames of FrameStep seconds each.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                StepOne();
            }
        }

        /// <summary>Runs frames for the given seconds of real time; game time advances by that times Time.timeScale.</summary>
        public static void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4));
            Step(frames);
        }

        /// <summary>Ends the run as a quit does (objects destroyed, PlayerPrefs written), stops every routine and resets the clock: a fresh scene for a test.</summary>
        public static void Reset()
        {
            // No OnApplicationQuit is sent here. Unity sends that message on quit before the
            // objects are destroyed, while here the scripts only get OnDisable and OnDestroy
            // through DestroyNow.
            foreach (GameObject go in roots.ToArray())
            {
                DestroyNow(go);
            }
            PlayerPrefs.SaveOnQuit();
            roots.Clear();
            pendingDestroys.Clear();
            nextFrameActions.Clear();
            Errors.Clear();
            QuitRequested = false;
            guiButtons.Clear();
            guiLabels.Clear();
            Time.ResetClock();
            Input.mousePosition = Vector3.zero;
            OnReset?.Invoke();
        }

        private static void StepOne()
        {
            FrameCount++;
            Time.Advance(FrameStep);

            List<Action> actions = nextFrameActions;
            nextFrameActions = new List<Action>();
            foreach (Action action in actions)
            {
                Guard(action);
            }

            // Start runs before the first Update of each enabled behaviour.
            for (int pass = 0; pass < 8; pass++)
            {
                var toStart = LiveBehaviours().Where(b => b.onEnabled && !b.started && !b.destroyPending).ToList();
                if (toStart.Count == 0)
                {
                    break;
                }
                foreach (Behaviour b in toStart)
                {
                    if (b.onEnabled && !b.started && !b.destroyed)
                    {
                        b.started = true;
                        // Start goes through SendMessage, which calls the method and drops its
                        // result. A Start declared as IEnumerator therefore never runs its body,
                        // whereas Unity runs such a Start as a coroutine.
                        SendMessage(b, "Start");
                    }
                }
            }
            // FixedUpdate is never sent in this loop, unlike Unity, which calls it on its fixed
            // timestep before Update.
            CallOnLive("Update");

            ResumeCoroutines(false);
            RunInvocations();
            Tick?.Invoke(Time.deltaTime, Time.unscaledDeltaTime);
            CallOnLive("LateUpdate");
            // OnGUI is called once per frame here. Unity calls it at least twice a frame, once for
            // the layout event and once for the repaint, plus once for each input event.
            RunGui();
            ResumeCoroutines(true);
            ProcessDestroys();
        }

        /// <summary>Resumes the coroutines that are due: those waiting for the frame's end, or the others.</summary>
        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour mb in LiveBehaviours().OfType<MonoBehaviour>().ToList())
            {
                foreach (Coroutine c in mb.coroutines.ToArray())
                {
                    if (!c.done && c.atEndOfFrame == endOfFrame && (endOfFrame || IsDue(c)))
                    {
                        c.atEndOfFrame = false;
                        StepCoroutine(c);
                    }
                }
            }
        }

        private static void CallOnLive(string message)
        {
            foreach (Behaviour b in LiveBehaviours().ToList())
            {
                if (b.onEnabled && b.started && !b.destroyed && !b.destroyPending && b.gameObject.IsLive)
                {
                    SendMessage(b, message);
                }
            }
        }

        private static bool IsDue(Coroutine c)
        {
            if (c.waitFor != null)
            {
                if (!c.waitFor.done)
                {
                    return false;
                }
                c.waitFor = null;
            }
            if (FrameCount < c.resumeFrame)
            {
                return false;
            }
            float now = c.resumeRealtime ? Time.unscaledTime : Time.time;
            return now >= c.resumeTime - 1e-5f;
        }

        internal static void StepCoroutine(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    c.Stop();
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogError(e);
                    c.Stop();
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    continue;
                }
                object current = top.Current;
                c.resumeFrame = FrameCount + 1;
                c.resumeTime = float.NegativeInfinity;
                c.resumeRealtime = false;
                switch (current)
                {
                    case WaitForSeconds wait:
                        c.resumeTime = Time.time + wait.seconds;
                        return;
                    case WaitForSecondsRealtime realtime:
                        c.resumeTime = Time.unscaledTime + realtime.seconds;
                        c.resumeRealtime = true;
                        return;
                    case WaitForEndOfFrame _:
                        c.atEndOfFrame = true;
                        c.resumeFrame = FrameCount;
                        return;
                    case Coroutine other:
                        c.waitFor = other;
                        return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    default:
                        return;
                }
            }
        }

        private static void RunInvocations()
        {
            foreach (MonoBehaviour mb in AllSceneObjects().SelectMany(go => go.components).OfType<MonoBehaviour>().Where(m => m.invocations.Count > 0).ToList())
            {
                foreach (Invocation inv in mb.invocations.ToArray())
                {
                    if (mb.destroyed || !mb.invocations.Contains(inv) || Time.time < inv.dueTime - 1e-5f)
                    {
                        continue;
                    }
                    if (inv.repeatRate > 0)
                    {
                        inv.dueTime += inv.repeatRate;
                        if (inv.dueTime < Time.time)
                        {
                            inv.dueTime = Time.time + inv.repeatRate;
                        }
                    }
                    else
                    {
                        mb.invocations.Remove(inv);
                    }
                    Guard(() => inv.method.Invoke(mb, null));
                }
            }
        }

        private static IEnumerable<Behaviour> LiveBehaviours()
        {
            foreach (GameObject go in AllSceneObjects())
            {
                if (!go.IsLive)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is Behaviour b && !b.destroyed)
                    {
                        yield return b;
                    }
                }
            }
        }

        /// <summary>Every object of the scene, parents before children, roots in order.</summary>
        internal static List<GameObject> AllSceneObjects()
        {
            var result = new List<GameObject>();
            foreach (GameObject root in roots.ToArray())
            {
                Collect(root.transform, result);
            }
            return result;
        }

        private static void Collect(Transform t, List<GameObject> result)
        {
            if (t.gameObject.destroyed)
            {
                return;
            }
            result.Add(t.gameObject);
            foreach (Transform child in t.childList.ToArray())
            {
                Collect(child, result);
            }
        }

        internal static void RegisterRoot(GameObject go)
        {
            if (!go.isAsset && !roots.Contains(go))
            {
                roots.Add(go);
            }
        }

        internal static void UnregisterRoot(GameObject go) => roots.Remove(go);

        internal static int RootIndex(GameObject go) => roots.IndexOf(go);

        /// <summary>The names from the root down; a node that shares its name with earlier siblings gets "#2", "#3"…</summary>
        internal static string PathOf(GameObject go)
        {
            var names = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parentValue)
            {
                List<Transform> siblings = t.parentValue != null ? t.parentValue.childList : roots.Select(r => r.transform).ToList();
                int same = siblings.TakeWhile(s => s != t).Count(s => s.name == t.name);
                names.Add(same > 0 ? t.name + "#" + (same + 1) : t.name);
            }
            names.Reverse();
            return string.Join("/", names);
        }

        internal sealed class Suspension : IDisposable
        {
            public void Dispose() => suspendCount--;
        }

        internal static IDisposable SuspendLifecycle()
        {
            suspendCount++;
            return new Suspension();
        }

        /// <summary>Brings the behaviours under go in line with its state: Awake, OnEnable, OnDisable as Unity calls them.</summary>
        internal static void Refresh(GameObject go)
        {
            if (suspendCount > 0 || go == null || go.isAssetTree())
            {
                return;
            }
            var nodes = new List<GameObject>();
            Collect(go.transform, nodes);
            foreach (GameObject node in nodes)
            {
                foreach (Component c in node.components.ToArray())
                {
                    if (c is Behaviour b && !b.destroyed)
                    {
                        UpdateBehaviour(b);
                    }
                }
            }
        }

        private static bool isAssetTree(this GameObject go) => go.transform.root.gameObject.isAsset;

        private static void UpdateBehaviour(Behaviour b)
        {
            GameObject go = b.gameObject;
            if (go.IsLive && !b.awoken)
            {
                b.awoken = true;
                SendMessage(b, "Awake");
            }
            bool want = go.IsLive && b.enabled && !b.destroyed;
            if (want && !b.onEnabled)
            {
                b.onEnabled = true;
                SendMessage(b, "OnEnable");
            }
            else if (!want && b.onEnabled)
            {
                b.onEnabled = false;
                SendMessage(b, "OnDisable");
            }
            if (!go.IsLive && b is MonoBehaviour mb && mb.coroutines.Count > 0)
            {
                mb.StopAllCoroutines();
            }
        }

        internal static void SendMessage(Behaviour b, string message)
        {
            MethodInfo method = FindMethod(b.GetType(), message);
            if (method != null && method.GetParameters().Length == 0)
            {
                Guard(() => method.Invoke(b, null));
            }
        }

        /// <summary>An instance method by name on the type or a base type, private ones included.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsAbstract)
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault();
                if (found != null)
                {
                    break;
                }
            }
            methodCache[(type, name)] = found;
            return found;
        }

        /// <summary>Runs game code; an exception is logged and kept in Errors, and the frame goes on.</summary>
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                LogError(e.InnerException);
            }
            catch (Exception e)
            {
                LogError(e);
            }
        }

        private static void LogError(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Errors.Add(e);
            Debug.LogException(e);
        }

        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroys.Add((obj, Time.time + delay));

        private static void ProcessDestroys()
        {
            foreach (var pending in pendingDestroys.ToArray())
            {
                if (Time.time >= pending.time - 1e-5f)
                {
                    pendingDestroys.Remove(pending);
                    DestroyNow(pending.obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var nodes = new List<GameObject>();
                Collect(go.transform, nodes);
                foreach (GameObject node in nodes)
                {
                    foreach (Component c in node.components.ToArray())
                    {
                        DestroyComponent(c);
                    }
                }
                Transform parent = go.transform.parentValue;
                if (parent != null)
                {
                    parent.childList.Remove(go.transform);
                }
                roots.Remove(go);
                foreach (GameObject node in nodes)
                {
                    node.destroyed = true;
                }
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject?.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is Behaviour b)
            {
                if (b.onEnabled)
                {
                    b.onEnabled = false;
                    SendMessage(b, "OnDisable");
                }
                if (b.awoken)
                {
                    SendMessage(b, "OnDestroy");
                }
                if (b is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    mb.CancelInvoke();
                }
            }
            c.destroyed = true;
        }
    }
}
