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
                // A close under way is stopped, without its callbacks, and the snap to the closed
                // scale makes every show start from the same size.
                if (closeTweenerCore != null)
                {
                    closeTweenerCore.Kill();
                }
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
                // A show under way is stopped, without its callbacks; close has no snap, so it
                // shrinks from whatever scale the panel has now.
                if (showTweenerCore != null)
                {
                    showTweenerCore.Kill();
                }
                closeTweenerCore = rectTransform.DOScale(localScale_Close, animatorTime).OnComplete(() =>
                {
                    NotifyCloseComplete(onCloseComplete);
                });
            }
        }
    }
}
