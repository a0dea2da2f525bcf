/*
 * Holds one map's settings as plain public properties: identifiers, experience, coin and diamond
 * amounts, rates, and several boss-related arrays. It is marked serializable and has no behaviour.
 */
namespace Configs
{

	[System.Serializable]
	public class TestMap2_
	{
		public int mapId { get; set; }
		public string mapName { get; set; }
		public int monsterExp { get; set; }
		public float combineAwardRate { get; set; }
		public int layerCoin { get; set; }
		public float layerAddHpProp { get; set; }
		public int layerAddRandAttr { get; set; }
		/// <summary>
		/// These boss arrays are separate fields, and nothing here ties their lengths together.
		/// </summary>
		public int[] bossLayers { get; set; }
		public float[] killBossAddHpProp { get; set; }
		public int[] bossExp { get; set; }
		public int[] bossCoin { get; set; }
		public int[] bossDiamond { get; set; }
		public int[] bigBossIds { get; set; }
		public int finalBossId { get; set; }
		public int[] awardRandSkills { get; set; }
		public int[] firstFinishAward { get; set; }
		public int unlockCostDiamond { get; set; }
	}
}
