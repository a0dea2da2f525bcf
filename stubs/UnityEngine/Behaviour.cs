// Stand-in for Unity's Behaviour and MonoBehaviour: enabled, coroutines, Invoke/InvokeRepeating/CancelInvoke; the engine calls the messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        internal bool awoken;
        internal bool onEnabled;
        internal bool started;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                if (gameObject != null)
                {
                    Engine.Refresh(gameObject);
                }
            }
        }

        public bool isActiveAndEnabled => enabledValue && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<Engine.Invocation> invocations = new List<Engine.Invocation>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine, null);
            coroutines.Add(coroutine);
            Engine.StepCoroutine(coroutine);
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Engine.FindMethod(GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            Coroutine coroutine = StartCoroutine(routine);
            if (coroutine != null)
            {
                coroutine.methodName = methodName;
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.Where(c => c.IsRunning(routine)).ToArray())
            {
                c.Stop();
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.Where(c => c.methodName == methodName).ToArray())
            {
                c.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                c.Stop();
            }
        }

        public void Invoke(string methodName, float time) => AddInvocation(methodName, time, -1);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => AddInvocation(methodName, time, repeatRate);

        public void CancelInvoke() => invocations.Clear();

        public void CancelInvoke(string methodName) => invocations.RemoveAll(i => i.methodName == methodName);

        public bool IsInvoking(string methodName) => invocations.Any(i => i.methodName == methodName);

        public bool IsInvoking() => invocations.Count > 0;

        private void AddInvocation(string methodName, float time, float repeatRate)
        {
            MethodInfo method = Engine.FindMethod(GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            invocations.Add(new Engine.Invocation { methodName = methodName, method = method, dueTime = Time.time + time, repeatRate = repeatRate });
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// In Unity, WaitForSecondsRealtime derives from CustomYieldInstruction and is itself an
    /// IEnumerator. Here it is a plain class that the engine's coroutine step recognizes by its
    /// type, and it has no members a script can read.
    /// </summary>
    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    /// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal string methodName;
        internal bool done;
        internal int resumeFrame;
        internal float resumeTime = float.NegativeInfinity;
        internal bool resumeRealtime;
        internal bool atEndOfFrame;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal bool IsRunning(IEnumerator routine) => stack.Contains(routine);

        internal void Stop()
        {
            done = true;
            stack.Clear();
            owner.coroutines.Remove(this);
        }
    }
}
