/*
 * Base class for battle roles. Subclasses supply HP, statuses and skill rules through the abstract
 * members, while this class draws the shared view: the HP bar, status text, and pooled attack and
 * skill effects. InitFind must run before the HP and status methods, because they use the child
 * components it looks up. StartShowStatus adds to a shared list and runs a single coroutine that
 * redraws the remaining times each frame until every entry expires. StopAllTimer cancels the skill
 * timers and clears that display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 战斗角色基类：血条、状态、攻击与技能特效
/// </summary>
public abstract class BattleActor : MonoBehaviour
{
    /// <summary>
    /// 技能音效（技能ID => 音效名），没有的技能不播放
    /// </summary>
    private static readonly Dictionary<int, string> skillAudioNames = new Dictionary<int, string>
    {
        {1022, AudioPaths.rengGeFeiBiao},{1042, AudioPaths.diuGeChuiZi},
    };

    /// <summary>
    /// 属性小面板（怪物在面板上指定，英雄在 SetData 里查找）
    /// </summary>
    [SerializeField]
    protected BattleMiniParam miniParam;

    /// <summary>
    /// 肖像容器，角色预制体创建在它下面
    /// </summary>
    protected Image actorImg;
    protected Image hpBg;
    protected UIText textHpValue;
    protected Image imgPortrait;
    private Image imgHp;
    private UIText textStatus;

    //普通攻击特效
    protected Transform atkEffect;
    protected Transform attackEffsParent;
    protected GObjPool<RectTransform> attackEffPool;

    //技能特效，模板为 skillEffs 下按名字命名的子节点
    private Transform skillEffs;
    /// <summary>
    /// There is one pool per requested effect name, made on first use. A name with no template
    /// still gets its own pool, cloned from skillEff.
    /// </summary>
    private readonly Dictionary<string, GObjPool<RectTransform>> skillEffPools = new Dictionary<string, GObjPool<RectTransform>>();

    protected readonly StringBuilder stringBuilder = new StringBuilder();
    /// <summary>
    /// 循环技能计时器，StopAllTimer 时取消
    /// </summary>
    protected readonly List<XTimer.TimerAction> battleSkillTimers = new List<XTimer.TimerAction>();
    /// <summary>
    /// 技能特效飞到目标的时间
    /// </summary>
    protected float skillMoveTime = 0.5f;

    /// <summary>
    /// 受到伤害后通知攻击者（伤害信息，是否技能伤害）
    /// </summary>
    internal Action<BeHurtInfo, bool> onBeHurtInfoToTarget;

    //正在显示的状态
    private readonly List<RoleStatusData> showStatusDatas = new List<RoleStatusData>();
    private Coroutine showStatusCoroutine;

    internal abstract double getHp { get; }
    internal abstract double getHpMax { get; }

    /// <summary>
    /// Later calls return at once because actorImg is already set. All of these child paths must
    /// exist under this object.
    /// </summary>
    internal void InitFind()
    {
        if (actorImg != null)
            return;
        actorImg = transform.Find("actorImg").GetComponent<Image>();
        hpBg = transform.Find("hpBg").GetComponent<Image>();
        imgHp = transform.Find("hpBg/imgHp").GetComponent<Image>();
        textHpValue = transform.Find("hpBg/textHpValue").GetComponent<UIText>();
        textStatus = transform.Find("textStatus").GetComponent<UIText>();
        skillEffs = transform.Find("skillEffs");
        // The status text stays hidden until a status is shown.
        textStatus.gameObject.SetActive(false);
    }

    internal abstract void UpdateLogic(float deltaTime);

    /// <summary>添加异常状态 status[0]类型 status[1]时间</summary>
    public abstract void AddStatus(float[] status, float rate = 1);

    /// <summary>添加血量(加血x 减血-x)</summary>
    public abstract void AddHp(double hpChangeValue, bool isShowText = true);

    internal abstract bool IsCanUseSkill();

    internal abstract void PlayAttackAudio();

    /// <summary>创建角色肖像，并取得 imgPortrait 和攻击特效</summary>
    protected abstract void CreateActorPortrait();

    internal abstract void UpdateShowAll();

    protected virtual void UpdateShowAll(BaseRoleData roleData)
    {
        UpdateShowHp(roleData.HP, roleData.HPMax);
    }

    internal virtual void UpdateShowHp()
    {
        UpdateShowHp(getHp, getHpMax);
    }

    /// <summary>显示血量文字和血条</summary>
    protected void UpdateShowHp(double hp, double hpMax)
    {
        // Negative HP is drawn as 0. With hp 12.6 and hpMax 100, the text is "13/100" and the fill
        // is 0.126. An hpMax of 0 gives an empty bar instead of a division by zero.
        if (hp < 0)
            hp = 0;
        textHpValue.SetText(hp.ToString("0") + "/" + hpMax.ToString("0"));
        imgHp.fillAmount = hpMax > 0 ? (float)(hp / hpMax) : 0;
    }

    /// <summary>复活</summary>
    public virtual void ReviveRole()
    {
        MonoSingleton<SoundManager>.Instance.PlaySound(AudioPaths.fuHuo);
    }

    /// <summary>停止所有技能计时器和状态显示</summary>
    internal void StopAllTimer()
    {
        foreach (XTimer.TimerAction timer in battleSkillTimers)
            timer.Cancel();
        battleSkillTimers.Clear();

        // Stopping the coroutine skips its own cleanup at the end, so the reference, the list and
        // the text are reset here.
        if (showStatusCoroutine != null)
            StopCoroutine(showStatusCoroutine);
        showStatusCoroutine = null;
        showStatusDatas.Clear();
        if (textStatus != null)
            textStatus.gameObject.SetActive(false);
    }

    /// <summary>普通攻击：特效飞到目标后回调</summary>
    protected void AttackEff(Vector3 targetPoint, Action onHit, float moveTime = 0.2f)
    {
        RectTransform eff = attackEffPool.GetObj();
        eff.SetParent(attackEffsParent, false);
        eff.position = atkEffect.position;
        // The effect goes back to its pool before onHit runs.
        eff.DOMove(targetPoint, moveTime).OnComplete(() =>
        {
            attackEffPool.Recycle(eff);
            if (onHit != null)
                onHit();
        });
    }

    /// <summary>受击动画</summary>
    protected void BeHurtAnm()
    {
        if (imgPortrait == null)
            return;
        // DOKill(true) first completes any running scale tween, so a new hit starts from full
        // scale. Two yoyo loops shrink to 0.9 and back, in 0.2 seconds total.
        imgPortrait.transform.DOKill(true);
        imgPortrait.transform.DOScale(0.9f, 0.1f).SetLoops(2, LoopType.Yoyo);
    }

    /// <summary>获取技能特效，没有该名字的模板时用 skillEff</summary>
    protected GameObject GetSkillEffect(string effName)
    {
        GObjPool<RectTransform> pool;
        if (!skillEffPools.TryGetValue(effName, out pool))
        {
            Transform prefab = skillEffs.Find(effName);
            if (prefab == null)
                prefab = skillEffs.Find("skillEff");
            pool = new GObjPool<RectTransform>(prefab.gameObject);
            skillEffPools.Add(effName, pool);
        }
        RectTransform eff = pool.GetObj();
        eff.SetParent(skillEffs, false);
        return eff.gameObject;
    }

    /// <summary>在自身显示被动技能效果，1秒后隐藏</summary>
    protected GameObject ShowPassiveSkillStyle(string styleName)
    {
        GameObject eff = GetSkillEffect(styleName);
        eff.transform.position = transform.position;
        eff.SetActive(true);
        // The callback checks eff, because the object may have been destroyed before the second
        // passes.
        XTimer.In(1f, 1, x =>
        {
            if (eff != null)
                eff.SetActive(false);
        });
        return eff;
    }

    protected void PlaySkillAudio(int skillId)
    {
        string audioName;
        if (skillAudioNames.TryGetValue(skillId, out audioName))
            MonoSingleton<SoundManager>.Instance.PlaySound(audioName);
    }

    /// <summary>飘字显示状态名</summary>
    protected void ShowStatusName(string statusName)
    {
        Messenger.Broadcast("ShowStringText", textHpValue.transform.position, statusName, 3);
    }

    /// <summary>显示新加的状态，持续期间显示剩余时间</summary>
    protected void StartShowStatus(RoleStatusData data)
    {
        ShowStatusName(GetStatusName(data.statusType));
        showStatusDatas.Add(data);
        // On an inactive object the status is only listed. It is drawn once a later
        // StartShowStatus runs while the object is active.
        if (!gameObject.activeInHierarchy)
            return;
        // Restarting keeps a single coroutine redrawing the list.
        if (showStatusCoroutine != null)
            StopCoroutine(showStatusCoroutine);
        showStatusCoroutine = StartCoroutine(IE_ShowStatus());
    }

    private IEnumerator IE_ShowStatus()
    {
        textStatus.gameObject.SetActive(true);
        while (true)
        {
            // This coroutine only reads cd and drops entries at or below zero. An entry with cd
            // 2.34 is drawn as a line like "name 2.3s", and entries are joined by line breaks.
            showStatusDatas.RemoveAll(d => d.cd <= 0);
            if (showStatusDatas.Count == 0)
                break;
            stringBuilder.Clear();
            foreach (RoleStatusData d in showStatusDatas)
            {
                if (stringBuilder.Length > 0)
                    stringBuilder.AppendLine();
                stringBuilder.Append(GetStatusName(d.statusType)).Append(" ").Append(d.cd.ToString("0.0")).Append("s");
            }
            textStatus.SetText(stringBuilder.ToString());
            stringBuilder.Clear();
            yield return null;
        }
        textStatus.gameObject.SetActive(false);
        showStatusCoroutine = null;
    }

    private string GetStatusName(RoleStatusType statusType)
    {
        switch (statusType)
        {
            case RoleStatusType.Stuned: return StatusNames.Stuned;
            case RoleStatusType.CannotUseSkill: return StatusNames.CannotUseSkill;
            case RoleStatusType.SkillImmune: return StatusNames.SkillImmune;
            case RoleStatusType.NoHurt: return StatusNames.NoHurt;
            case RoleStatusType.Invincibility: return StatusNames.Invincibility;
            // Status types without a display name show their enum name.
            default: return statusType.ToString();
        }
    }
}
