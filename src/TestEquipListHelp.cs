/*
 * Debug-only helper that lists every configured equip as a button and adds the clicked equip to
 * the parent UIEquipList. Outside Debug mode, Awake destroys the component. Otherwise Awake builds
 * the item array, and Start finds the parent list and fills one entry per equip config.
 */
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;

public class TestEquipListHelp : MonoBehaviour
{
    [SerializeField] Transform paramParent;
    ItemAry<ParamItem> itemAry;
    UIEquipList uiEquipList;

    void Awake()
    {
        if (GameSettings.Instance.Mode != RuntimeMode.Debug)
        {
            Destroy(this);
            return;
        }
        itemAry = new ItemAry<ParamItem>(paramParent);
    }

    void Start()
    {
        uiEquipList = GetComponentInParent<UIEquipList>();
        UpdateShow();
    }

    private void UpdateShow()
    {
        itemAry.UpdateItemCount(14);
        itemAry.SetActiveAll(false);
        int index = 0;
        // Entries follow the dictionary's enumeration order, and index keeps them contiguous from
        // 0.
        foreach (var equipConfig in ConfigManager.Equips.Values)
        {
            var item = itemAry.GetItem(index);
            item.SetData(equipConfig);
            item.onClick = OnClick_Item;
            item.SetActive(true);
            index++;
        }
    }

    private void OnClick_Item(ParamItem item)
    {
        // If no UIEquipList is found above this object, clicks are ignored.
        if (uiEquipList != null)
        {
            uiEquipList.TestAddEquip(item.equipConfig.equipId);
        }
    }

    public class ParamItem : ItemBaseUI
    {
        internal Configs.Equip equipConfig { get; private set; }
        public System.Action<ParamItem> onClick;
        private Text textName;

        public override void InitFind(Transform transform)
        {
            base.InitFind(transform);
            textName = transform.GetComponentInChildren<Text>();
        }

        internal void SetData(Configs.Equip item)
        {
            this.equipConfig = item;
            // textName is null when the item has no Text child. The config is still stored, so
            // clicks keep working.
            if (textName != null)
            {
                textName.text = item.equipName;
            }
        }

        protected override void OnClick_btnItem()
        {
            onClick?.Invoke(this);
        }
    }
}
