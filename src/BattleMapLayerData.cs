/*
 * Builds one layer of a 4 by 4 battle map and tracks the player's path across it. InitEnemyDatas
 * fills the inner 3 by 3 cells with random monsters and puts a boss in the far corner when
 * BattleDataManager supplies one. It also gives each last-row and last-column cell the combine
 * awards earned by its line of three monsters. InitState, EnterGrid, KillGrid and
 * UpdateNextCanMoveGrid then move currentPoint forward and mark cells Current, Kill or CanGo, and
 * KillGrid reads back the neighbours that UpdateNextCanMoveGrid cached.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
public class BattleMapLayerData
{
    public Vector2Int levelMapSize { get; private set; }
    public BattleMapGridData[,] gridDatas { get; private set; }

    public int bossType { get; private set; }
    private bool hasBoss = false;
    /// <summary>
    /// 当前层 【合成奖励 的网格数据】
    /// </summary>
    public List<CombineAwardDataGrid> combineAwardDataGrids { get; private set; }

    /// <summary>
    /// (-1, -1) means no cell has been entered yet, which is the condition InitState checks.
    /// </summary>
    public Vector2Int currentPoint = Vector2Int.one * -1;

    /// <summary>
    /// These are the neighbours looked up by the last UpdateNextCanMoveGrid. Each is null before
    /// that method first runs or when the neighbour lies off the map.
    /// </summary>
    private BattleMapGridData currentLevelEnemyGrid_Up;
    private BattleMapGridData currentLevelEnemyGrid_Right;

    /// <summary>
    /// boss  随机出来的 数据 
    /// </summary>
    public BattleMapGridData bossGrid { get; private set; }
    public bool isEnd = false;

    public class CombineAwardDataGrid
    {
        /// <summary>
        /// 能够组成 一个奖励 的敌人数据 列表  3个或者3个以上的列表
        /// </summary>
        public List<LevelEnemyData> enemyGrids;
        /// <summary>
        /// 此次合成奖励数据 的格子 右  下  条件 hero 是这个方位的时候 可攻击
        /// </summary>
        public BattleMapGridData combineAwardGrid;
    }

    /// <summary>
    /// 生成当前 层 地图 数据
    /// </summary>
    /// <param name="levelNum"></param>
    public void InitEnemyDatas(int levelNum)
    {
        // The size is fixed whatever levelNum is, and the loops below treat the last index on each
        // axis as the award edge.
        levelMapSize = new Vector2Int(4, 4);
        gridDatas = new BattleMapGridData[levelMapSize.x, levelMapSize.y];
        combineAwardDataGrids = new List<CombineAwardDataGrid>();

        int[] arrMonsterId = ConfigManager.Monsters.Select(item => item.Value.monsterId).ToArray();
        for (int x = 0; x < levelMapSize.x; x++)
        {
            for (int y = 0; y < levelMapSize.y; y++)
            {
                BattleMapGridData tempGridData = gridDatas[x, y] = new BattleMapGridData();

                tempGridData.indexX = x;
                tempGridData.indexY = y;

                // Cells on the last row or column, including [3,3], get no enemyData, so
                // UpdateNextCanMoveGrid never marks them CanGo.
                if (x >= levelMapSize.x - 1 || y >= levelMapSize.y - 1)
                    continue;
                LevelEnemyData data = LevelEnemyData.CreateNewMonsterData(arrMonsterId.RandomItem(), levelNum);
                tempGridData.enemyData = data;
            }
        }


        Configs.Boss bossCfg = BattleDataManager.Instance.GetRandomBoss(levelNum, out int bossBaseLayer, out int bossTypeIndex);
        hasBoss = bossCfg != null;
        if (hasBoss)
        {
            // When a boss exists it takes the far corner cell, which has no enemy and gets no
            // combine awards.
            bossGrid = gridDatas[levelMapSize.x - 1, levelMapSize.y - 1];
            LevelBossData bossData = LevelBossData.CreateNewBossData(bossCfg, levelNum, bossBaseLayer);
            bossData.bossTypeIndex = bossTypeIndex;
            bossData.bossBaseLayer = bossBaseLayer;
            bossGrid.bossData = bossData;
            bossType = bossCfg.bossType;
        }


        // For each x from 0 to 2, combine_Enemys collects cells [x,0..2] and rewards cell [x,3],
        // while combine_EnemysRight collects [0..2,x] and rewards [3,x]. Award cells are set even
        // when the list is empty, which sets their random data to null.
        for (int x = 0; x < levelMapSize.x - 1; x++)
        {
            List<LevelEnemyData> combine_Enemys = new List<LevelEnemyData>();

            List<LevelEnemyData> combine_EnemysRight = new List<LevelEnemyData>();
            for (int y = 0; y < levelMapSize.y - 1; y++)
            {
                combine_Enemys.Add(gridDatas[x, y].enemyData);
                combine_EnemysRight.Add(gridDatas[y, x].enemyData);
            }
            var combineAwards = GetCombineAward(combine_Enemys);
            var combineAwardsRight = GetCombineAward(combine_EnemysRight);

            gridDatas[x, levelMapSize.y - 1].Set_combineAwards(combineAwards);
            gridDatas[levelMapSize.x - 1, x].Set_combineAwards(combineAwardsRight);

            if (combineAwards.Count > 0)//大于0的时候 才生成 合成数据
            {
                var combineAwardData = new CombineAwardDataGrid();
                combineAwardData.enemyGrids = combine_Enemys;
                combineAwardData.combineAwardGrid = gridDatas[x, levelMapSize.y - 1];
                combineAwardDataGrids.Add(combineAwardData);
            }
            if (combineAwardsRight.Count > 0)//大于0的时候 才生成 合成数据
            {
                var combineAwardDataRight = new CombineAwardDataGrid();
                combineAwardDataRight.enemyGrids = combine_EnemysRight;
                combineAwardDataRight.combineAwardGrid = gridDatas[levelMapSize.x - 1, x];
                combineAwardDataGrids.Add(combineAwardDataRight);
            }
        }
    }

    /// <summary>
    /// 返回【一个列表】的内容，是此次合成出来的奖励 
    /// </summary>
    /// <param name="eDatas"></param>
    /// <returns></returns>
    List<Configs.CombineAward> GetCombineAward(List<LevelEnemyData> eDatas)
    {
        // For each value i from 1 to 3, a line where at least three monsters share color i earns
        // config id i, shape i earns id 3 + i, and type i earns id 6 + i. With three monsters per
        // line this means all three match, e.g. three monsters of shape 2 give id 5. One line can
        // earn several awards, appended in that order.
        List<Configs.CombineAward> dataList = new List<Configs.CombineAward>();
        var dicCombine = ConfigManager.CombineAwards;
        for (int i = 1; i < 4; i++)
        {
            int colorC = eDatas.Count(item => item.monsterConfig.color == i);
            int shapeC = eDatas.Count(item => item.monsterConfig.shape == i);
            int typeC = eDatas.Count(item => item.monsterConfig.type == i);
            if (colorC >= 3)
            {
                dicCombine.TryGetValue(i, out var config);
                dataList.Add(config);
            }

            if (shapeC >= 3)
            {
                dicCombine.TryGetValue(3 + i, out var config);
                dataList.Add(config);
            }

            if (typeC >= 3)
            {
                dicCombine.TryGetValue(6 + i, out var config);
                dataList.Add(config);
            }
        }
        return dataList;
    }

    public void InitState()
    {
        // Marks the start cell [0,0] only before any cell has been entered.
        if (currentPoint.x == -1 && currentPoint.y == -1)
        {
            gridDatas[0, 0].SetState(LevelGridState.CanGo);
        }
    }
    /// <summary>
    /// 进入一个网格
    /// </summary>
    /// <param name="indexX"></param>
    /// <param name="indexY"></param>
    /// <returns></returns>
    public bool EnterGrid(int indexX, int indexY)
    {
        // An out-of-range index leaves every state and currentPoint unchanged and returns false.
        if (indexX >= 0 && indexX < levelMapSize.x && indexY >= 0 && indexY < levelMapSize.y)
        {
            gridDatas[indexX, indexY].SetState(LevelGridState.Current);
            currentPoint.x = indexX;
            currentPoint.y = indexY;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 清空一个网格
    /// </summary>
    /// <returns></returns>
    public bool KillGrid()
    {
        int indexX = currentPoint.x;
        int indexY = currentPoint.y;
        if (indexX >= 0 && indexX < levelMapSize.x && indexY >= 0 && indexY < levelMapSize.y)
        {
            // The current cell is marked Kill first, so if it was one of the cached neighbours the
            // checks below skip it and only the unchosen neighbour is reset to None.
            gridDatas[indexX, indexY].SetState(LevelGridState.Kill);
            if (currentLevelEnemyGrid_Up != null && currentLevelEnemyGrid_Up.gridState != LevelGridState.Kill)
            {
                currentLevelEnemyGrid_Up.SetState(LevelGridState.None);
            }
            if (currentLevelEnemyGrid_Right != null && currentLevelEnemyGrid_Right.gridState != LevelGridState.Kill)
            {
                currentLevelEnemyGrid_Right.SetState(LevelGridState.None);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// 更新下一个可以移动的网格
    /// </summary>
    public void UpdateNextCanMoveGrid()
    {
        // Movement only goes up (y + 1) or right (x + 1); from [2,2] both neighbours are edge
        // cells without enemies, so nothing becomes CanGo.
        Vector2Int gridIndex_up = new Vector2Int(currentPoint.x, currentPoint.y + 1);
        Vector2Int gridIndex_right = new Vector2Int(currentPoint.x + 1, currentPoint.y);

        currentLevelEnemyGrid_Up = GetGrid(gridIndex_up);
        if (currentLevelEnemyGrid_Up != null && currentLevelEnemyGrid_Up.enemyData != null)
        {
            currentLevelEnemyGrid_Up.SetState(LevelGridState.CanGo);
        }
        currentLevelEnemyGrid_Right = GetGrid(gridIndex_right);
        if (currentLevelEnemyGrid_Right != null && currentLevelEnemyGrid_Right.enemyData != null)
        {
            currentLevelEnemyGrid_Right.SetState(LevelGridState.CanGo);
        }
    }
    /// <summary>
    /// 获取所有的可以走的格子
    /// </summary>
    /// <returns></returns>
    public List<BattleMapGridData> GetCanMoveGrids()
    {
        List<BattleMapGridData> canMoveGrids = new List<BattleMapGridData>();
        var array = gridDatas;
        {
            // Scans by first index, then by second, and stops at the second match; e.g. from [0,0]
            // it returns [0,1] before [1,0].
            int lengthRow = array.GetUpperBound(0);
            int lengthCol = array.GetUpperBound(1);
            for (int row = array.GetLowerBound(0); row <= lengthRow; row++)
                for (int col = array.GetLowerBound(1); col <= lengthCol; col++)
                {
                    BattleMapGridData item = array[row, col];
                    if (item.gridState == LevelGridState.CanGo)
                    {
                        canMoveGrids.Add(item);
                        if (canMoveGrids.Count >= 2) return canMoveGrids;
                    }
                }
        }
        return canMoveGrids;
    }
    public BattleMapGridData GetGrid(Vector2Int index)
    {
        // Returns null for any index outside the map, which UpdateNextCanMoveGrid relies on past
        // the top and right edges.
        if (index.x >= 0 && index.x < levelMapSize.x && index.y >= 0 && index.y < levelMapSize.y)
        {
            return gridDatas[index.x, index.y];
        }
        return null;
    }
}
