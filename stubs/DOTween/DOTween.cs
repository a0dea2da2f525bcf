// Stand-in for DOTween (DG.Tweening): a small tween engine on the engine stand-in's clock (DOTween.To, Tween, Tweener, TweenerCore, the plugin and option types).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only Restart and Yoyo exist here; DOTween's LoopType also has Incremental, which this stub
    /// lacks.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>Runs every tween: each engine frame advances them by the scaled frame time.</summary>
    public static class DOTween
    {
        internal const Ease DefaultEase = Ease.OutQuad;

        private static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            UnityEngine.Engine.Tick += OnTick;
            UnityEngine.Engine.OnReset += OnReset;
        }

        /// <summary>
        /// The overloads here cover only float, int, long, Vector2 and Vector3; DOTween's To has
        /// further overloads, such as for double and Quaternion.
        /// </summary>
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new TweenerCore<float, float, FloatOptions>(TweenPlugins.Float, getter, setter, endValue, duration));
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new TweenerCore<int, int, NoOptions>(TweenPlugins.Int, getter, setter, endValue, duration));
        }

        public static TweenerCore<long, long, NoOptions> To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
        {
            return Add(new TweenerCore<long, long, NoOptions>(TweenPlugins.Long, getter, setter, endValue, duration));
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(new TweenerCore<Vector2, Vector2, VectorOptions>(TweenPlugins.Vector2, getter, setter, endValue, duration));
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new TweenerCore<Vector3, Vector3, VectorOptions>(TweenPlugins.Vector3, getter, setter, endValue, duration));
        }

        /// <summary>
        /// This is internal and named ToColor here, whereas DOTween exposes a public To overload
        /// for Color.
        /// </summary>
        internal static TweenerCore<Color, Color, ColorOptions> ToColor(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Add(new TweenerCore<Color, Color, ColorOptions>(TweenPlugins.Color, getter, setter, endValue, duration));
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween) => tweens.Remove(tween);

        /// <summary>Kills (or completes) every live tween whose target is the given object; returns how many.</summary>
        internal static int Kill(object target, bool complete)
        {
            // In DOTween, Kill(targetOrId, complete) is public and also matches tween ids; here it
            // is internal and matches only the target, by reference.
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && ReferenceEquals(t.target, target))
                {
                    count++;
                    t.KillTween(complete);
                }
            }
            return count;
        }

        private static void OnTick(float deltaTime, float unscaledDeltaTime)
        {
            // Tweens made during this pass (by callbacks) start on the next frame.
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active)
                {
                    continue;
                }
                if (t.target is UnityEngine.Object unityObject && unityObject == null)
                {
                    t.KillTween(false);
                    continue;
                }
                t.Advance(deltaTime);
            }
        }

        private static void OnReset()
        {
            foreach (Tween t in tweens)
            {
                t.active = false;
            }
            tweens.Clear();
        }
    }

    /// <summary>A running tween: delay, duration, ease, loops and callbacks. Values come from the subclass.</summary>
    public abstract class Tween
    {
        private const float Epsilon = 1e-5f;

        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = DOTween.DefaultEase;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal bool active = true;
        private bool started;
        private float delayElapsed;
        private float loopTime;
        private int completedLoops;

        /// <summary>Reads the start value from the getter.</summary>
        internal abstract void ReadStart();

        /// <summary>Sets the value at an eased position, 0 = start, 1 = end.</summary>
        internal abstract void Apply(float position);

        /// <summary>Sets exactly the start or the end value.</summary>
        internal abstract void ApplyEndpoint(bool end);

        internal void Advance(float deltaTime)
        {
            if (!started)
            {
                delayElapsed += deltaTime;
                if (delayElapsed < delay - Epsilon)
                {
                    return;
                }
                deltaTime = Math.Max(0, delayElapsed - delay);
                if (!Start())
                {
                    return;
                }
            }
            if (duration <= 0)
            {
                if (loops < 0)
                {
                    if (Run(() => ApplyEndpoint(true)))
                    {
                        Invoke(onUpdate);
                    }
                    return;
                }
                Finish();
                return;
            }
            loopTime += deltaTime;
            while (loopTime >= duration - Epsilon)
            {
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops)
                {
                    Finish();
                    return;
                }
                loopTime = Math.Max(0, loopTime - duration);
            }
            float t = Mathf.Clamp01(loopTime / duration);
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1)
            {
                t = 1 - t;
            }
            float position = EaseManager.Evaluate(ease, t);
            if (Run(() => Apply(position)) && active)
            {
                Invoke(onUpdate);
            }
        }

        /// <summary>Jumps to the end (for a finite yoyo with an even loop count, back to the start), then OnUpdate and OnComplete.</summary>
        internal void CompleteTween()
        {
            if (!active)
            {
                return;
            }
            if (!started && !Start())
            {
                return;
            }
            Finish();
        }

        internal void KillTween(bool complete)
        {
            if (complete)
            {
                CompleteTween();
                return;
            }
            active = false;
            DOTween.Remove(this);
        }

        private bool Start()
        {
            started = true;
            return Run(ReadStart);
        }

        private void Finish()
        {
            active = false;
            DOTween.Remove(this);
            bool backAtStart = loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0;
            if (Run(() => ApplyEndpoint(!backAtStart)))
            {
                Invoke(onUpdate);
                Invoke(onComplete);
            }
        }

        /// <summary>Runs a getter or setter; one that throws is logged and kills the tween.</summary>
        private bool Run(Action action)
        {
            bool ok = false;
            UnityEngine.Engine.Guard(() =>
            {
                action();
                ok = true;
            });
            if (!ok)
            {
                KillTween(false);
            }
            return ok;
        }

        private static void Invoke(TweenCallback callback)
        {
            if (callback != null)
            {
                UnityEngine.Engine.Guard(() => callback());
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<T>();

    public delegate void DOSetter<T>(T pNewValue);

    /// <summary>A tween of one value: T1 is the value the getter and setter use, T2 the value stored for start and end.</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly TweenPlugin<T1, T2> plugin;
        private readonly DOGetter<T1> getter;
        private readonly DOSetter<T1> setter;
        /// <summary>
        /// The start and end values are private here; in DOTween, TweenerCore exposes startValue,
        /// endValue and changeValue as public fields.
        /// </summary>
        private T2 startValue;
        private readonly T2 endValue;

        internal TweenerCore(TweenPlugin<T1, T2> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
        {
            this.plugin = plugin;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        internal override void ReadStart() => startValue = plugin.Stored(getter());

        internal override void Apply(float position) => setter(plugin.Value(plugin.Lerp(startValue, endValue, position)));

        internal override void ApplyEndpoint(bool end) => setter(plugin.Value(end ? endValue : startValue));
    }
}

namespace DG.Tweening.Plugins
{
    /// <summary>How a tween blends one kind of value.</summary>
    public abstract class TweenPlugin<T1, T2>
    {
        internal abstract T2 Stored(T1 value);
        internal abstract T1 Value(T2 stored);
        internal abstract T2 Lerp(T2 from, T2 to, float position);
    }

    internal sealed class LerpPlugin<T> : TweenPlugin<T, T>
    {
        private readonly Func<T, T, float, T> lerp;

        internal LerpPlugin(Func<T, T, float, T> lerp)
        {
            this.lerp = lerp;
        }

        internal override T Stored(T value) => value;
        internal override T Value(T stored) => stored;
        internal override T Lerp(T from, T to, float position) => lerp(from, to, position);
    }

    /// <summary>How each value type moves between its start and end.</summary>
    internal static class TweenPlugins
    {
        internal static readonly LerpPlugin<float> Float = new LerpPlugin<float>((a, b, t) => a + (b - a) * t);
        internal static readonly LerpPlugin<int> Int = new LerpPlugin<int>((a, b, t) => (int)Math.Round(a + ((double)b - a) * t));
        internal static readonly LerpPlugin<long> Long = new LerpPlugin<long>((a, b, t) => (long)Math.Round(a + ((double)b - a) * t));
        internal static readonly LerpPlugin<Vector2> Vector2 = new LerpPlugin<Vector2>(UnityEngine.Vector2.LerpUnclamped);
        internal static readonly LerpPlugin<Vector3> Vector3 = new LerpPlugin<Vector3>(UnityEngine.Vector3.LerpUnclamped);
        internal static readonly LerpPlugin<Color> Color = new LerpPlugin<Color>((a, b, t) =>
            new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
    }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>
    /// The option structs are empty here; in DOTween they carry settings, such as snapping in
    /// FloatOptions and VectorOptions and alphaOnly in ColorOptions.
    /// </summary>
    public struct NoOptions
    {
    }

    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct ColorOptions
    {
    }
}
