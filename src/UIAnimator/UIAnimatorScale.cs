using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System;

namespace UIAnimator
{
    public class UIAnimatorScale : UIAnimatorBase
    {
        [SerializeField]
        private UnityEngine.RectTransform rectTransform;
        [SerializeField]
        private Vector3 localScale_Open = Vector3.one;
        [SerializeField]
        private Vector3 localScale_Close = Vector3.zero;

        private TweenerCore<Vector3, Vector3, VectorOptions> showTweenerCore;
        private TweenerCore<Vector3, Vector3, VectorOptions> closeTweenerCore;

        public override void Show(float animatorTime, Action onShowComplete)
        {
            // Without a rectTransform, nothing animates and no completion callback or event ever
            // fires.
            if (rectTransform != null)
            {
                // Snapping to the closed scale first makes every show start from the same size,
                // even if a close was under way.
                rectTransform.localScale = localScale_Close;
                showTweenerCore = rectTransform.DOScale(localScale_Open, animatorTime).OnComplete(() =>
                {
                    NotifyShowComplete(onShowComplete);
                });
            }
        }

        public override void Close(float animatorTime, Action onCloseComplete)
        {
            if (rectTransform != null)
            {
                // Close has no snap, so it shrinks from whatever scale the panel has now.
                closeTweenerCore = rectTransform.DOScale(localScale_Close, animatorTime).OnComplete(() =>
                {
                    NotifyCloseComplete(onCloseComplete);
                });
            }
        }
    }
}
