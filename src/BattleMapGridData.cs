/*
 * Holds one map cell's enemy or boss, its state and any combine awards, and builds sprite names
 * from the monster or boss config. Set_combineAwards takes the first award and scales its base
 * value by a random rate from BattleDataManager. It stores the result in combineAward_Rrandom, or
 * sets that to null when there are no awards.
 */
using System.Collections.Generic;
using UnityEngine;

//随机显示出来的 数值 合成 所需要的数据
public class CombineAward_Rrandom
{
    public Configs.CombineAward combineAward_Config;
    //随机到的系数
    public float combineAward_RandomRate;
    public float combineAward_LastValue;
}


[System.Serializable]
public class BattleMapGridData
{
    public LevelEnemyData enemyData;
    internal LevelBossData bossData;

    public List<Configs.CombineAward> combineAwards;
    public CombineAward_Rrandom combineAward_Rrandom { get; private set; }
    public LevelGridState gridState;
    public int awardID = -1;

    private static readonly Dictionary<int, string> dicShape = new Dictionary<int, string> { { 1, "yuan-" }, { 2, "fang-" }, { 3, "liu-" } };
    /// <summary>
    /// Joins the shape prefix with the color number. A shape other than 1, 2 or 3 throws
    /// KeyNotFoundException, and a cell without an enemy gives an empty string.
    /// </summary>
    public string getEnemyBgSpriteName
    {
        get
        {
            if (enemyData != null)
            {
                return dicShape[enemyData.monsterConfig.shape] + enemyData.monsterConfig.color;
            }
            return "";
        }
    }
    public string getEnemyIconSpriteName
    {
        get
        {
            if (enemyData != null)
            {
                return "guai-" + enemyData.monsterConfig.type;
            }
            return "";
        }
    }
    public string getBossIconSpriteName
    {
        get
        {
            if (bossData != null)
            {
                return "boss_" + bossData.bossConfig.bossId;
            }
            return "";
        }
    }
    internal void SetState(LevelGridState state)
    {
        gridState = state;
    }
    internal void Clear_combineAward()
    {
    }
    internal void Set_combineAwards(List<Configs.CombineAward> combineAwards)
    {
        this.combineAwards = combineAwards;
        if (combineAwards != null && combineAwards.Count > 0)
        {
            combineAward_Rrandom = new CombineAward_Rrandom();
            combineAward_Rrandom.combineAward_Config = combineAwards[0];
            combineAward_Rrandom.combineAward_RandomRate = BattleDataManager.Instance.GetRandomCombineAwardValue();

            // Only the first award in the list is used, e.g. base 10 times rate 1.37 gives 13.7.
            combineAward_Rrandom.combineAward_LastValue = combineAwards[0].addAttrBaseValue * combineAward_Rrandom.combineAward_RandomRate;
            // Types above 99 are truncated to whole numbers, so 13.7 becomes 13; other types keep
            // four decimals, so 0.061728 becomes 0.0617.
            if (combineAwards[0].addAttrType > 99)
            {
                combineAward_Rrandom.combineAward_LastValue = (int)combineAward_Rrandom.combineAward_LastValue;
            }
            else
            {
                combineAward_Rrandom.combineAward_LastValue = (float)System.Math.Round(combineAward_Rrandom.combineAward_LastValue, 4);
            }
        }
        else
        {
            combineAward_Rrandom = null;
        }

    }
    internal int indexX;
    internal int indexY;
}
