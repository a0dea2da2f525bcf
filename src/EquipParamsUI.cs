/*
 * Lists up to four effect lines for a piece of equipment, one per ParamItem child. The equipment's
 * quality decides how many lines appear, and its star level decides which of them are active;
 * inactive ones get colored "not active" text. Each line is built in a shared StringBuilder from
 * an attribute id, a percent-or-flat flag and a value, with the attribute's name taken from the
 * attribute config.
 */
using UnityEngine;
using System;
using JalleLix.UI;
using System.Text;
using static UnitConfigHelper;

public class EquipParamsUI : MonoBehaviour
{
    private ItemAry<ParamItem> itemAry_ParamItem;
    private readonly StringBuilder stringBuilder = new StringBuilder();

    private void Awake()
    {
        InitFind();
    }

    private void InitFind()
    {
        // The guard lets ShowParams call this before Awake has run, for example while the object
        // is still inactive, without rebuilding the rows.
        if (itemAry_ParamItem != null)
        {
            return;
        }
        itemAry_ParamItem = new ItemAry<ParamItem>(transform);
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    public void ShowParams(PlayerData_Equip playerData_Equip)
    {
        InitFind();
        // Makes sure four rows exist, then hides them all so that only the rows for this quality
        // reappear.
        itemAry_ParamItem.UpdateItemCount(4);
        itemAry_ParamItem.SetActiveAll(false);
        var equipConfig = playerData_Equip.GetConfig();
        // Example: quality 3 with starLv 1 shows three rows. effect1 is always active, effect2 is
        // active, and effect3 is marked not active because it needs two stars.
        if (equipConfig.quality >= 1)
        {
            ShowEquipEffectInfo(equipConfig.effect1, true, 0, itemAry_ParamItem.GetItem(0));
        }
        if (equipConfig.quality >= 2)
        {
            ShowEquipEffectInfo(equipConfig.effect2, playerData_Equip.starLv >= 1, 1, itemAry_ParamItem.GetItem(1));
        }
        if (equipConfig.quality >= 3)
        {
            ShowEquipEffectInfo(equipConfig.effect3, playerData_Equip.starLv >= 2, 2, itemAry_ParamItem.GetItem(2));
        }
        if (equipConfig.quality >= 4)
        {
            ShowEquipEffectInfo(equipConfig.effect4, playerData_Equip.starLv >= 3, 3, itemAry_ParamItem.GetItem(3));
        }

    }

    public void ClearAllShow()
    {
        itemAry_ParamItem.SetActiveAll(false);
    }

    /// <summary>
    /// infos is read as [attribute id, kind, value]. Kind 0 shows the value as a percent with two
    /// decimals, so 0.05 becomes "5.00%"; any other kind appends the raw number. An empty array or
    /// an unknown id returns an empty string and leaves the row hidden.
    /// </summary>
    private string ShowEquipEffectInfo(float[] infos, bool isUnlock, int needStar, ParamItem paramItem)
    {
        if (infos == null || infos.Length == 0)
        {
            return "";
        }
        // The builder is shared across rows and calls, so it must be cleared before each line.
        stringBuilder.Clear();
        ConfigManager.Attributes.TryGetValue((int)infos[0], out Configs.Attribute attribute);
        if (attribute != null)
        {
            // needStar is the row index: row 0 shows no stars, and rows 1 to 3 show one to three
            // stars marking the level that activates them.
            if (needStar > 0)
            {
                paramItem.ShowStar(needStar);
            }
            stringBuilder.Append(attribute.attributeName).Append(": +");

            if (infos[1] == 0)
            {
                stringBuilder.Append((infos[2] * 100).ToString("F2")).Append("%");
            }
            else
            {
                stringBuilder.Append(infos[2]);
            }
            if (!isUnlock)
            {
                stringBuilder.Append("<color=#03D5E6>").Append("（未激活）</color>");
            }
            paramItem.SetParamText(stringBuilder.ToString());
            return stringBuilder.ToString();
        }
        return "";
    }


    public class ParamItem : ItemBaseUI
    {
        private UIText textParam;
        private Transform stars;
        private ItemAry<ItemBaseUI> itemAry_Star;

        public override void InitFind(Transform transform)
        {
            base.InitFind(transform);
            // The text sits on the row root itself, and the stars container is a child named
            // stars.
            textParam = transform.GetComponent<UIText>();
            stars = transform.Find("stars");
            itemAry_Star = new ItemAry<ItemBaseUI>(stars);
            itemAry_Star.SetActiveAll(false);
        }

        public void ShowStar(int starCount)
        {
            for (int i = 0; i < starCount; i++)
            {
                itemAry_Star.items[i].SetActive(true);
            }
        }

        internal void SetParamText(string v)
        {
            textParam.SetText(v);
            // Setting the text also reveals the row, which is how rows hidden by ShowParams come
            // back.
            SetActive(true);
        }
    }
}
