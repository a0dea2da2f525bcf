// Stand-in for DOTween's extension methods (DG.Tweening): the DO* shortcuts on transforms and graphics, the chained settings and Kill/Complete/Play.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>The shortcuts: each tween has the transform or graphic as its target.</summary>
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.position, v => target.position = v, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration).SetTarget(target);
        }

        /// <summary>Moves only x; y stays wherever it is.</summary>
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = new Vector2(v.x, target.anchoredPosition.y),
                new Vector2(endValue, target.anchoredPosition.y), duration).SetTarget(target);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.anchoredPosition3D, v => target.anchoredPosition3D = v, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.ToColor(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
        }

        /// <summary>Tweens only the alpha; the colour's other channels stay wherever they are.</summary>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            Color end = target.color;
            end.a = endValue;
            return DOTween.ToColor(() => target.color, c =>
            {
                Color color = target.color;
                color.a = c.a;
                target.color = color;
            }, end, duration).SetTarget(target);
        }

        /// <summary>Kills the tweens whose target is this component (completing them first if asked); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        /// <summary>Completes the tweens whose target is this component: end values set, OnComplete fired; returns how many.</summary>
        public static int DOComplete(this Component target) => DOTween.Kill(target, true);
    }

    /// <summary>The chained settings; each returns the tween it was called on.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null)
            {
                t.ease = ease;
            }
            return t;
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null)
            {
                t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null)
            {
                t.loopType = loopType;
            }
            return t.SetLoops(loops);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null)
            {
                t.delay = delay;
            }
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null)
            {
                t.target = target;
            }
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onUpdate = action;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }
    }

    /// <summary>Control of a tween; a killed or finished tween ignores them.</summary>
    public static class TweenExtensions
    {
        /// <summary>Stops the tween without OnComplete, unless complete is true.</summary>
        public static void Kill(this Tween t, bool complete = false) => t?.KillTween(complete);

        /// <summary>Sets the end value, then fires OnUpdate and OnComplete; infinite loops end too.</summary>
        public static void Complete(this Tween t) => t?.CompleteTween();
    }
}
