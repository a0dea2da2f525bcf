/*
 * A debug scene that loads all configs and fills a battle map layer with random enemies. It draws
 * the grid as IMGUI buttons each frame. Awake loads the configs before Start generates the first
 * layer. A button at the top regenerates the layer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JalleLix;

public class TestBattle : MonoBehaviour
{
    public BattleMapLayerData battleMapLayerData = new BattleMapLayerData(); 

    private void Awake()
    {
        // Done in Awake so the configs exist before Start and OnGUI read the monster configs.
        ConfigManager.InitLoadAllConfig();
    }

    // Start is called before the first frame update
    void Start()
    {
        battleMapLayerData.InitEnemyDatas(10);
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnGUI()
    {
        // The button style is shared, so this enlarges every GUILayout button drawn afterwards.
        GUI.skin.button.fontSize = 36;
        if (GUILayout.Button("随机怪物数据"))
        {
            battleMapLayerData.InitEnemyDatas(10);    
        }

        // Nothing is drawn until a layer has grid data.
        if (battleMapLayerData.gridDatas == null)
        {
            return;
        }

        BattleMapGridData[,] battleMapGridDatas = battleMapLayerData.gridDatas;
        // Rows follow levelMapSize.x and the buttons in a row follow levelMapSize.y, matching the
        // [i, j] indexing below.
        for (int i = 0; i < battleMapLayerData.levelMapSize.x; i++)
        {
            GUILayout.BeginHorizontal();
            for (int j = 0; j < battleMapLayerData.levelMapSize.y; j++)
            {
                var d = battleMapGridDatas[i, j];
                if(d.enemyData != null)
                {
                    // The label joins the monster's type, color and shape.
                    if (GUILayout.Button(d.enemyData.monsterConfig.type.ToString() + d.enemyData.monsterConfig.color + d.enemyData.monsterConfig.shape))
                    {
                        Debug.Log("怪物");
                    }
                }
                else if(d.combineAwards != null)
                {
                    // Reward cells show "A" plus the number of combined awards, for example "A2".
                    if (GUILayout.Button("A" + d.combineAwards.Count))
                    {
                        Debug.Log("奖励");
                    }
                }
                else
                {
                    if (GUILayout.Button("□"))
                    {
                        Debug.Log("□");
                    }
                }
            }
            GUILayout.EndHorizontal();
        }

    }
}
