/*
 * Stores the hero roster as a list where AddHero keeps one entry per heroId, starting a new hero
 * at level 1 and leaving an existing one unchanged; lookups by ID return null when the hero is
 * absent.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System;
using Spine.Unity;
using System.Security.Cryptography;

[Serializable]
public class PlayerData_AllHero
{
    public List<PlayerData_Hero> heros = new List<PlayerData_Hero>();

    public void AddHero(int id)
    {
        var data = heros.FirstOrDefault(item => item.heroId == id);
        if (data == null)
        {
            data = new PlayerData_Hero();
            data.heroId = id;
            data.heroLv = 1;
            heros.Add(data);
        }
    }
    public PlayerData_Hero GetHero(int heroID)
    {
        return heros.FirstOrDefault(item => item.heroId == heroID);
    }

    /// <summary>
    /// Levels have no upper bound here; an unknown ID changes nothing and returns null.
    /// </summary>
    public PlayerData_Hero AddHeroLv(int heroID)
    {
        var data = heros.FirstOrDefault(item => item.heroId == heroID);
        if (data != null)
        {
            data.heroLv++;
        }
        return data;
    }

    internal int GetMyHeroCount()
    {
        if (heros != null)
            return heros.Count;
        else
            return 0;
    }

    /// <summary>
    /// Sums levels across all heroes, e.g. heroes at levels 1 and 3 give 4.
    /// </summary>
    internal int GetHeroSumLv()
    {
        int lv = 0;
        foreach (var item in heros)
        {
            lv += item.heroLv;
        }
        return lv;
    }
}
[Serializable]
public class PlayerData_Hero
{
    public int heroId;
    public int heroLv;
    public List<PlayerData_Equip> heroEquips = new List<PlayerData_Equip>();
}
