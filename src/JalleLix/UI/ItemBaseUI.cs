/*
 * ItemBase keeps the Transform and GameObject that an ItemAry entry wraps. ItemBaseUI adds the
 * RectTransform and routes the Button click on the same object to OnClick_btnItem, which
 * subclasses override.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace JalleLix.UI
{
    /// <summary>
    /// 可加载到ItemAry中
    /// </summary>
    public class ItemBase
    {
        public Transform transform;
        public GameObject gameObject;

        public virtual void InitFind(Transform transform)
        {
            this.transform = transform;
            this.gameObject = transform.gameObject;
        }

        public virtual void SetActive(bool isActive)
        {
            if (gameObject != null)
            {
                gameObject.SetActive(isActive);
            }
        }
    }
    public class ItemBaseUI : ItemBase
    {
        public RectTransform rectTransform;

        protected Button btn;

        public override void InitFind(Transform transform)
        {
            base.InitFind(transform);

            // This is null when the object has no RectTransform.
            this.rectTransform = transform.GetComponent<RectTransform>();

            AddItemClickEvent();
        }

        protected virtual void AddItemClickEvent()
        {
            btn = this.transform.GetComponent<Button>();
            if (btn != null)
            {
                // Clearing first keeps a repeated InitFind on the same object from stacking
                // handlers. It removes only listeners added in code, not those set in the
                // Inspector.
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(this.OnClick_btnItem);
            }
        }

        protected virtual void OnClick_btnItem()
        {

        }
    }
}
