/*
 * Runs the equipment star-upgrade screen, where the player long-presses bag items and other
 * equipment to feed them in as material. OnShow takes the target equipment and whether it is worn
 * by a hero or sits in the equipment list, then ShowEquip, ResetConsumables and
 * ShowConsumablesList build the view. Each long press changes one material's use count and calls
 * UpdateConsumablesExp. That method recomputes the experience total, the fill bars, the coin and
 * diamond balance, and the affordability flags that the intensify click checks. Intensifying
 * settles the currency, consumes the materials, then either raises the star level or stores the
 * experience. Afterwards it rebuilds the material list and saves the player data.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Random = System.Random;

/// <summary> UI装备强化</summary> ...
public class UIEquipIntensify : UIBase
{
  //填入UIText
  private UIText textExp;
  //界面上的UIButtonData组件
  private UIButton btnReset;
  //界面上的UIButtonData组件
  private UIButton btnCloseBg;
  //填入Transform
  private Transform equipSlotParent;
  //填入Image
  private Image imgStarExp;
  //填入Image
  private Image imgStarExpPreview;
  //填入UIText
  private UIText textCoin;
  //界面上的UIButtonData组件
  private UIButton btnEquipIntensify;
  //填入UIText
  private UIText textEquipExp;
  //填入UIText
  private UIText textEquipName;
  //界面上的UIButtonData组件
  private UIButton btnClose;
  //填入UIText
  private UIText textDiamond;
  //填入UIText
  private UIText textEquipCurrentStarLv;
  //填入Transform
  private Transform equipSlot;
  //填入UIText
  private UIText textConsumablesExp;
  //填入UIText
  private UIText textEquipNextStarLv;

  //填入EquipParamsUI
  private EquipParamsUI equipParamsUI;
  private readonly StringBuilder stringBuilder = new StringBuilder();
  private EquipSlot equipSlotCs;
  /// <summary>
  /// Material candidates, filled by ShowConsumablesList only when empty; ResetConsumables clears
  /// it, so the next list build reads the current inventory.
  /// </summary>
  private List<IntensifyConsumablesEquipData> consumablesEquips = new List<IntensifyConsumablesEquipData>();
  /// <summary> 强化的目标装备 </summary> ...
  private PlayerData_Equip currentEquipData;//传过来的参数
  /// <summary>
  /// Set by ShowEquip from the equipment's quality; its maxStar clamps the new star level after an
  /// upgrade.
  /// </summary>
  private Configs.EquipQuality equipQualityConfig;
  /// <summary>
  /// Taken from the second OnShow argument; selects the hero path or the equipment-list path when
  /// intensifying.
  /// </summary>
  private IntensifyTargetType intensifyTargetType;

  #region Init
  /// <summary>
  /// btnClose serves as the "already bound" flag, so the lookups and listeners are added once; the
  /// background button shares the close handler.
  /// </summary>
  private void InitFind(Transform transform)
  {
    if (btnClose != null)
      return;
    textExp = transform.Find("view/costLayout/textExp").GetComponent<UIText>();
    btnReset = transform.Find("view/opLayout/btnReset").GetComponent<UIButton>();
    btnCloseBg = transform.Find("btnCloseBg").GetComponent<UIButton>();
    equipSlotParent = transform.Find("view/consumablesBg/Scroll View/Viewport/equipSlotParent").GetComponent<Transform>();
    imgStarExp = transform.Find("view/starExpBg/imgStarExp").GetComponent<Image>();
    imgStarExpPreview = transform.Find("view/starExpBg/imgStarExpPreview").GetComponent<Image>();
    textCoin = transform.Find("view/costLayout/textCoin").GetComponent<UIText>();
    btnEquipIntensify = transform.Find("view/opLayout/btnEquipIntensify").GetComponent<UIButton>();
    textEquipExp = transform.Find("view/starExpBg/textEquipExp").GetComponent<UIText>();
    textEquipName = transform.Find("view/textEquipName").GetComponent<UIText>();
    btnClose = transform.Find("MainTop/btnClose").GetComponent<UIButton>();
    textDiamond = transform.Find("view/costLayout/textDiamond").GetComponent<UIText>();
    textEquipCurrentStarLv = transform.Find("view/starExpBg/textEquipCurrentStarLv").GetComponent<UIText>();
    equipSlot = transform.Find("view/equipSlot").GetComponent<Transform>();
    textConsumablesExp = transform.Find("view/textConsumablesExp").GetComponent<UIText>();
    textEquipNextStarLv = transform.Find("view/starExpBg/textEquipNextStarLv").GetComponent<UIText>();
    equipParamsUI = transform.Find("view/equipParamsUI").GetComponent<EquipParamsUI>();

    equipSlotCs = new EquipSlot();
    equipSlotCs.InitFind(equipSlot);
    itemAry_consumablesSlot = new JalleLix.UI.ItemAry<EquipSlot>(equipSlotParent);
    btnClose.onClick.AddListener(OnClick_btnClose);
    btnEquipIntensify.onClick.AddListener(OnClick_btnEquipIntensify);
    btnReset.onClick.AddListener(OnClick_btnReset);
    btnCloseBg.onClick.AddListener(OnClick_btnClose);
    textConsumablesExp.SetText("材料经验：0");
  }

  /// <summary> 强化装备 </summary> ...
  private void OnClick_btnEquipIntensify()
  {
    // Checks run in order: no material, then coin, then diamond. The flags and totals come from
    // the latest UpdateConsumablesExp call.
    if (sumConsumablesExp == 0)
    {
      MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("请长按材料或装备增加强化经验！");
      return;
    }
    if (!isCanCost_Coin)
    {
      MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("<color=red>金币不足</color>！");
      return;
    }
    if (!isCanCost_Diamond)
    {
      MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("<color=red>钻石不足</color>！");
      return;
    }
    if (intensifyTargetType == UIEquipIntensify.IntensifyTargetType.EqupList)
    {
      IntensifyEquipListEquip();

    }
    else
    {
      IntensifyHeroEquip();
    }

    // Runs after either path, whether the star level rose or the experience was only stored.
    MonoSingleton<AssetManager>.Instance.Open<UIAchievement>(false);
    Messenger.Broadcast("Lobby_Update_btnAchievement_RedDot");
    PlayerData.Save(true);
  }

  /// <summary>
  /// Hero path: changes the worn equipment object in place instead of creating a new entry.
  /// </summary>
  private void IntensifyHeroEquip()
  {
    if (currentEquipData != null)
    {
      // The last* values are negative when the player pays and positive when surplus is refunded.
      CostOrGet(PlayerData.coin, lastCostOrGetCoin);
      CostOrGet(PlayerData.diamond, lastCostOrGetDiamond);
      ClearCostConsumables();
      // previewExp and upgradeCostEquipExp_Max were set by UpdateConsumablesExp. Example: with a
      // cap of 100, a preview of 135 and 10 experience per stone, the surplus is 35, which gives 3
      // stones; the leftover 5 is dropped because starExp is reset to 0.
      if (previewExp >= upgradeCostEquipExp_Max)
      {
        MonoSingleton<SoundManager>.Instance.PlaySound("chengJiuJiangLi");
        float currentEquipStarExp = previewExp - upgradeCostEquipExp_Max;

        Configs.Item itemConfig;
        ConfigManager.Items.TryGetValue((int)BAG_TYPE.STONE, out itemConfig);
        // Uses 10 experience per stone when the stone item config is not found.
        int intensifyStoneExp = itemConfig != null ? itemConfig.param : 10;
        int getIntensifyStoneCount = (int)currentEquipStarExp / intensifyStoneExp;

        PlayerData.allItems.AddItem((int)BAG_TYPE.STONE, getIntensifyStoneCount);
        MonoSingleton<AssetManager>.Instance.Open<UIPrompt>($"强化成功，多余经验返还为强化石:{getIntensifyStoneCount}个！");
        int starLv = currentEquipData.starLv + 1;
        starLv = Mathf.Clamp(starLv, 0, equipQualityConfig.maxStar);
        currentEquipData.starLv = starLv;
        currentEquipData.starExp = 0;
        // ResetConsumables must come before ShowConsumablesList so the list is rebuilt from the
        // counts left after ClearCostConsumables.
        ResetConsumables();
        ShowEquip(currentEquipData, true);
        ShowConsumablesList();
      }
      else
      {
        currentEquipData.starExp += sumConsumablesExp;
        ShowEquip(currentEquipData);
        ResetConsumables();
        ShowConsumablesList();
      }
    }
  }

  /// <summary>
  /// List path: equipment here is a stack with equipCount. An upgrade removes one copy and adds a
  /// new entry with the raised star level and 0 experience, and the screen switches to that entry.
  /// </summary>
  private void IntensifyEquipListEquip()
  {
    if (currentEquipData != null)
    {
      CostOrGet(PlayerData.coin, lastCostOrGetCoin);
      CostOrGet(PlayerData.diamond, lastCostOrGetDiamond);
      ClearCostConsumables();
      if (previewExp >= upgradeCostEquipExp_Max)
      {
        MonoSingleton<SoundManager>.Instance.PlaySound("chengJiuJiangLi");
        float currentEquipStarExp = previewExp - upgradeCostEquipExp_Max;
        Configs.Item itemConfig;
        ConfigManager.Items.TryGetValue((int)BAG_TYPE.STONE, out itemConfig);
        int intensifyStoneExp = itemConfig != null ? itemConfig.param : 10;
        int getIntensifyStoneCount = (int)currentEquipStarExp / intensifyStoneExp;
        PlayerData.allItems.AddItem((int)BAG_TYPE.STONE, getIntensifyStoneCount);
        MonoSingleton<AssetManager>.Instance.Open<UIPrompt>($"强化成功，多余经验返还为强化石:{getIntensifyStoneCount}个！");

        currentEquipData.ReduceEquipNum(1);
        int starLv = currentEquipData.starLv + 1;
        starLv = Mathf.Clamp(starLv, 0, equipQualityConfig.maxStar);
        var equip = PlayerData.allEquips.AddEquip(currentEquipData.equipID, starLv, 0);
        currentEquipData = equip;
        ResetConsumables();
        ShowEquip(equip, true);
        ShowConsumablesList();
      }
      else
      {
        // A single-copy stack takes the experience in place. Otherwise one copy is split off
        // through AddEquip with the material experience as its third argument, and the screen
        // follows that new entry.
        if (currentEquipData.equipCount == 1)
        {
          currentEquipData.starExp += sumConsumablesExp;
          ShowEquip(currentEquipData, false);
        }
        else
        {
          currentEquipData.ReduceEquipNum(1);
          var equip = PlayerData.allEquips.AddEquip(currentEquipData.equipID, currentEquipData.starLv, sumConsumablesExp);
          currentEquipData = equip;
          ShowEquip(equip);
        }
        ResetConsumables();
        ShowConsumablesList();
      }
    }
  }

  /// <summary> 负数花费，正数返还 </summary>
  private void CostOrGet(PlayerData_Currency currency, int value)
  {
    if (value < 0)
      currency.Cost(value);
    else
      currency.Add(value);
  }

  /// <summary>
  /// Subtracts each candidate's use count from its item or equipment stack; untouched candidates
  /// subtract 0.
  /// </summary>
  private void ClearCostConsumables()
  {
    //清空消耗的材料
    foreach (var consumablesEquip in consumablesEquips)
    {
      if (consumablesEquip.itemData != null)
      {
        consumablesEquip.itemData.ReduceItemNum(consumablesEquip.currentUseCount);
      }
      else if (consumablesEquip.equipData != null)
      {
        consumablesEquip.equipData.ReduceEquipNum(consumablesEquip.currentUseCount);
      }
    }
  }

  private void OnClick_btnReset()
  {
    MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("重置强化材料数量成功");
    ResetConsumables();
    ShowConsumablesList();
  }

  /// <summary>
  /// Clears the candidates and every total, but does not redraw; callers follow it with
  /// ShowConsumablesList, which rebuilds and recomputes.
  /// </summary>
  private void ResetConsumables()
  {
    consumablesEquips.Clear();
    sumConsumablesExp = 0;
    sumConsumablesCoin = 0;
    sumConsumablesDiamond = 0;
    lastCostOrGetCoin = 0;
    lastCostOrGetDiamond = 0;
  }
  #endregion

  /// <summary>
  /// Also closes the info popup and broadcasts, so the lobby can react to the whole flow ending.
  /// </summary>
  private void OnClick_btnClose()
  {
    MonoSingleton<AssetManager>.Instance.Close<UIEquipIntensify>();
    MonoSingleton<AssetManager>.Instance.Close<UIEquipInfo>();
    Messenger.Broadcast("Lobby_OnClose_UIEquipIntensify");
  }

  #region UI Method
  /// <summary>
  /// ShowEquip runs first because it sets isMaxStarLv and equipQualityConfig, which the list build
  /// and the cost math read.
  /// </summary>
  public override void OnShow(params object[] args)
  {
    InitFind(transform);
    //界面初始化数据填入
    if (args != null && args.Length > 0)
    {
      currentEquipData = args[0] as PlayerData_Equip;
      if (args.Length > 1)
      {
        intensifyTargetType = (IntensifyTargetType)args[1];
      }
      ShowEquip(currentEquipData);
      ResetConsumables();
      ShowConsumablesList();
    }
  }

  /// <summary>
  /// Candidates are all bag items with a count above 0 and all equipment with a count above 0. The
  /// target itself is left out only when it is a single copy.
  /// </summary>
  private void ShowConsumablesList()
  {
    //显示材料列表
    var allEquips = PlayerData.allEquips;
    if (consumablesEquips == null || consumablesEquips.Count <= 0)
    {
      foreach (var item in PlayerData.allItems.items)
      {
        if (item.itemCount > 0)
          consumablesEquips.Add(new IntensifyConsumablesEquipData() { currentUseCount = 0, itemData = item });
      }

      foreach (var playerData_Equip in allEquips.equips)
      {
        //不显示自身，并且装备该装备的英雄上装备 >0个 不能当作消耗材料
        if (playerData_Equip != currentEquipData || playerData_Equip.equipCount != 1)
        {
          if (playerData_Equip.equipCount > 0)
            consumablesEquips.Add(new IntensifyConsumablesEquipData() { currentUseCount = 0, equipData = playerData_Equip });
        }
      }
    }

    var slotIndex = 0;
    //设置数量
    itemAry_consumablesSlot.UpdateItemCount(consumablesEquips.Count);

    foreach (var cs in itemAry_consumablesSlot.items)
    {
      cs.SetActive(true);
      cs.SetActive_textEquipCount(false);
      cs.SetActive_Equip(false);
    }

    UpdateConsumablesExp();

    // At max star the slots stay active but blank, with no long-press handler attached, so nothing
    // can be fed in.
    if (isMaxStarLv)
    {
      return;
    }

    var count = 0;
    foreach (var item in consumablesEquips)
    {
      var cs = itemAry_consumablesSlot.GetItem(slotIndex);

      if (item.equipData != null)
      {
        cs.UpdateEquipUI(item.equipData);
      }
      else
      {
        cs.UpdateEquipUI(item.itemData);
      }
      count = item.equipData != null ? item.equipData.equipCount : item.itemData.itemCount;
      stringBuilder.Clear();
      stringBuilder.Append(item.currentUseCount).Append("/").Append(count);
      cs.Set_textEquipCount(stringBuilder.ToString());
      cs.Set_textEquipCount_Color(item.currentUseCount > 0 ? Color.green : Color.white);
      cs.SetActive_textEquipCount(true);
      cs.SetIsCanClickEquip(false);
      cs.getButtonLongPress.notifyEventIntervalTime = 0.1f;
      // Slots are reused across rebuilds, so old handlers are removed first; the lambda captures
      // this slot and this candidate.
      cs.getButtonLongPress.onClickLongPress.RemoveAllListeners();

      cs.getButtonLongPress.onClickLongPress.AddListener((b) => OnLongPress_Slot(cs, b, item));
      cs.SetActive(true);

      slotIndex++;
    }
  }

  /// <summary>
  /// Counts the press-down notifications during one hold and is reset on release; it speeds up how
  /// fast bag items are added.
  /// </summary>
  int longPressEventCount;
  /// <summary>
  /// While held, isClickDown arrives every 0.1 s, as set in ShowConsumablesList. Equipment adds 1
  /// per event, while items add 1 + n/2, so events 1–4 add 1, 2, 2 and 3. The use count is then
  /// clamped to what may be used.
  /// </summary>
  private void OnLongPress_Slot(EquipSlot equipSlot, bool isClickDown, IntensifyConsumablesEquipData item)
  {
    if (isClickDown)
    {
      longPressEventCount++;
      var count = 0;
      if (item.equipData != null)
      {
        item.currentUseCount++;
        // The target's own stack keeps one copy back. Starred equipment other than the target is
        // limited to one copy per use.
        count = item.equipData == currentEquipData ? item.equipData.equipCount - 1 : item.equipData.equipCount;
        if (item.equipData.starLv > 0 && item.equipData != currentEquipData)
        {
          count = 1;
        }
      }
      else
      {
        item.currentUseCount += 1 + longPressEventCount / 2;
        count = item.itemData.itemCount;
      }

      item.currentUseCount = Mathf.Clamp(item.currentUseCount, 0, count);
      stringBuilder.Clear();
      stringBuilder.Append(item.currentUseCount).Append("/").Append(count);
      equipSlot.Set_textEquipCount(stringBuilder.ToString());
      equipSlot.Set_textEquipCount_Color(item.currentUseCount > 0 ? Color.green : Color.white);
      UpdateConsumablesExp();
    }
    else
    {
      longPressEventCount = 0;

    }
  }

  /// <summary>
  /// Items give config param × use count. Equipment gives baseEquipExp × use count, plus (when
  /// starred and used) the upgrade costs of levels 0..starLv-1 and its starExp, counted once. Coin
  /// returned equals that equipment sum, and diamonds are 10% of it, truncated. Example: base 20,
  /// count 2, starLv 1, level-0 cost 50, starExp 5 give 95 experience, 95 coin and 9 diamonds.
  /// </summary>
  private void UpdateConsumablesExp()
  {
    sumConsumablesExp = 0;
    sumConsumablesCoin = 0;
    sumConsumablesDiamond = 0;
    foreach (var item in consumablesEquips)
    {
      var exp = 0;
      if (item.itemData != null)
      {
        exp = item.itemData.GetConfig().param * item.currentUseCount;
        sumConsumablesExp += exp;
      }
      else
      {
        // The quality config is looked up once per candidate and cached on it.
        if (item.equipQualityConfig == null)
        {
          ConfigManager.EquipQualitys.TryGetValue(item.equipData.GetConfig().quality, out item.equipQualityConfig);
        }
        int intensifyExp = 0;
        int sumEquipCost = 0;
        if (item.currentUseCount > 0)
        {
          exp = exp + (item.equipQualityConfig.baseEquipExp * item.currentUseCount);
          sumConsumablesExp += exp;
          sumEquipCost += exp;
          if (item.equipData.starLv > 0)
          {
            // 计算装备升级经验
            for (var i = 0; i < item.equipData.starLv; i++)
            {
              Configs.EquipStar starConfig;
              ConfigManager.EquipStars.TryGetValue(i, out starConfig);
              if (starConfig != null)
              {
                intensifyExp += starConfig.upgradeCostEquipExp;
                sumEquipCost += starConfig.upgradeCostEquipExp;
              }
            }

            intensifyExp += item.equipData.starExp;
            sumEquipCost += item.equipData.starExp;
          }
        }
        if (sumEquipCost > 0)
        {
          sumConsumablesCoin += sumEquipCost;
          var diamond = (int)(sumEquipCost * 0.1f);
          sumConsumablesDiamond += diamond;
        }

        sumConsumablesExp += intensifyExp;
      }
    }
    stringBuilder.Clear();
    stringBuilder.Append("材料提供经验：").Append(sumConsumablesExp).Append(",");

    stringBuilder.Append("金币：").Append(sumConsumablesCoin).Append(",");
    stringBuilder.Append("钻石：").Append(sumConsumablesDiamond);
    textConsumablesExp.SetText(stringBuilder.ToString());

    Configs.EquipStar equipStarConfig;
    // The fill bars use float division, so 30 out of a cap of 100 fills to 0.3; the preview bar is
    // capped at 1.
    ConfigManager.EquipStars.TryGetValue(currentEquipData.starLv, out equipStarConfig);
    upgradeCostEquipExp_Max = equipStarConfig.upgradeCostEquipExp;
    float currentCount = currentEquipData.starExp;

    var amount = currentCount / upgradeCostEquipExp_Max;
    imgStarExp.fillAmount = amount;
    previewExp = (sumConsumablesExp + currentCount);

    amount = (sumConsumablesExp + currentCount) / upgradeCostEquipExp_Max;
    if (amount > 1)
      amount = 1;
    imgStarExpPreview.fillAmount = amount;


    // Only the experience needed to reach the cap is charged. Example: cap 100, starExp 30 and 95
    // material experience use 70; with a coin rate of 2 and a coin return of 95, the result is 95
    // - 140 = -45, so 45 is paid.
    currentUseExp = (int)(upgradeCostEquipExp_Max - currentCount);
    currentUseExp = sumConsumablesExp > currentUseExp ? currentUseExp : sumConsumablesExp;
    //强化应该花费
    var currentCost = equipStarConfig.upgradeCostCoinRate * currentUseExp;
    lastCostOrGetCoin = (int)(sumConsumablesCoin - currentCost);
    var currentCostDiamond = equipStarConfig.upgradeCostDiamondRate * currentUseExp;
    lastCostOrGetDiamond = (int)(sumConsumablesDiamond - currentCostDiamond);
    textCoin.SetText(lastCostOrGetCoin >= 0 ? "+" + lastCostOrGetCoin : lastCostOrGetCoin.ToString());
    textDiamond.SetText(lastCostOrGetDiamond >= 0 ? "+" + lastCostOrGetDiamond : lastCostOrGetDiamond.ToString());

    // Affordability is checked only when the balance is negative; a refund is always allowed.
    isCanCost_Coin = true;
    isCanCost_Diamond = true;
    if (lastCostOrGetCoin < 0)
    {
      isCanCost_Coin = PlayerData.coin.IsCanCost(lastCostOrGetCoin);
      textCoin.color = isCanCost_Coin ? Color.white : Color.red;
    }
    else
    {
      textCoin.color = Color.white;
    }
    if (lastCostOrGetDiamond < 0)
    {
      isCanCost_Diamond = PlayerData.diamond.IsCanCost(lastCostOrGetDiamond);
      textDiamond.color = isCanCost_Diamond ? Color.white : Color.red;
    }
    else
    {
      textDiamond.color = Color.white;
    }

    stringBuilder.Clear();
    // Shows "(stored + material)/cap", without clamping to the cap.
    stringBuilder.Append("(").Append(currentEquipData.starExp).Append("+").Append(sumConsumablesExp).Append(")/").Append(equipStarConfig.upgradeCostEquipExp);
    textEquipExp.SetText(stringBuilder.ToString());
  }

  /// <summary>
  /// Set by ShowEquip; when true, ShowConsumablesList stops before filling the slots.
  /// </summary>
  private bool isMaxStarLv = false;//预估强化等级显示为最大强化等级
  private bool isCanCost_Coin = false;
  private bool isCanCost_Diamond = false;
  //预估经验计算
  private float upgradeCostEquipExp_Max;

  private float previewExp;
  /// <summary>
  /// Redraws the header and caches the quality config, then hides the cost widgets and buttons.
  /// They come back only when a star config exists and starLv is below maxStar. isShowStarAnm plays
  /// the last-star scale animation after an upgrade.
  /// </summary>
  private void ShowEquip(PlayerData_Equip currentEquipData, bool isShowStarAnm = false)
  {
    var config = currentEquipData.GetConfig();
    textEquipName.SetText(config.equipName);
    equipParamsUI.ShowParams(currentEquipData);
    var equipBaseUI = equipSlotCs.UpdateEquipUI(currentEquipData);
    if (isShowStarAnm && equipBaseUI != null)
      equipBaseUI.LastStarScaleAnm();
    Configs.EquipQuality equipQualityConfig;
    ConfigManager.EquipQualitys.TryGetValue(config.quality, out equipQualityConfig);
    Configs.EquipStar equipStarConfig;
    ConfigManager.EquipStars.TryGetValue(currentEquipData.starLv, out equipStarConfig);
    this.equipQualityConfig = equipQualityConfig;
    btnEquipIntensify.gameObject.SetActive(false);
    btnReset.gameObject.SetActive(false);
    textExp.gameObject.SetActive(false);
    textCoin.gameObject.SetActive(false);
    textDiamond.gameObject.SetActive(false);
    textEquipCurrentStarLv.SetText($"当前等级：{currentEquipData.starLv}");
    if (equipStarConfig != null && currentEquipData.starLv < equipQualityConfig.maxStar)
    {
      isMaxStarLv = false;
      float starUpgradeExp = equipStarConfig.upgradeCostEquipExp;
      var currentCount = currentEquipData.starExp;

      var amount = currentCount / starUpgradeExp;
      imgStarExp.fillAmount = amount;
      textEquipNextStarLv.SetText(string.Format("下一级：{0}", currentEquipData.starLv + 1));
      // A non-positive cost for this level swaps the next-level text for the full-level label,
      // while the buttons stay shown.
      if (equipStarConfig.upgradeCostEquipExp <= 0)
      {
        textEquipNextStarLv.SetText("<color=yellow>【已满级】</color>");
      }

      textExp.SetText("0");
      textCoin.SetText(("0"));
      textDiamond.SetText(("0"));
      textExp.gameObject.SetActive(true);
      textCoin.gameObject.SetActive(true);
      textDiamond.gameObject.SetActive(true);
      btnEquipIntensify.gameObject.SetActive(true);
      btnReset.gameObject.SetActive(true);
    }
    else
    {
      isMaxStarLv = true;
      // At the max branch, star level 0 means the quality allows no stars, so the "cannot upgrade"
      // label is shown; otherwise the full-level label is shown.
      textEquipNextStarLv.SetText(currentEquipData.starLv == 0 ? "<color=red>【不可升星】</color>" : "<color=yellow>【已满级】</color>");

    }
    textEquipNextStarLv.color = isMaxStarLv ? Color.red : Color.white;
  }

  private int currentUseExp;
  #endregion

  private JalleLix.UI.ItemAry<EquipSlot> itemAry_consumablesSlot;

  private int sumConsumablesExp;
  private int sumConsumablesCoin;
  private int sumConsumablesDiamond;
  private int lastCostOrGetCoin;
  private int lastCostOrGetDiamond;

  /// <summary>
  /// One material candidate; ShowConsumablesList sets either equipData or itemData, never both, and
  /// the cost math branches on which one is set.
  /// </summary>
  public class IntensifyConsumablesEquipData
  {
    public PlayerData_Equip equipData;
    public PlayerData_Item itemData;
    public int currentUseCount;
    internal Configs.EquipQuality equipQualityConfig;
    internal Configs.EquipStar equipStarConfig;
  }

  private void Start()
  {
  }

  /// <summary>
  /// Listens only while enabled; a currency update reruns UpdateConsumablesExp so the affordability
  /// colours and flags follow the new balance.
  /// </summary>
  void OnEnable()
  {
    Messenger.AddListener("UpdateTopAssetUI", OnUpdateTopAssetUI);
  }

  void OnDisable()
  {
    Messenger.RemoveListener("UpdateTopAssetUI", OnUpdateTopAssetUI);
  }

  private void OnUpdateTopAssetUI()
  {
    UpdateConsumablesExp();
  }

  /// <summary>
  /// Passed by the info popup: HeroEquip changes the worn equipment in place, while EqupList splits
  /// copies off a stack.
  /// </summary>
  public enum IntensifyTargetType
  {
    HeroEquip,
    EqupList,
  }

}
