// Stand-in for DOTween's eases (DG.Tweening.Ease, DG.Tweening.Core.Easing): the curves the scripts use, Linear and the default OutQuad.
namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutQuad
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        /// <summary>The eased position for a time position t from 0 to 1; 0 and 1 map to 0 and 1.</summary>
        public static float Evaluate(Ease ease, float t)
        {
            if (t <= 0)
            {
                return 0;
            }
            if (t >= 1)
            {
                return 1;
            }
            return ease == Ease.Linear ? t : 1 - (1 - t) * (1 - t);
        }
    }
}
