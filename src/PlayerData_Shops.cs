/*
 * Keeps per-day purchase counts for shop items and resets them when the calendar day changes. Init
 * rebuilds the counts when no time is stored or the day differs from lastGetTime, then stamps the
 * current time. A clock earlier than the stored stamp instead records an error message and opens a
 * prompt, leaving counts untouched, which HasErrorTime then reports. TimeSpanHelp converts between
 * DateTime and millisecond stamps from one fixed base shared by both methods.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using Spine.Unity;
using System.Security.Cryptography;
using Configs;

public class PlayerData_Shops
{
    public List<PlayerData_Shop> shops = new List<PlayerData_Shop>();
    public long lastGetTime;

    string errorInfo;
    public void Init()
    {
        errorInfo = "";
        if (lastGetTime == 0)
        {
            ResetAllGetCount();
            UpdateLastGetShopAwardTime();
        }
        else
        {
            var oldDt = TimeSpanHelp.GetDateTimeMilliseconds(lastGetTime);
            var newDt = DateTime.Now;
            if (TimeSpanHelp.GetTimeStampMilliseconds(newDt) < lastGetTime)
            {
                errorInfo = "时间异常！";
                MonoSingleton<AssetManager>.Instance.Open<UIPrompt>(errorInfo);
            }
            else if (newDt.Year != oldDt.Year || newDt.Month != oldDt.Month || newDt.Day != oldDt.Day)
            {
                // The reset follows the calendar date, not elapsed time: a stamp at 23:59 and a
                // start at 00:01 the next day reset counts after two minutes.
                ResetAllGetCount();
                UpdateLastGetShopAwardTime();
            }
        }
    }

    public bool HasErrorTime()
    {
        return !string.IsNullOrEmpty(errorInfo);
    }

    private void ResetAllGetCount()
    {
        shops.Clear();
        foreach (var item in ConfigManager.Shops)
        {
            // The list is rebuilt from config with one zeroed entry per configured shop item, so
            // entries for items no longer in config are dropped.
            shops.Add(new PlayerData_Shop() { shopItemId = item.Value.shopItemId, getCount = 0 });
        }
    }
    public void UpdateLastGetShopAwardTime()
    {
        lastGetTime = TimeSpanHelp.GetTimeStampMilliseconds(DateTime.Now);
    }

    internal PlayerData_Shop Get(int shopItemId)
    {
        foreach (var item in shops)
        {
            if (item.shopItemId == shopItemId)
            {
                return item;
            }
        }
        return null;
    }
}

public class PlayerData_Shop
{
    public int shopItemId;
    public int getCount;
    public int notGetBonusCount;
}
public class TimeSpanHelp
{
    public static DateTime GetDateTimeMilliseconds(long timestamp)
    {
        // A millisecond is 10,000 ticks, so stamp 1500 lands 15,000,000 ticks, 1.5 seconds, after
        // the base.
        long t = timestamp * 10000;
        DateTime dateTimeStart = new DateTime(1970, 1, 1, 8, 0, 0);
        long ticks = dateTimeStart.Ticks + t;
        return new DateTime(ticks);
    }

    public static long GetTimeStampMilliseconds(DateTime dt)
    {
        DateTime dtStart = new DateTime(1970, 1, 1, 8, 0, 0);
        TimeSpan toNow = dt - dtStart;
        return Convert.ToInt64(toNow.TotalMilliseconds);
    }
}
