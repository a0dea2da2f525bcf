using System.Linq;
using UnityEngine;

namespace JalleLix.UI
{
    /// <summary>
    /// Wraps the children of a parent Transform as a growable pool of ItemBase wrappers. The
    /// constructor wraps each existing child with InitFind. GetItem and UpdateItemCount add entries
    /// by cloning the first item's GameObject under the parent, and each new clone starts inactive.
    /// GetActiveFalseItem hands out the first entry whose object is inactive, or null when there is
    /// none.
    /// </summary>
    public class ItemAry<T> where T : ItemBase, new()
    {
        public Transform parent;
        public System.Collections.Generic.List<T> items;

        public ItemAry(Transform parent)
        {
            this.parent = parent;
            items = CreateItems(parent);
        }

        public virtual void SetActiveAll(bool isActive)
        {
            if (items == null || items.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (item != null)
                {
                    item.SetActive(isActive);
                }
            }
        }
        protected virtual System.Collections.Generic.List<T> CreateItems(Transform parent)
        {
            // The list order follows the children's sibling order.
            T[] ary = new T[parent.childCount];
            for (int i = 0; i < parent.childCount; i++)
            {
                var item = parent.GetChild(i);

                T newItem = new T();
                newItem.InitFind(item);
                ary[i] = newItem;
            }
            return ary.ToList();
        }

        public void UpdateItemCount(int count)
        {
            while (items.Count < count)
            {
                // Each new entry clones items[0], so the parent needs at least one child, or this
                // index throws.
                GameObject newGB = GameObject.Instantiate(items[0].gameObject);

                T item = new T();
                item.InitFind(newGB.transform);
                // Passing false keeps the clone's local position, rotation and scale values.
                item.transform.SetParent(this.parent.transform, false);
                item.SetActive(false);
                items.Add(item);
            }
        }

        public T GetItem(int index)
        {
            if (index < items.Count)
            {
                return items[index];
            }
            else
            {
                // The pool grows three at a time until the index fits. For example, with 5 items,
                // index 10 grows the pool to 8 and then to 11.
                UpdateItemCount(items.Count + 3);
                return GetItem(index);
            }
        }

        public T GetActiveFalseItem()
        {
            foreach (var item in items)
            {
                // activeInHierarchy is false when a parent is inactive, so under an inactive
                // parent the first entry is returned.
                if (!item.gameObject.activeInHierarchy)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
