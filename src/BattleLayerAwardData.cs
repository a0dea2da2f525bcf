/*
 * Plain data for one layer reward: stat type, percent flag, rolled value, icon name and display
 * format.
 */
using UnityEngine;

public class BattleLayerAwardData
{
    public int type;
    public bool isRate;
    public float value;
    public string iconName;
    public string info;
}
