using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 角色状态数据
/// </summary>
public class RoleStatusData
{
    /// <summary>
    /// 状态类型
    /// </summary>
    public RoleStatusType statusType;
    /// <summary>
    /// 最大时间
    /// </summary>
    public float cdMax;
    /// <summary>
    /// 单次生效时间
    /// </summary>
    public float cd;

    /// <summary>
    /// cd starts at cdMax and counts down, and cdMax keeps the full length.
    /// </summary>
    public RoleStatusData(RoleStatusType statusType, float cdMax)
    {
        this.statusType = statusType;
        this.cdMax = cdMax;
        this.cd = cdMax;
    }
}

/// <summary>
/// 角色状态数据容器
/// </summary>
public class RoleStatusDatas
{
    public readonly List<RoleStatusData> roleStatusDatas = new List<RoleStatusData>();

    /// <summary>
    /// 添加状态时，发送该消息通知
    /// </summary>
    public Action<RoleStatusData> onAddStatus;
    /// <summary>
    /// 结束状态时，发送该消息通知
    /// </summary>
    public Action<RoleStatusData> onEndStatus;

    /// <summary>
    /// Entries of the same type are not merged. Each one expires on its own, and HasStatus stays
    /// true until the last one ends. A time of 0 or less still fires onAddStatus and ends on the
    /// next UpdateTime.
    /// </summary>
    public void AddStatus(RoleStatusType roleStatusType, float time)
    {
        var d = new RoleStatusData(roleStatusType, time);
        roleStatusDatas.Add(d);
        onAddStatus?.Invoke(d);
    }

    /// <summary>
    /// 更新时间
    /// </summary>
    /// <param name="deltaTime"></param>
    public void UpdateTime(float deltaTime)
    {
        if(roleStatusDatas.Count > 0)
        {
            for (int i = 0; i < roleStatusDatas.Count; i++)
            {
                var d = roleStatusDatas[i];
                d.cd -= deltaTime;
                if(d.cd <= 0)
                {
                    // onEndStatus fires before removal, so handlers still see this status in the
                    // list.
                    onEndStatus?.Invoke(d);
                    roleStatusDatas.Remove(d);
                    // Removal shifts the next entry into slot i. Stepping back checks that entry
                    // instead of skipping it.
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// 是否有该状态
    /// </summary>
    public bool HasStatus(RoleStatusType roleStatusType)
    {
        for (int i = 0; i < roleStatusDatas.Count; i++)
        {
            if(roleStatusDatas[i].statusType == roleStatusType)
                return true;
        }
        return false;
    }
}

/// <summary>
/// 角色拥有的状态类型
/// </summary>
public class StatusNames
{
    /// <summary>
    /// 不能进行行动
    /// </summary>
    public const string Stuned = "昏迷";
    /// <summary>
    /// 不能使用技能
    /// </summary>
    public const string CannotUseSkill = "沉默";
    /// <summary>
    /// 技能免疫
    /// </summary>
    public const string SkillImmune = "技能免疫";
    /// <summary>
    /// 免伤
    /// </summary>
    public const string NoHurt = "免伤"; 
    /// <summary>
    /// 闪避
    /// </summary>
    internal static string dodge = "闪避"; 
    /// <summary>
    /// 无敌
    /// </summary>
    public const string Invincibility = "无敌"; 
}
