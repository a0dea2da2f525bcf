/*
 * Records per-map progress as a list keyed by mapId. AddMap is a get-or-create that starts a map
 * at layer 1, and UpdateMapSucceedLayer goes through it, so setting a layer on an unseen map
 * creates that map first. ClearMapLayer puts an existing map back to layer 1 and creates nothing.
 * GetSucceedMapCount counts maps whose succeedLevelCount is above 0, a field this file never
 * writes.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System;
using Spine.Unity;
using System.Security.Cryptography;
using Configs;

[Serializable]
public class PlayerData_AllMapLevel
{
    public List<PlayerData_MapLevel> maps = new List<PlayerData_MapLevel>();
    public long lastGetFindErrorAwardTime;

    public void UpdateMapSucceedLayer(int id, int currentMapLevelLayer)
    {
        var data = AddMap(id);
        data.mapLevelLayer = currentMapLevelLayer;
    }

    public PlayerData_MapLevel AddMap(int id)
    {
        var data = maps.FirstOrDefault(item => item.mapId == id);
        if (data == null)
        {
            data = new PlayerData_MapLevel();
            data.mapId = id;
            data.mapLevelLayer = 1;
            maps.Add(data);
        }
        return data;
    }
    // 获得地图数据信息
    public PlayerData_MapLevel GetMap(int mapId)
    {
        return maps.FirstOrDefault(item => item.mapId == mapId);
    }
    // 重置地图层级
    public void ClearMapLayer(int id)
    {
        // An unknown ID is ignored rather than added, unlike UpdateMapSucceedLayer.
        var data = maps.FirstOrDefault(item => item.mapId == id);
        if (data != null)
        {
            data.mapLevelLayer = 1;
        }
    }

    internal int GetSucceedMapCount()
    {
        if (maps != null && maps.Count > 0)
        {
            int count = 0;
            foreach (var item in maps)
            {
                if (item.succeedLevelCount > 0)
                {
                    count++;
                }
            }
            return count;
        }
        else
        {
            return 0;
        }
    }
}
[Serializable]
public class PlayerData_MapLevel
{
    public int mapId;
    public int mapLevelLayer;
    public bool isGetFirstFinishAward;
    public int succeedLevelCount;
    public int succeedMaxLayer;
}
