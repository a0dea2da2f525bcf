/*
 * Plain row types for configuration tables: every class is a flat set of public auto-properties
 * with no logic, so whatever loads the tables fills them and other code reads them. In the shown
 * code, UIShop reads Shop rows from ConfigManager.Shops and Equip rows from ConfigManager.Equips,
 * and uses the integers in Shop.equipIds as keys into the latter. No class checks ranges, array
 * lengths or null arrays, so each reader must cope with missing or short data itself.
 */
using UnityEngine;

namespace Configs
{
    	/// <summary>
    	/// Attribute row: an integer id, type and name strings, an integer min/max pair and a
    	/// description; nothing here ties min to max.
    	/// </summary>
    	[System.Serializable]
	public class Attribute
	{
		public int attributeId { get; set; } 
		public string attributeType { get; set; } 
		public string attributeName { get; set; } 
		public int min { get; set; } 
		public int max { get; set; } 
		public string attributeDesc { get; set; } 

	}
			/// <summary>
			/// Boss row: stats come as double arrays and skills as int arrays, with a skill count
			/// and total-level fields beside them; the meaning of each array slot is fixed by the
			/// table data, not by this class.
			/// </summary>
			[System.Serializable]
	public class Boss
	{
		public int bossId { get; set; } 
		public int bossType { get; set; } 
		public string desc { get; set; } 
		public double[] initAttributes { get; set; } 
		public double[] bossNumGrowthAttributes { get; set; } 
		public int[] inbornSkills { get; set; } 
		public int[] acquiredSkills { get; set; } 
		public int acquiredSkillNum { get; set; } 
		public int initSkillTotalLv { get; set; } 
		public int skillTotalLvGrowth { get; set; } 

	}
			[System.Serializable]
	public class Cdkey
	{
		public int giftId { get; set; } 
		public string cdkey { get; set; } 
		public int awardExp { get; set; } 
		public int awardCoin { get; set; } 
		public int awardDiamond { get; set; } 
		public int awardStone { get; set; } 
		public int[] awardEquip { get; set; } 
		public string desc { get; set; } 

	}
			[System.Serializable]
	public class CombineAward
	{
		public int combineId { get; set; } 
		public int color { get; set; } 
		public int shape { get; set; } 
		public int type { get; set; } 
		public int addAttrType { get; set; } 
		public float addAttrBaseValue { get; set; } 
		public int isAttrNum { get; set; } 
		public string desc { get; set; } 

	}
			[System.Serializable]
	public class ComposeSkill
	{
		public int ComposeId { get; set; } 
		public int color { get; set; } 
		public int shape { get; set; } 
		public int type { get; set; } 
		public string typeInfo { get; set; } 
		public string award1 { get; set; } 
		public string award2 { get; set; } 
		public string award3 { get; set; } 
		public string award4 { get; set; } 

	}
			[System.Serializable]
	public class Desc
	{
		public string Id { get; set; } 
		public string cn { get; set; } 
		public string english { get; set; } 

	}
			/// <summary>
			/// Equip row; UIShop looks rows up by the ids listed in Shop.equipIds.
			/// </summary>
			[System.Serializable]
	public class Equip
	{
		public int equipId { get; set; } 
		public string equipName { get; set; } 
		public int equipType { get; set; } 
		/// <summary>
		/// UIShop.ShopItem.GetAwardEquips lets at most one equip with quality 4 or more through per
		/// claim, so changing a row's quality can change how often a claim can yield it.
		/// </summary>
		public int quality { get; set; } 
		public int heroId { get; set; } 
		public float[] effect1 { get; set; } 
		public float[] effect2 { get; set; } 
		public float[] effect3 { get; set; } 
		public float[] effect4 { get; set; } 

	}
			[System.Serializable]
	public class EquipQuality
	{
		public int equipQualityLv { get; set; } 
		public string QualityName { get; set; } 
		public int maxStar { get; set; } 
		public int baseEquipExp { get; set; } 

	}
			[System.Serializable]
	public class EquipStar
	{
		public int equipStarLv { get; set; } 
		public int attrNum { get; set; } 
		public int upgradeCostEquipExp { get; set; } 
		public float upgradeCostCoinRate { get; set; } 
		public float upgradeCostDiamondRate { get; set; } 

	}
			[System.Serializable]
	public class Hero
	{
		public int heroId { get; set; } 
		public string heroName { get; set; } 
		public string heroCardName { get; set; } 
		public string heroActorName { get; set; } 
		public int quality { get; set; } 
		public int[] inbornSkills { get; set; } 
		public double[] initAttributes { get; set; } 
		public double[] growthAttributes { get; set; } 
		public int unlockCostDiamond { get; set; } 

	}
			[System.Serializable]
	public class HeroLv
	{
		public int heroLv { get; set; } 
		public int upgradeCostExp { get; set; } 
		public int upgradeCostCoin { get; set; } 
		public int upgradeCostDiamond { get; set; } 

	}
			[System.Serializable]
	public class HeroQuality
	{
		public int heroQualityLv { get; set; } 
		public string QualityName { get; set; } 
		public int maxLv { get; set; } 
		public int skillNum { get; set; } 
		public float upgradeCostRate { get; set; } 

	}
			[System.Serializable]
	public class HeroSkillLv
	{
		public int skillLv { get; set; } 
		public int skill1NeedHeroLv { get; set; } 
		public int skill2NeedHeroLv { get; set; } 
		public int skill3NeedHeroLv { get; set; } 
		public int skill4NeedHeroLv { get; set; } 
		public int skill5NeedHeroLv { get; set; } 

	}
			[System.Serializable]
	public class Item
	{
		public int itemId { get; set; } 
		public string itemName { get; set; } 
		public int itemType { get; set; } 
		public int param { get; set; } 

	}
			[System.Serializable]
	public class Map
	{
		public int mapId { get; set; } 
		public string mapName { get; set; } 
		public int preMapId { get; set; } 
		public float monsterAttrRate { get; set; } 
		public int monsterExp { get; set; } 
		public float[] combineAwardRate { get; set; } 
		public int layerCoin { get; set; } 
		public float layerAddHpProp { get; set; } 
		public float[] layerAddRandAttr { get; set; } 
		public int[] bossLayers { get; set; } 
		public float[] killBossAddHpProp { get; set; } 
		public int[] bossExp { get; set; } 
		public int[] bossCoin { get; set; } 
		public int[] bossDiamond { get; set; } 
		public int[] bossStone { get; set; } 
		public float[] bossEquipProp { get; set; } 
		public int[] smallBossEquipIds { get; set; } 
		public int[] bigBossEquipIds { get; set; } 
		public int[] finalBossEquipIds { get; set; } 
		public int[] smallBossIds { get; set; } 
		public int[] bigBossIds { get; set; } 
		public int[] finalBossId { get; set; } 
		public int[] awardRandSkills { get; set; } 
		public int[] firstFinishAward { get; set; } 
		public int unlockCostDiamond { get; set; } 
		public string desc { get; set; } 

	}
			[System.Serializable]
	public class Monster
	{
		public int monsterId { get; set; } 
		public int type { get; set; } 
		public int shape { get; set; } 
		public int color { get; set; } 
		public string desc { get; set; } 
		public double[] initAttributes { get; set; } 
		public double[] layerGrowthAttributes { get; set; } 
		public double[] bossNumGrowthAttributes { get; set; } 

	}
			/// <summary>
			/// Shop row read by UIShop.ShopItem: shopItemId picks the reward kind (1 exp, 2 gold, 3
			/// diamond, 4 equips) and must equal the name of a child object under
			/// UIShop.itemParent, or UIShop shows an error prompt for the row.
			/// </summary>
			[System.Serializable]
	public class Shop
	{
		public int shopItemId { get; set; } 
		public string shopItemName { get; set; } 
		/// <summary>
		/// Base amounts for ids 1–3; a claim adds amount × multiplier, e.g. gold 200 with a ×3 roll
		/// adds 600.
		/// </summary>
		public int exp { get; set; } 
		public int gold { get; set; } 
		public int diamond { get; set; } 
		/// <summary>
		/// Pool for id 4: one draw per multiplier step, and a drawn id missing from
		/// ConfigManager.Equips is skipped and drawn again.
		/// </summary>
		public int[] equipIds { get; set; } 
		/// <summary>
		/// Cap on the player record's getCount; once reached, the claim button only shows a limit
		/// prompt.
		/// </summary>
		public int dailyTimes { get; set; } 
		/// <summary>
		/// Inclusive multiplier range for a record's first claim; both index 0 and 1 are read, so
		/// at least two entries are needed. {2, 4} gives 2, 3 or 4, because the code passes max + 1
		/// to Random.Range's exclusive upper bound.
		/// </summary>
		public int[] firstBonusRate { get; set; } 
		/// <summary>
		/// Chance in [0, 1] compared with UnityEngine.Random.value on later claims; shown as a
		/// percentage truncated to an int, so 0.255 reads as 25%.
		/// </summary>
		public float bonusProp { get; set; } 
		/// <summary>
		/// Pity threshold: once notGetBonusCount reaches bonusMaxTimes - 1 the next claim is a sure
		/// bonus, so with 5, four misses in a row force the fifth. A value of 1 or less makes every
		/// claim a bonus.
		/// </summary>
		public int bonusMaxTimes { get; set; } 
		/// <summary>
		/// Inclusive multiplier range for every bonus after the first claim, read the same way as
		/// firstBonusRate.
		/// </summary>
		public int[] otherBonusRate { get; set; } 

	}
			[System.Serializable]
	public class Skill
	{
		public int skillId { get; set; } 
		public string skillName { get; set; } 
		public string desc { get; set; } 
		public int maxLv { get; set; } 
		public int heroId { get; set; } 
		public int bossId { get; set; } 
		public float[] condition { get; set; } 
		public int once { get; set; } 
		public float prob { get; set; } 
		public int target { get; set; } 
		public float interval { get; set; } 
		public float time { get; set; } 
		public float[] effect { get; set; } 
		public float[] status { get; set; } 
		public string info { get; set; } 

	}
			[System.Serializable]
	public class SkillCondition
	{
		public int conditionId { get; set; } 
		public string conditionDesc { get; set; } 
		public string param1Desc { get; set; } 
		public string param2Desc { get; set; } 
		public string validTime { get; set; } 

	}
			[System.Serializable]
	public class SkillLv
	{
		public int skillLv { get; set; } 
		public float skillEffectRate { get; set; } 
		public float statusTimeRate { get; set; } 

	}
			[System.Serializable]
	public class Status
	{
		public int statusId { get; set; } 
		public string statusType { get; set; } 
		public string statusName { get; set; } 
		public string statusDesc { get; set; } 

	}
			[System.Serializable]
	public class Task
	{
		public int taskId { get; set; } 
		public string name { get; set; } 
		public string desc { get; set; } 
		public int preTaskId { get; set; } 
		public int type { get; set; } 
		public int param1 { get; set; } 
		public int param2 { get; set; } 
		public int awardExp { get; set; } 
		public int awardCoin { get; set; } 
		public int awardDiamond { get; set; } 
		public int awardStone { get; set; } 
		public int awardEquip { get; set; } 
	}
}
