/*
 * Shows a details popup for either one piece of equipment or one bag item, depending on the
 * runtime type of the first OnShow argument. An optional second argument sets the show mode, which
 * decides which action buttons appear. OnShow binds the child widgets and button listeners once,
 * then fills in the name, the slot icon and the parameter list. For an item, all action buttons
 * and the parameter title are hidden. Wear and strip clicks are only passed on through the static
 * onClickEvent, while the intensify click closes this popup and opens the intensify screen with
 * the same equipment.
 */
using System;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary> UI装备详情</summary> ...
public class UIEquipInfo : UIBase
{
  //私有字段，不想用反射就用internal或者public让外界可以访问
  internal static Action<PlayerData_Equip, ClickType> onClickEvent;
  /// <summary>
  /// Kinds of click reported through onClickEvent; EquipIntensify is sent only after the intensify
  /// screen has been opened.
  /// </summary>
  public enum ClickType
  {
    /// <summary>装备穿戴</summary> ...
    EquipWear,
    /// <summary>脱下装备</summary> ...
    EquipStrip,
    EquipIntensify
  }
  /// <summary>
  /// Read from the second OnShow argument; EquipWear and EquipStrip each show their own button, the
  /// other modes show neither, and GameOverEquip also hides the intensify button.
  /// </summary>
  public enum ShowMode
  {
    /// <summary>装备穿戴模式</summary>默认模式 ...
    EquipWear,
    /// <summary>脱下装备模式</summary> ...
    EquipStrip,
    /// <summary>仅仅显示装备强化功能</summary> ...
    EquipIntensifyOnly,
    GameOverEquip,

  }

  //填入Transform
  private Transform equipSlot;
  //填入UIText
  private UIText textEquipName;
  //填入UIText
  private UIText textParamTitle;
  //填入UIText
  private UIText textEquipDesc;
  //填入EquipParamsUI
  private EquipParamsUI equipParamsUI;
  /// <summary>
  /// Built in InitFind over the equipSlot transform; draws either an equipment or an item into that
  /// slot.
  /// </summary>
  private EquipSlot equipSlotLogic;
  //界面上的UIButtonData组件
  private UIButton btnClose;
  private UIButton btnEquipIntensify;
  //界面上的UIButtonData组件
  private UIButton btnCloseBg;
  //界面上的UIButtonData组件
  private UIButton btnEquipStrip;
  //界面上的UIButtonData组件
  private UIButton btnEquipWear;


  /// <summary>
  /// Reused so that building text does not allocate a new builder per call; stringBuilder2 is used
  /// only by GetEquipEffectInfo.
  /// </summary>
  private readonly StringBuilder stringBuilder = new StringBuilder();
  private readonly StringBuilder stringBuilder2 = new StringBuilder();

  private void Start()
  {

  }

  #region UI Method
  /// <summary>
  /// The first argument is cast with "as" to both data types, so one matching type fills one field
  /// and the other stays null; both update calls run and each returns early on null.
  /// </summary>
  public override void OnShow(params object[] args)
  {
    InitFind(transform);
    if (args != null && args.Length > 0)
    {
      currentEquipData = args[0] as PlayerData_Equip;
      currentItemData = args[0] as PlayerData_Item;

      // With only one argument the wear and strip buttons keep their earlier visibility, and
      // currentShowMode keeps its last value because the field is static.
      if (args.Length > 1)
      {
        currentShowMode = (ShowMode)args[1];
        btnEquipWear.gameObject.SetActive(currentShowMode == ShowMode.EquipWear);
        btnEquipStrip.gameObject.SetActive(currentShowMode == ShowMode.EquipStrip);
      }
      UpdateShowEquip(currentEquipData);
      UpdateShowItem(currentItemData);
    }
  }

  /// <summary>
  /// Item view: hides all three action buttons and the parameter title and clears the parameter
  /// list, since items have no stats or actions here.
  /// </summary>
  private void UpdateShowItem(PlayerData_Item currentItemData)
  {
    if (currentItemData == null)
      return;
    btnEquipIntensify.gameObject.SetActive(false);
    btnEquipWear.gameObject.SetActive(false);
    btnEquipStrip.gameObject.SetActive(false);
    textParamTitle.gameObject.SetActive(false);
    equipParamsUI.ClearAllShow();
    equipSlotLogic.UpdateEquipUI(currentItemData);

    textEquipName.SetText(currentItemData.GetConfig().itemName);
  }

  private void UpdateShowEquip(PlayerData_Equip currentEquipData)
  {
    // An item popup also reaches this branch and logs, because currentEquipData is null whenever
    // args[0] is an item.
    if (currentEquipData == null)
    {
      Debug.Log("未知装备！");
      return;
    }
    stringBuilder.Clear();

    var config = currentEquipData.GetConfig();
    // The intensify button is hidden in GameOverEquip mode; otherwise it shows only while starLv
    // is below the quality's maxStar, e.g. starLv 2 with maxStar 5 shows it, while starLv 5 hides
    // it.
    if (currentShowMode == ShowMode.GameOverEquip)
    {
      btnEquipIntensify.gameObject.SetActive(false);
    }
    else
    {
      Configs.EquipQuality equipQualityConfig;
      ConfigManager.EquipQualitys.TryGetValue(config.quality, out equipQualityConfig);
      var isShowEquipIntensify = currentEquipData != null
                                      && currentEquipData.starLv < equipQualityConfig.maxStar;
      btnEquipIntensify.gameObject.SetActive(isShowEquipIntensify);
    }

    textEquipName.SetText(config.equipName);
    equipSlotLogic.UpdateEquipUI(currentEquipData);
    textParamTitle.gameObject.SetActive(true);
    equipParamsUI.ShowParams(currentEquipData);
  }

  /// <summary>
  /// Builds one rich-text line from an effect triple: infos[0] is the attribute id, infos[1] picks
  /// the format and infos[2] is the value. Example: {id, 0, 0.125}, locked with needStar 2, gives a
  /// grey "【2星解锁】Name: +12.50%". It returns an empty string for null or empty input and for an
  /// unknown attribute id.
  /// </summary>
  private string GetEquipEffectInfo(float[] infos, bool isUnlock, int needStar)
  {
    if (infos == null || infos.Length == 0)
      return "";

    stringBuilder2.Clear();
    Configs.Attribute attribute;
    ConfigManager.Attributes.TryGetValue((int)infos[0], out attribute);

    if (attribute != null)
    {
      //锁定时用灰色
      if (!isUnlock)
      {
        stringBuilder2.Append("<color=#8C8C8C>")
          .Append("【").Append(needStar).Append("星解锁】");
      }
      stringBuilder2.Append(attribute.attributeName).Append(": +");
      // A format flag of 0 shows the value as a percentage with two decimals (0.125 becomes
      // 12.50%); any other flag appends the raw value.
      if (infos[1] == 0)
      {
        stringBuilder2.Append((infos[2] * 100).ToString("F2")).Append("%");
      }
      else
      {
        stringBuilder2.Append(infos[2]);
      }

      if (!isUnlock)
      {
        stringBuilder2.Append("</color>");
      }
      return stringBuilder2.ToString();
    }
    return "";
  }
  #endregion

  #region UI Event
  /// <summary>
  /// btnEquipWear doubles as the "already bound" flag, so the lookups and listeners run only on the
  /// first OnShow; binding again would make every click fire its handler twice.
  /// </summary>
  private void InitFind(Transform transform)
  {
    if (btnEquipWear != null)
      return;
    btnEquipWear = transform.Find("view/opLayout/btnEquipWear").GetComponent<UIButton>();
    textEquipName = transform.Find("view/textEquipName").GetComponent<UIText>();
    textParamTitle = transform.Find("view/textParamTitle").GetComponent<UIText>();
    btnEquipStrip = transform.Find("view/opLayout/btnEquipStrip").GetComponent<UIButton>();
    equipSlot = transform.Find("view/equipSlot").GetComponent<Transform>();
    btnClose = transform.Find("MainTop/btnClose").GetComponent<UIButton>();
    btnEquipIntensify = transform.Find("view/opLayout/btnEquipIntensify").GetComponent<UIButton>();
    btnCloseBg = transform.Find("btnCloseBg").GetComponent<UIButton>();
    textEquipDesc = transform.Find("view/textEquipDesc").GetComponent<UIText>();
    equipParamsUI = transform.Find("view/equipParamsUI").GetComponent<EquipParamsUI>();
    equipSlotLogic = new EquipSlot();
    equipSlotLogic.InitFind(equipSlot);

    UIEventAdd();
  }

  private void UIEventAdd()
  {
    btnClose.onClick.AddListener(OnClick_btnClose);
    btnEquipIntensify.onClick.AddListener(OnClick_btnEquipIntensify);
    btnEquipStrip.onClick.AddListener(OnClick_btnEquipStrip);
    btnEquipWear.onClick.AddListener(OnClick_btnEquipWear);
    btnCloseBg.onClick.AddListener(OnClick_btnCloseBg);
  }

  private void OnClick_btnCloseBg()
  {
    MonoSingleton<AssetManager>.Instance.Close<UIEquipInfo>();
  }

  private void OnClick_btnClose()
  {
    MonoSingleton<AssetManager>.Instance.Close<UIEquipInfo>();
  }

  /// <summary>
  /// Closes this popup first; strip mode means a hero is wearing the equipment, so the intensify
  /// screen targets the hero's equipment, otherwise the equipment list.
  /// </summary>
  private void OnClick_btnEquipIntensify()
  {
    MonoSingleton<AssetManager>.Instance.Close<UIEquipInfo>();
    var intensifyTargetType = currentShowMode == ShowMode.EquipStrip ? UIEquipIntensify.IntensifyTargetType.HeroEquip : UIEquipIntensify.IntensifyTargetType.EqupList;
    MonoSingleton<AssetManager>.Instance.Open<UIEquipIntensify>(currentEquipData, intensifyTargetType);
    onClickEvent?.Invoke(currentEquipData, ClickType.EquipIntensify);
  }
  private void OnClick_btnEquipStrip()
  {
    onClickEvent?.Invoke(currentEquipData, ClickType.EquipStrip);
  }
  private void OnClick_btnEquipWear()
  {
    onClickEvent?.Invoke(currentEquipData, ClickType.EquipWear);
  }
  private PlayerData_Equip currentEquipData;//传过来的参数
  private PlayerData_Item currentItemData;//传过来的参数

  /// <summary>
  /// Static and shared by all instances; it starts as EquipWear and changes only when OnShow
  /// receives a second argument.
  /// </summary>
  static ShowMode currentShowMode = ShowMode.EquipWear;
  #endregion
}
