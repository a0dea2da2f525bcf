/*
 * Base for show and close UI animations. The timed Show and Close overloads do nothing here;
 * subclasses animate and then call NotifyShowComplete or NotifyCloseComplete. Each notify invokes
 * the Inspector event first and then the passed callback. Close completion can also deactivate the
 * GameObject.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using UnityEngine.UI;

namespace UIAnimator
{
    public class UIAnimatorBase : MonoBehaviour
    {
        /// <summary>
        /// Range only limits the Inspector slider; code may set any value.
        /// </summary>
        [Range(0.001f, 5f)]
        public float showAnimatorTime = 0.5f;

        [Range(0.001f, 5f)]
        public float closeAnimatorTime = 0.5f;

        public bool enableAutoPlay = true;

        /// <summary>
        /// ButtonClickedEvent serves as a parameterless UnityEvent that can be wired in the
        /// Inspector.
        /// </summary>
        public Button.ButtonClickedEvent onShow_Complete;
        public Button.ButtonClickedEvent onClose_Complete;

        [SerializeField]
        private bool isCloseEndSetActiveSelf = true;

        void Start()
        {
            
        }
        protected virtual void OnEnable()
        {
            if (enableAutoPlay)
            {
                // This runs on every enable, so a panel deactivated by a close animates in again
                // when it is re-enabled.
                Show(showAnimatorTime, null);
            }
        }

        public virtual void Show(System.Action onShowComplete = null)
        {
            Show(showAnimatorTime, onShowComplete);
        }

        public virtual void Close(System.Action onCloseComplete = null)
        {
            Close(closeAnimatorTime, onCloseComplete);
        }

        public virtual void Show(float animatorTime, Action onShowComplete)
        {
            
        }

        protected virtual void NotifyShowComplete(Action onShowComplete)
        {
            if (onShow_Complete != null)
            {
                onShow_Complete.Invoke();
            }

            if (onShowComplete != null)
                onShowComplete();
        }


        public virtual void Close(float animatorTime, Action onCloseComplete)
        {
            
        }

        protected virtual void NotifyCloseComplete(Action onCloseComplete)
        {
            if (onClose_Complete != null)
            {
                onClose_Complete.Invoke();
            }

            if (onCloseComplete != null)
                onCloseComplete();

            // Deactivation comes after both callbacks, so they still run while the object is
            // active.
            if(isCloseEndSetActiveSelf)
                gameObject.SetActive(false);
        }
    }
}
