/// <summary>
/// String keys for Messenger events. Lobby keys come first, then battle keys. A sender and its
/// listener must use the same constant with the same payload types.
/// </summary>
public class MsgKey 
{
    // 大厅
    public const string UpdateTopAssetUI = "UpdateTopAssetUI";
    public const string Lobby_UpdateSelectHero = "Lobby_UpdateSelectHero";
    public const string Lobby_UpdateSelectMap = "Lobby_UpdateSelectMap";
    public const string Lobby_OnGetMapFinishAward = "Lobby_OnGetMapFinishAward";
    public const string Lobby_Update_btnAchievement_RedDot = "Lobby_Update_btnAchievement_RedDot";
    public const string Lobby_OnClose_UIEquipIntensify = "Lobby_OnClose_UIEquipIntensify";

    // 战斗
    public const string Battle_SetAttackGrid = "Battle_SetAttackGrid";
    public const string Battle_KillMonster = "Battle_KillMonster";
    public const string Battle_GetGridCombineAward = "Battle_GetGridCombineAward";
    public const string Battle_UpdateTopInfo = "Battle_UpdateTopInfo";
    public const string Battle_ShowPromptCanEnterNextLayer = "Battle_ShowPromptCanEnterNextLayer";
    public const string Battle_EnterNextLayer = "Battle_EnterNextLayer";
    public const string Battle_GameOver = "Battle_GameOver";
    public const string Battle_EndLayerAward = "Battle_EndLayerAward";
    public const string Battle_StartAuto = "Battle_StartAuto";
    public const string Battle_StopAuto = "Battle_StopAuto";
    public const string Battle_SetHeroIcon = "Battle_SetHeroIcon";
    /// <summary>
    /// The stored text differs from the constant's name, so code should match events through this
    /// constant rather than a typed literal.
    /// </summary>
    public const string Battle_AutoEnterNextLayer = "Battle_AutoEnterNextLyaer";
    public const string Battle_ClickClearDragPathway = "Battle_ClickClearDragPathway";
    public const string Battle_IsShow_btnClearDragPathway = "Battle_IsShow_btnClearDragPathway";
    public const string Battle_OnSelectLevelSkill = "Battle_OnSelectLevelSkill";
    public const string Battle_OnSelectLayerAward = "Battle_OnSelectLayerAward";
    /// <summary>
    /// KillMonsterAwardAnms listens for this with one int, the amount shown as "+amount". The coin
    /// and diamond keys below carry the same payload.
    /// </summary>
    public const string Battle_OnAddExp = "Battle_OnAddExp";        // 拾取经验
    public const string Battle_OnAddCoin = "Battle_OnAddCoin";      // 拾取金币
    public const string Battle_OnAddDiamond = "Battle_OnAddDiamond";      // 拾取钻石
    public const string Battle_EndReturnMain = "Battle_EndReturnMain";      // 结束后返回主界面
    public const string Battle_OnEnterNewLayer_UseAttributePromotionLevelSkill = "Battle_OnEnterNewLayer_UseAttributePromotionLevelSkill"; // 进入新层使用属性提升的技能
    public const string Battle_Test_ClearBossSkillIds = "Battle_Test_ClearBossSkillIds";      // 测试 清空技能
    public const string Battle_Test_OpenSetBossSkill = "Battle_Test_OpenSetBossSkill";      // 测试 选择技能
    public const string Battle_MonsterAttributeSwitch = "Battle_MonsterAttributeSwitch";
    /// <summary>
    /// Broadcast with two ints, item ID then count. Its listener adds both generic arguments.
    /// </summary>
    public const string Battle_OnAdd_Item = "Battle_OnAdd_Item";
    /// <summary>
    /// Carries a single int equipment ID. The listener shows it with a count of 1.
    /// </summary>
    public const string Battle_OnAdd_Equip = "Battle_OnAdd_Equip";
    /// <summary>
    /// 修改时间轴倍率
    /// </summary>
    public const string Battle_OnChangeTimeScale = "Battle_OnChangeTimeScale";  
}
