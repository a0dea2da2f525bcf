/*
 * Builds and runs the grid board of one battle layer: CreateGrids makes a fresh BattleMapLayerData
 * and one GridItem per grid data, and each GridItem shows an enemy, a boss or an attribute award
 * and reports clicks and drag touches back to this manager. A fight starts in AttackGrid, reached
 * from a drop onto a monster, from a validated drag path or from the static auto-attack action.
 * The Battle_KillMonster message ends it in OnBattle_KillMonster, which pays rewards, moves the
 * hero image and rebuilds the auto-attack lists. currentAtkGrid is the state shared by these
 * steps: AttackGrid sets it, the kill handler clears it, and drop and path attacks refuse to start
 * while it is set. Award grids are revealed by a coroutine that lights up the enemy grids whose
 * kills earn them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Configs;
using DG.Tweening;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class BattleGridsManager : MonoBehaviour
{
    /// <summary>
    /// Wraps one instantiated grid prefab: the constructor looks up its children by fixed path
    /// names, and SetGridData fills them from a BattleMapGridData. Clicks and monster-area touches
    /// are only forwarded through onClickItem and onTouchEnterMonsterArea, so the manager decides
    /// what they mean.
    /// </summary>
    public class GridItem
    {
        public Transform transform;
        public UIButton button;
        public Image imgGridBG;
        /// <summary>
        /// Written only through Set_isCorrectTargetPathway while a drag path is collected;
        /// OnDragStartOrEnd rejects the whole path if any entered grid holds false.
        /// </summary>
        public bool isCorrectTargetPathway = false;
        public Transform battleGridEnemy { get; private set; }
        private Transform battleGridAward;
        private Image promptTargetPathWay;
        private UIText textAwardInfo;
        private Image awardIcon;
        public Image enemyIcon { get; private set; }
        private Image enemyBg;
        private UIText textAtkSpeed;
        private UIText textAtk;
        private UIText textDef;
        private UIText textHp;
        private Transform monsterAttributes;
        private Transform rightUpDecorate;
        public Image gridLight { get; private set; }
        public Image gridRedLight { get; private set; }
        private SpriteAtlas spriteAtlas;

        internal BattleMapGridData gridData { get; private set; }
        internal List<Configs.CombineAward> combineAwards { get; private set; }
        internal LevelEnemyData enemyData { get; private set; }
        /// <summary>
        /// Added by SetGridData for enemy and boss grids only; any previous one is destroyed at the
        /// start of the next SetGridData call before a new one may be added.
        /// </summary>
        internal MonsterTriggerArea monsterTriggerArea { get; private set; }
        /// <summary>
        /// True only when the last SetGridData found a non-empty award list; Clear_combineAward
        /// resets it once the award is paid, which also stops OnClickItem_ShowPrompt from replaying
        /// the reveal for this grid.
        /// </summary>
        internal bool hasGridAward { get; private set; }

        public Action<GridItem> onClickItem;
        public Action<bool, GridItem> onTouchEnterMonsterArea;

        /// <summary>
        /// The enemy grids whose kills earn this grid's award, set by the manager's reveal
        /// coroutine; null until that coroutine reaches this award.
        /// </summary>
        public List<GridItem> needClearGrids { get; private set; }
        /// <summary>
        /// Shared by all GridItem instances to build GameObject names, and cleared at the start of
        /// each SetGridData call before the name is built.
        /// </summary>
        private static readonly StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// The prefab must contain every child path used here; Find returns null for a missing path
        /// and the chained GetComponent call would then throw. All overlays start hidden and the
        /// click listener is wired once, so content appears only after SetGridData.
        /// </summary>
        public GridItem(Transform transform)
        {
            this.transform = transform;
            button = transform.GetComponent<UIButton>();

            imgGridBG = transform.Find("imgGridBG").GetComponent<Image>();
            battleGridEnemy = transform.Find("battleGridEnemy");
            battleGridAward = transform.Find("battleGridAward");
            promptTargetPathWay = transform.Find("promptTargetPathWay").GetComponent<Image>();
            promptTargetPathWay.gameObject.SetActive(false);

            textAwardInfo = battleGridAward.transform.Find("textAwardInfo").GetComponent<UIText>();
            awardIcon = battleGridAward.transform.Find("awardIcon").GetComponent<Image>();
            textAwardInfo.text = "";

            enemyIcon = battleGridEnemy.transform.Find("enemyIcon").GetComponent<Image>();
            enemyBg = battleGridEnemy.transform.Find("enemyBg").GetComponent<Image>();
            textAtkSpeed = battleGridEnemy.transform.Find("params/textAtkSpeed").GetComponent<UIText>();
            textAtk = battleGridEnemy.transform.Find("params/textAtk").GetComponent<UIText>();
            textDef = battleGridEnemy.transform.Find("params/textDef").GetComponent<UIText>();
            textHp = battleGridEnemy.transform.Find("params/textHp").GetComponent<UIText>();
            monsterAttributes = battleGridEnemy.transform.Find("params");

            gridLight = transform.Find("imgGridBG/gridLight").GetComponent<Image>();
            gridRedLight = transform.Find("imgGridBG/gridRedLight").GetComponent<Image>();
            rightUpDecorate = transform.Find("imgGridBG/rightUpDecorate");

            if (gridLight != null) gridLight.gameObject.SetActive(false);
            if (gridRedLight != null) gridRedLight.gameObject.SetActive(false);
            battleGridEnemy.gameObject.SetActive(false);
            battleGridAward.gameObject.SetActive(false);
            button.onClick.AddListener(OnClick_Item);
        }

        private void OnClick_Item()
        {
            if (onClickItem != null) onClickItem.Invoke(this);
        }

        /// <summary>
        /// Fills the grid in one of three exclusive branches: ordinary enemy, boss, or award. Enemy
        /// and boss both get a MonsterTriggerArea for drag detection and show lastEnemyData stats;
        /// the award branch shows only the first award and hides it again for the reveal animation.
        /// The GameObject name is built alongside, e.g. indexX 1, indexY 2 and monster id 5 give
        /// X1_Y2_M5.
        /// </summary>
        internal void SetGridData(BattleMapGridData gridData, SpriteAtlas spriteAtlas, Action<bool, GridItem> onTouchEnterMonsterArea)
        {
            this.onTouchEnterMonsterArea = onTouchEnterMonsterArea;

            this.gridData = gridData;
            this.spriteAtlas = spriteAtlas;
            stringBuilder.Clear();
            stringBuilder.Append("X").Append(gridData.indexX).Append("_Y").Append(gridData.indexY);

            //禁用右上角的箭头格子
            rightUpDecorate.gameObject.SetActive(gridData.indexX < 3 && gridData.indexY < 3);

            // Removing the old trigger first means a repeated SetGridData call does not leave a
            // stale trigger that still reports touches.
            if (monsterTriggerArea != null) GameObject.Destroy(monsterTriggerArea);//清理上次的触发器
            if (gridData.enemyData != null)
            {
                //产生小怪和显示数据
                monsterTriggerArea = transform.gameObject.AddComponent<MonsterTriggerArea>();
                monsterTriggerArea.onEnterArea = OnTouchEnter;
                stringBuilder.Append("_M").Append(gridData.enemyData.monsterConfig.monsterId);
                // Sprite names come from the grid data; SetNativeSize resizes each image to its
                // sprite's own pixel size.
                enemyIcon.sprite = spriteAtlas.GetSprite(gridData.getEnemyIconSpriteName);
                enemyBg.sprite = spriteAtlas.GetSprite(gridData.getEnemyBgSpriteName);
                enemyIcon.SetNativeSize();
                enemyBg.SetNativeSize();
                enemyData = gridData.enemyData;
                // F0 rounds to whole numbers, so an HP of 12.6 is shown as 13.
                textHp.SetText(enemyData.lastEnemyData.HP.ToString("F0"));
                textDef.SetText(enemyData.lastEnemyData.def.ToString("F0"));
                textAtk.SetText(enemyData.lastEnemyData.atk.ToString("F0"));
                textAtkSpeed.SetText(enemyData.lastEnemyData.atkSpeed.ToString("F0"));
                // The shown sprite is stored back on the enemy data so other code reading that
                // enemy can show the same icon.
                enemyData.iconSprite = enemyIcon.sprite;

                battleGridAward.gameObject.SetActive(false);
                battleGridEnemy.gameObject.SetActive(true);

            }
            else if (gridData.bossData != null)
            {
                // The boss gets the same touch trigger as an ordinary enemy, so drag paths can
                // include boss grids.
                monsterTriggerArea = transform.gameObject.AddComponent<MonsterTriggerArea>();
                monsterTriggerArea.onEnterArea = OnTouchEnter;

                Debug.Log("这个格子是BOSS");
                //产生BOSS和显示数据
                stringBuilder.Append("_BOSS").Append(gridData.bossData.bossConfig.desc);
                Sprite sprite = spriteAtlas.GetSprite(gridData.getBossIconSpriteName);
                // Falls back to the boss_1 sprite when the atlas has no sprite under the boss icon
                // name.
                if (sprite == null) sprite = spriteAtlas.GetSprite("boss_1");
                enemyIcon.sprite = sprite;
                // Boss types below 3 keep the icon at the centre; type 3 and above is raised 50
                // units.
                enemyIcon.rectTransform.localPosition = new Vector2(0, gridData.bossData.bossConfig.bossType < 3 ? 0 : 50);
                // Unlike the enemy branch, the boss has no background image.
                enemyBg.gameObject.SetActive(false);
                enemyIcon.SetNativeSize();
                enemyData = gridData.bossData;
                textHp.SetText(enemyData.lastEnemyData.HP.ToString("F0"));
                textDef.SetText(enemyData.lastEnemyData.def.ToString("F0"));
                textAtk.SetText(enemyData.lastEnemyData.atk.ToString("F0"));
                textAtkSpeed.SetText(enemyData.lastEnemyData.atkSpeed.ToString("F0"));
                enemyData.iconSprite = enemyIcon.sprite;
                // isBoss is set on the shared enemy data, not on this grid.
                enemyData.isBoss = true;
                battleGridAward.gameObject.SetActive(false);
                battleGridEnemy.gameObject.SetActive(true);
            }
            else
            {
                // Grids with neither enemy nor boss may carry awards; a null award list leaves the
                // award overlay hidden and hasGridAward unchanged.
                battleGridEnemy.gameObject.SetActive(false);
                if (gridData.combineAwards != null)
                {
                    // Set from the list count, so an empty list gives false and keeps the award
                    // overlay hidden.
                    hasGridAward = gridData.combineAwards.Count > 0;
                    battleGridAward.gameObject.SetActive(hasGridAward);
                    if (gridData.combineAwards.Count > 0)
                    {
                        // These suffixes name award grids by attribute type, number flag and base
                        // value, e.g. X3_Y1_AT2_AN1_AV10.
                        stringBuilder.Append("_AT").Append(gridData.combineAwards.First().addAttrType);
                        stringBuilder.Append("_AN").Append(gridData.combineAwards.First().isAttrNum);
                        stringBuilder.Append("_AV").Append(gridData.combineAwards.First().addAttrBaseValue);
                        Configs.CombineAward combineAward = gridData.combineAwards[0];
                        var combineAward_Rrandom = gridData.combineAward_Rrandom;
                        // Types below 99 show two decimals; 99 and above use the default number
                        // format. In both branches isAttrNum 1 shows the rolled value as is and
                        // any other value shows it times 100 with a percent sign, e.g. 0.05
                        // becomes +5.00% in this first branch.
                        if (combineAward.addAttrType < 99)
                        {
                            var attr = ConfigManager.Attributes[combineAward.addAttrType];
                            var temp = attr.attributeName + "\n+" + (combineAward.isAttrNum == 1 ? combineAward_Rrandom.combineAward_LastValue.ToString("F2") : (combineAward_Rrandom.combineAward_LastValue * 100).ToString("F2") + "%");
                            textAwardInfo.SetText(temp);
                        }
                        else
                        {
                            var attr = ConfigManager.Attributes[combineAward.addAttrType];

                            var temp = attr.attributeName + "\n+" + (combineAward.isAttrNum == 1 ? combineAward_Rrandom.combineAward_LastValue.ToString() : (combineAward_Rrandom.combineAward_LastValue * 100).ToString() + "%");
                            textAwardInfo.SetText(temp);
                        }

                        // The icon comes from the combineId table below, not from the attribute
                        // type.
                        awardIcon.sprite = GetCombineAwardIcon(combineAward.combineId);
                        awardIcon.SetNativeSize();
                        // Hidden right after filling; IE_CombineAwardAnm later reveals it with a
                        // scale-up tween.
                        SetActive_combineAward(false);
                    }
                }
            }
            //设定怪物属性是否显示
            SetActive_Attribute(!PlayerData.isMonsterAttributeSwitch);
            // Set last so the name holds whichever suffix the branch appended; a grid with no
            // enemy, boss or award keeps only the X_Y part.
            transform.gameObject.name = stringBuilder.ToString();
        }

        /// <summary>
        /// Forwards the trigger's enter or exit flag together with this grid to the manager's
        /// handler.
        /// </summary>
        private void OnTouchEnter(bool isEnter)
        {
            if (onTouchEnterMonsterArea != null) onTouchEnterMonsterArea.Invoke(isEnter, this);
        }

        /// <summary>
        /// Maps combineId to an icon name for Skill_IconHelp; ids 1 to 9 are listed and ids 1 and 7
        /// share an icon. GetCombineAwardIcon uses the Dictionary indexer, so any other id throws
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<int, string> dicCombineAwardIconNames = new Dictionary<int, string>()
        {
            { 1,   "1"},
            { 2,   "104"},
            { 3,   "106"},
            { 4,   "2"},
            { 5,   "3"},
            { 6,   "105"},
            { 7,   "1"},
            { 8,   "113"},
            { 9,   "jingyanA"},
        };

        private Sprite GetCombineAwardIcon(int combineId)
        {
            return Skill_IconHelp.GetSprite(dicCombineAwardIconNames[combineId]);
        }

        #region 外部调用

        internal void SetLastGrid()
        {
        }

        /// <summary>
        /// Only hides the enemy overlay and the red attack light; the grid's kill state is recorded
        /// separately by the manager's layer data.
        /// </summary>
        internal void OnKillEnemy()
        {
            battleGridEnemy.gameObject.SetActive(false);
            SetActive_gridRedLight(false);
        }

        /// <summary>
        /// Hides the award and clears hasGridAward once the manager has paid it, so clicks no
        /// longer replay its reveal.
        /// </summary>
        internal void Clear_combineAward()
        {
            battleGridAward.gameObject.SetActive(false);
            hasGridAward = false;
        }

        internal void SetNeedClearGrid(List<GridItem> needClearGrids)
        {
            this.needClearGrids = needClearGrids;
        }

        /// <summary>
        /// Each show restarts the pop-in: scale is set to zero, then tweened to one over 0.2
        /// seconds.
        /// </summary>
        internal void SetActive_combineAward(bool v)
        {
            if (v)
            {
                battleGridAward.gameObject.SetActive(true);
                battleGridAward.localScale = Vector3.zero;
                battleGridAward.DOScale(Vector3.one, 0.2f);
            }
            else
            {
                battleGridAward.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// monsterAttributes is checked for null because it comes from a Find result that is not
        /// checked in the constructor.
        /// </summary>
        internal void SetActive_Attribute(bool isShow)
        {
            if (monsterAttributes != null)
            {
                monsterAttributes.gameObject.SetActive(isShow);
            }
        }

        /// <summary>
        /// While on, the red light fades alpha toward 0.5 and back in an endless yoyo loop; turning
        /// it off kills that tween.
        /// </summary>
        internal void SetActive_gridRedLight(bool v)
        {
            gridRedLight.gameObject.SetActive(v);
            if (v)
            {
                gridRedLight.DOFade(0.5f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                gridRedLight.DOKill();
            }
        }

        internal void SetActive_promptTargetPathWay(bool v)
        {
            promptTargetPathWay.gameObject.SetActive(v);
        }

        /// <summary>
        /// White marks a valid path step and red an invalid one; the flag itself is what
        /// OnDragStartOrEnd checks.
        /// </summary>
        internal void Set_isCorrectTargetPathway(bool v)
        {
            promptTargetPathWay.color = v ? Color.white : Color.red;
            isCorrectTargetPathway = v;
        }
        #endregion
        /// <summary>
        /// True while IE_CombineAwardAnm runs for this award grid, so a click cannot start a second
        /// reveal on top of it.
        /// </summary>
        internal bool isShowAnm = false;
    }

    /// <summary>
    /// Bound to this instance's SetCanAutoAttackTarget in OnEnable and set to null in OnDisable, so
    /// other code can pick the next auto target only while the manager is enabled.
    /// </summary>
    public static Action actionSetCanAutoAttackTarget;
    [SerializeField]
    private GameObject prefab_battleGrid;
    [SerializeField]
    private GameObject prefab_BattleGridAward;
    [SerializeField]
    private GameObject prefab_BattleGridEnemy;
    private Transform battleGridParent;
    public Image imgPlayerHero;
    /// <summary>
    /// CreateGrids stores the item for gridDatas[a, b] at grids[a, b], so both arrays are indexed
    /// in the same order everywhere.
    /// </summary>
    public GridItem[,] grids;
    private readonly List<GridItem> autoCanAttackList = new List<GridItem>();            //自动模式可以攻击的对象
    /// <summary>
    /// Holds at most one grid, because UpdateCanAutoAttackList returns after adding the first
    /// match.
    /// </summary>
    private readonly List<GridItem> autoCanAttackHasAwardList = new List<GridItem>();    //自动模式攻击可以获得经验的目标
    [SerializeField]
    private BattleMapLayerData battleMapLayerData = new BattleMapLayerData();
    public SpriteAtlas spriteAtlas;
    /// <summary>
    /// The grid of the running fight and the lock between AttackGrid and OnBattle_KillMonster; null
    /// means no fight is running.
    /// </summary>
    private GridItem currentAtkGrid;
    /// <summary>
    /// Set together with currentAtkGrid and reset by CreateGrids; serialized so it can be inspected
    /// in the editor.
    /// </summary>
    [SerializeField]
    private BattleMapGridData currentAtkGridData;
    /// <summary>
    /// Fully transparent start colour for the grid light fade-in.
    /// </summary>
    private Color colorZero = new Color(0, 0, 0, 0);
    /// <summary>
    /// Layer number used only by TestJumpToLayer.
    /// </summary>
    [SerializeField]
    private int testJumpLayer = 1;
    /// <summary>
    /// The fixed route toward the first award, built by UpdateAutoCombineAwardPath; auto targets on
    /// this route are preferred.
    /// </summary>
    private readonly List<GridItem> autoCombineAwardPathGrids = new List<GridItem>();
    /// <summary>
    /// Grids killed in the current layer in kill order; cleared when a new layer is built.
    /// </summary>
    private readonly List<GridItem> killGrids = new List<GridItem>();
    private int randomAutoIndex;
    private Vector3 imgPlayer_StartPosition;
    /// <summary>
    /// The collected drag path in entry order; index 0 is attacked next, and entries are removed
    /// from the front one fight at a time.
    /// </summary>
    private readonly List<GridItem> dragEnterGrids = new List<GridItem>();
    private Button btnFirstFinishAward;
    /// <summary>
    /// The most recently killed grid; reset to null for each new layer.
    /// </summary>
    private GridItem lastKillGrid;


    /// <summary>
    /// Caches the hero image's start position for the resets in OnEnable and Battle_EnterNextLayer,
    /// and attaches the drag component whose callbacks drive drop and path attacks.
    /// </summary>
    private void Awake()
    {
        battleGridParent = transform.Find("battleGridParent");
        if (imgPlayerHero != null)
        {

            imgPlayer_StartPosition = imgPlayerHero.rectTransform.anchoredPosition3D;
            battleDragHero = imgPlayerHero.gameObject.AddComponent<BattleDragHero>();
            battleDragHero.onDragToMonster = OnDragToMonster;
            battleDragHero.onDragStartOrEnd = OnDragStartOrEnd;
        }
    }

    /// <summary>
    /// Starting a drag discards the previous path. Ending it validates the collected path in order:
    /// the first grid must be CanGo, no grid may already be killed, and every grid must be marked
    /// correct. Any failure shows a prompt, hides the attack marker and clears the path.
    /// </summary>
    private void OnDragStartOrEnd(bool isStart)
    {
        if (isStart)
        {
            ClearDragTargetPathway();
        }
        else
        {
            if (dragEnterGrids.Count > 0)
            {
                if (dragEnterGrids[0].gridData.gridState != LevelGridState.CanGo)
                {
                    MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("预设路径错误！");

                    battleDragHero.dragPkStyle.gameObject.SetActive(false);
                    ClearDragTargetPathway();
                    return;
                }

                foreach (var item in dragEnterGrids)
                {
                    if (item.gridData.gridState == LevelGridState.Kill)
                    {
                        MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("不能走已通过区域！");

                        battleDragHero.dragPkStyle.gameObject.SetActive(false);
                        ClearDragTargetPathway();
                        return;
                    }
                }
                foreach (var item in dragEnterGrids)
                {
                    if (!item.isCorrectTargetPathway)
                    {
                        MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("预设路径错误！");

                        battleDragHero.dragPkStyle.gameObject.SetActive(false);
                        ClearDragTargetPathway();
                        return;
                    }
                }
                // Only a fully valid path is attacked. Its first grid is taken here (after the
                // kill if a fight runs), and the rest are consumed one by one after each kill.
                AttackDragPathwayGrid();
                // Tells the UI to show the button that lets the player cancel the pending path.
                Messenger.Broadcast("Battle_IsShow_btnClearDragPathway", true);
            }
        }
    }

    private void Start()
    {

    }

    /// <summary>
    /// Each listener added here is removed one for one in OnDisable, and the static auto-attack
    /// action points at this instance for the same span.
    /// </summary>
    private void OnEnable()
    {
        imgPlayerHero.rectTransform.anchoredPosition3D = imgPlayer_StartPosition;

        Messenger.AddListener<LevelEnemyData>("Battle_KillMonster", OnBattle_KillMonster);
        Messenger.AddListener("Battle_EnterNextLayer", Battle_EnterNextLayer);
        Messenger.AddListener<Sprite>("Battle_SetHeroIcon", OnBattle_SetHeroIcon);
        Messenger.AddListener<bool>("Battle_MonsterAttributeSwitch", Battle_MonsterAttributeSwitch);
        Messenger.AddListener("Battle_ClickClearDragPathway", Battle_ClickClearDragPathway);

        actionSetCanAutoAttackTarget = SetCanAutoAttackTarget;
        battleDragHero.dragPkStyle.gameObject.SetActive(false);
    }



    /// <summary>
    /// Clearing currentAtkGrid releases the fight lock, so after re-enabling, a new attack can
    /// start even if no kill message arrived.
    /// </summary>
    private void OnDisable()
    {
        Messenger.RemoveListener<LevelEnemyData>("Battle_KillMonster", OnBattle_KillMonster);
        Messenger.RemoveListener("Battle_EnterNextLayer", Battle_EnterNextLayer);
        Messenger.RemoveListener<Sprite>("Battle_SetHeroIcon", OnBattle_SetHeroIcon);
        Messenger.RemoveListener<bool>("Battle_MonsterAttributeSwitch", Battle_MonsterAttributeSwitch);
        Messenger.RemoveListener("Battle_ClickClearDragPathway", Battle_ClickClearDragPathway);

        actionSetCanAutoAttackTarget = null;
        currentAtkGrid = null;
    }

    private void Battle_ClickClearDragPathway()
    {
        ClearDragTargetPathway();
    }

    /// <summary>
    /// Applies the show flag directly, while SetGridData uses the negation of
    /// PlayerData.isMonsterAttributeSwitch.
    /// </summary>
    private void Battle_MonsterAttributeSwitch(bool isShow)
    {
        foreach (var item in grids)
        {
            if (item != null)
            {
                item.SetActive_Attribute(isShow);
            }
        }
    }

    /// <summary>
    /// Maps the dropped-on enemy object back to its grid by comparing battleGridEnemy transforms; a
    /// target that is not any grid's enemy object is ignored.
    /// </summary>
    private void OnDragToMonster(GameObject target)
    {
        foreach (var item in grids)
        {
            if (item.battleGridEnemy == target.transform)
            {
                OnDragItemEndAttack(item);
                return;
            }
        }
    }

    /// <summary>
    /// Sizes the hero to 70% of the sprite's native size, e.g. 200 by 300 becomes 140 by 210.
    /// </summary>
    private void OnBattle_SetHeroIcon(Sprite sprite)
    {
        imgPlayerHero.sprite = sprite;
        imgPlayerHero.SetNativeSize();
        imgPlayerHero.rectTransform.sizeDelta *= 0.7f;
    }

    /// <summary>
    /// Priority: a pending drag path first, then a random grid from the award list, then a random
    /// grid from all attackable grids; with all empty nothing happens. The integer Random.Range
    /// excludes its upper bound, so a count of 3 picks index 0, 1 or 2.
    /// </summary>
    private void SetCanAutoAttackTarget()
    {

        if (dragEnterGrids.Count > 0)
        {
            AttackDragPathwayGrid();
        }
        else
        {
            if (autoCanAttackHasAwardList.Count > 0)
            {
                randomAutoIndex = UnityEngine.Random.Range(0, autoCanAttackHasAwardList.Count);
                AttackGrid(autoCanAttackHasAwardList[randomAutoIndex]);
            }
            else if (autoCanAttackList.Count > 0)
            {
                randomAutoIndex = UnityEngine.Random.Range(0, autoCanAttackList.Count);
                AttackGrid(autoCanAttackList[randomAutoIndex]);
            }
        }
    }

    /// <summary>
    /// Overwrites the current layer number with testJumpLayer and rebuilds the board as if the next
    /// layer were entered; it does nothing outside play mode.
    /// </summary>
    private void TestJumpToLayer()
    {
        if (Application.isPlaying)
        {
            BattleDataManager.Instance.currentMapLayer.mapLevelLayer = testJumpLayer;
            Battle_EnterNextLayer();
            Messenger.Broadcast("Battle_UpdateTopInfo");
        }
    }

    /// <summary>
    /// The hero image returns to its start position before the new grids are built.
    /// </summary>
    private void Battle_EnterNextLayer()
    {
        imgPlayerHero.rectTransform.anchoredPosition3D = imgPlayer_StartPosition;

        CreateGrids();
        Messenger.Broadcast("Battle_OnEnterNewLayer_UseAttributePromotionLevelSkill");
    }

    /// <summary>
    /// Destroys the previous layer's grid objects; the grids array itself is replaced by
    /// CreateGrids right after.
    /// </summary>
    private void ClearGrids()
    {
        if (grids == null)
            return;

        foreach (GridItem item in grids)
        {
            if (item.transform != null)
                Destroy(item.transform.gameObject);
        }
    }

    /// <summary>
    /// Ends the running fight. The killed grid is found by reference equality with the message's
    /// enemy data, and the handler reads currentAtkGrid, so it relies on AttackGrid having run
    /// before the kill message.
    /// </summary>
    private void OnBattle_KillMonster(LevelEnemyData enemyData)
    {
        battleDragHero.dragPkStyle.gameObject.SetActive(false);
        battleDragHero.dragPkStyle.DOKill();
        battleDragHero.dragPkStyle.localScale = Vector3.one;
        // The layer data records the kill and opens the next reachable grids before the loop, so
        // grid states are already current when the auto list is rebuilt below.
        battleMapLayerData.KillGrid();
        battleMapLayerData.UpdateNextCanMoveGrid();
        //判断是否是BOSS死亡，如果是，则移动到BOSS格进行进阶
        foreach (GridItem item in grids)
        {
            if (item.enemyData == enemyData)
            {
                lastKillGrid = item;
                killGrids.Add(item);
                item.OnKillEnemy();

                //优先判断左边是否击杀完成，满足奖励条件
                if (battleMapLayerData.currentPoint.x == 2)
                {
                    // A kill at x index 2 checks the award at gridDatas[3, y] on the same y: it
                    // pays once the enemies at x 0 and 1 are dead too, e.g. current point (2, 1)
                    // needs gridDatas[0, 1] and gridDatas[1, 1] dead. Those two grids must carry
                    // enemy data, as their isDie is read directly.
                    var tempAward = battleMapLayerData.gridDatas[3, battleMapLayerData.currentPoint.y].combineAward_Rrandom;
                    if (tempAward != null)
                    {
                        var isIndex0Die = battleMapLayerData.gridDatas[0, battleMapLayerData.currentPoint.y].enemyData.isDie;
                        var isIndex1Die = battleMapLayerData.gridDatas[1, battleMapLayerData.currentPoint.y].enemyData.isDie;
                        if (isIndex0Die && isIndex1Die)
                        {
                            Messenger.Broadcast("Battle_GetGridCombineAward", tempAward);
                            ClearCombineAwardGrid(grids[3, battleMapLayerData.currentPoint.y]);
                        }
                    }
                }
                // The same rule along y: a kill at y index 2 checks the award at gridDatas[x, 3].
                // A kill at (2, 2) can pay both awards.
                if (battleMapLayerData.currentPoint.y == 2)
                {
                    var tempAward = battleMapLayerData.gridDatas[battleMapLayerData.currentPoint.x, 3].combineAward_Rrandom;
                    if (tempAward != null)
                    {
                        var isIndex0Die = battleMapLayerData.gridDatas[battleMapLayerData.currentPoint.x, 0].enemyData.isDie;
                        var isIndex1Die = battleMapLayerData.gridDatas[battleMapLayerData.currentPoint.x, 1].enemyData.isDie;
                        if (isIndex0Die && isIndex1Die)
                        {
                            Messenger.Broadcast("Battle_GetGridCombineAward", tempAward);
                            ClearCombineAwardGrid(grids[battleMapLayerData.currentPoint.x, 3]);
                        }
                    }
                }

                // Every kill adds the map's monster exp, bosses included, before any boss rewards.
                BattleDataManager.Instance.AddExp(BattleDataManager.Instance.mapConfig.monsterExp);

                // (2, 2) is the last grid of the enemy area. Without a boss grid the layer is
                // finished and pays the layer coin; with one, the boss grid becomes reachable
                // instead. A kill on the boss grid goes to OnKillBoss, which moves the hero itself
                // unless it was the final boss.
                if (currentAtkGrid.gridData.indexX == 2 && currentAtkGrid.gridData.indexY == 2)
                {
                    //攻击的是最后一个格子
                    if (battleMapLayerData.bossGrid == null)
                    {
                        CanMoveNextLayer(false);
                    }
                    else
                    {
                        battleMapLayerData.bossGrid.SetState(LevelGridState.CanGo);
                        Messenger.Broadcast("Battle_Test_OpenSetBossSkill");
                    }

                    MoveMapHeroRole(item.transform);
                }
                else if (battleMapLayerData != null && battleMapLayerData.bossGrid != null && item.gridData == battleMapLayerData.bossGrid)
                {
                    //先击杀完其他相邻的格子，再击杀boss所在格子
                    OnKillBoss(item.transform);

                }
                else
                {
                    MoveMapHeroRole(item.transform);
                }
                // The lists are rebuilt before the lock is cleared. The auto-battle branch below
                // is empty, so in auto mode the next target comes only from
                // actionSetCanAutoAttackTarget.
                UpdateCanAutoAttackList();
                currentAtkGrid = null;
                if (BattleDataManager.Instance.isAutoBattle)
                {

                }
                else
                {
                    if (dragEnterGrids.Count > 0)
                    {
                        // In manual mode a remaining drag path continues from a timer callback
                        // rather than inside this handler.
                        XTimer.In(1, 1, x =>
                        {
                            AttackDragPathwayGrid();
                        });

                    }
                }
                // Stops at the first matching grid.
                return;
            }
        }
    }

    /// <summary>
    /// Tweens the hero image to the grid's world position over moveTime seconds and plays the move
    /// sound.
    /// </summary>
    private void MoveMapHeroRole(Transform item, int moveTime = 1)
    {
        imgPlayerHero.rectTransform.DOMove(item.position, moveTime);
        MonoSingleton<SoundManager>.Instance.PlaySound("huaDongDaoXiaYiGe");
    }

    /// <summary>
    /// Rewards come from per-boss-type arrays read at bossType minus 1, so bossType 1 reads element
    /// 0 and each array needs at least bossType entries. Exp, coins, diamonds and stones are always
    /// added; equipment only on a successful roll.
    /// </summary>
    private void OnKillBoss(Transform gridItem)
    {
        BattleDataManager.Instance.clearBossCount++;
        var tempMapConfig = BattleDataManager.Instance.mapConfig;
        var tempBossType = battleMapLayerData.bossType;
        var index = tempBossType - 1;
        var tempBossExpAward = tempMapConfig.bossExp[index];
        var tempBossCoinAward = tempMapConfig.bossCoin[index];
        var tempBossDiamondAward = tempMapConfig.bossDiamond[index];
        var tempBossStoneAward = tempMapConfig.bossStone[index];

        BattleDataManager.Instance.AddExp(tempBossExpAward);
        BattleDataManager.Instance.AddCoin(tempBossCoinAward);
        BattleDataManager.Instance.AddDiamond(tempBossDiamondAward);
        BattleDataManager.Instance.AddItem((int)BAG_TYPE.STONE, tempBossStoneAward);
        var randomProp = tempMapConfig.bossEquipProp[index];
        // Random.value lies between 0 and 1 inclusive, so a bossEquipProp of 0.25 drops equipment
        // about a quarter of the time and 1 always drops.
        if (UnityEngine.Random.value <= randomProp)
        {
            //产生掉落
            int[] equipIds = null;

            // Index 1 and 2 pick the big and final boss tables; every other index uses the small
            // boss table.
            if (index == 1)
            {
                equipIds = tempMapConfig.bigBossEquipIds;
            }
            else if (index == 2)
            {
                equipIds = tempMapConfig.finalBossEquipIds;
            }
            else
            {
                equipIds = tempMapConfig.smallBossEquipIds;
            }

            if (equipIds != null)
            {
                var id = RandomHelp.RandomItem(equipIds);
                BattleDataManager.Instance.AddEquip(id);
            }
        }

        // The final boss ends the game here: no hero move, no skill selection and no next-layer
        // unlock.
        if (tempBossType == 3)/*最终BOSS*/
        {
            OnKillLastBoss();
            BattleDataManager.Instance.isKillLastBoss = true;
            return;
        }

        MoveMapHeroRole(gridItem);
        // isShowSelectUI acts as a counter: it is raised before the skill selection opens and
        // lowered in its onClose callback, which then unlocks the next layer without the layer
        // coin.
        BattleDataManager.Instance.isShowSelectUI++;
        XTimer.In(1, 1, x =>
        {
            MonoSingleton<AssetManager>.Instance.Open<UIBattleSelectSkill>();
            UIBattleSelectSkill.onClose = () =>
            {
                BattleDataManager.Instance.isShowSelectUI--;
                CanMoveNextLayer(true);
            };
        });
    }

    /// <summary>
    /// Broadcasts game over and counts one more succeeded level on the current map layer.
    /// </summary>
    private void OnKillLastBoss()
    {
        Messenger.Broadcast("Battle_GameOver");
        BattleDataManager.Instance.currentMapLayer.succeedLevelCount++;
    }

    /// <summary>
    /// firstFinishAward is read as exp, coin, diamond and equipment id in that order; with fewer
    /// than four entries nothing is granted and the flag stays unset.
    /// </summary>
    private void OnClick_OpenFirstFinishAward()
    {
        if (BattleDataManager.Instance.mapConfig.firstFinishAward != null && BattleDataManager.Instance.mapConfig.firstFinishAward.Length >= 4)
        {
            var expNum = BattleDataManager.Instance.mapConfig.firstFinishAward[0];
            var coinNum = BattleDataManager.Instance.mapConfig.firstFinishAward[1];
            var diamondNum = BattleDataManager.Instance.mapConfig.firstFinishAward[2];
            var equipId = BattleDataManager.Instance.mapConfig.firstFinishAward[3];

            BattleDataManager.Instance.AddExp(expNum);
            BattleDataManager.Instance.AddCoin(coinNum);
            BattleDataManager.Instance.AddDiamond(diamondNum);
            BattleDataManager.Instance.AddEquip(equipId);

            BattleDataManager.Instance.currentMapLayer.isGetFirstFinishAward = true;
        }
    }

    /// <summary>
    /// The layer coin is paid only when isBoss is false, so a layer that ends with a boss does not
    /// also pay it.
    /// </summary>
    private void CanMoveNextLayer(bool isBoss = false)
    {
        if (!isBoss)
        {
            BattleDataManager.Instance.AddCoin(BattleDataManager.Instance.mapConfig.layerCoin);
        }
        BattleDataManager.Instance.isCanClickEnterNextLayer = true;
        Messenger.Broadcast("Battle_ShowPromptCanEnterNextLayer");
        Messenger.Broadcast("Battle_EndLayerAward");
    }

    /// <summary>
    /// Rebuilds the auto targets from scratch: every icon pulse is stopped and reset, then each
    /// CanGo grid with a living enemy is added and pulsed. The award list then takes the first
    /// attackable grid, in grids iteration order, that lies on the award path.
    /// </summary>
    private void UpdateCanAutoAttackList()
    {
        autoCanAttackList.Clear();
        foreach (GridItem item in grids)
        {
            item.enemyIcon.transform.DOKill();
            item.enemyIcon.transform.localScale = Vector3.one;
            if (item.gridData.gridState == LevelGridState.CanGo && item.enemyData != null && item.enemyData.isDie == false)
            {
                autoCanAttackList.Add(item);
                item.enemyIcon.transform.DOScale(1.1f, 0.3f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            }
        }

        //更新有奖励的可攻击对象
        autoCanAttackHasAwardList.Clear();
        if (autoCombineAwardPathGrids.Count > 0)
        {
            foreach (var item in autoCanAttackList)
            {
                if (autoCombineAwardPathGrids.Contains(item))
                {
                    autoCanAttackHasAwardList.Add(item);
                    // This return ends the whole method after the first match, which caps the
                    // award list at one entry.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Narrows award targets using kill history. Bosses are skipped, and cacheList gains each grid
    /// in gridItems whose enemy belongs to an award's enemyGrids; exactly one hit ends the method.
    /// runCount stops the recursion below after one nested call.
    /// </summary>
    private void UpdateCanAutoAttackHasAwardList(List<GridItem> gridItems, List<GridItem> cacheList, int runCount = 0)
    {
        runCount++;

        //如果同列存在未击杀的格活BOSS，列存在未体杀的格子
        if (gridItems.Count > 0 && battleMapLayerData.combineAwardDataGrids.Count > 0)
        {

            foreach (var item in gridItems)
            {
                //未击杀的Boss直接排除
                if (item.gridData.bossData == null)
                {

                    foreach (var gridData in battleMapLayerData.combineAwardDataGrids)
                    {

                        foreach (var enemy in gridData.enemyGrids)
                        {
                            if (enemy == item.gridData.enemyData)
                            {
                                cacheList.Add(item);
                            }
                        }
                    }
                }
            }

            //存在奖励格子进行过滤
            if (cacheList.Count == 1)
            {
                return;
            }

        }

        // With two award candidates: after a kill at (0, 0) one is dropped at random. Otherwise
        // the list is rebuilt, keeping a candidate that shares the second kill's indexX when both
        // kills' indexX sum to 0, or its indexY when both kills' indexY sum to 0.
        if (autoCanAttackHasAwardList.Count == 2)
        {
            if (lastKillGrid != null && lastKillGrid.gridData.indexX + lastKillGrid.gridData.indexY == 0)
            {
                int randomValue = UnityEngine.Random.Range(0, autoCanAttackHasAwardList.Count);
                autoCanAttackHasAwardList.RemoveAt(randomValue);
                return;
            }


            List<GridItem> list = new List<GridItem>(autoCanAttackHasAwardList);
            autoCanAttackHasAwardList.Clear();
            foreach (var item in list)
            {

                if (killGrids.Count == 2)
                {
                    if (killGrids[0].gridData.indexX + killGrids[1].gridData.indexX == 0)
                    {
                        //00  11已杀八个相邻格子
                        if (item.gridData.indexX == killGrids[1].gridData.indexX)
                        {
                            autoCanAttackHasAwardList.Add(item);
                            return;
                        }
                    }
                    if (killGrids[0].gridData.indexY + killGrids[1].gridData.indexY == 0)
                    {
                        //00  11已杀八个相邻格子
                        if (item.gridData.indexY == killGrids[1].gridData.indexY)
                        {
                            autoCanAttackHasAwardList.Add(item);
                            return;
                        }
                    }

                }

            }

        }


        // The nested call stops here so it only fills its own cacheList.
        if (runCount >= 2)
        {
            return;
        }

        // With no cached candidate after a kill at (0, 0), the method runs itself on grids[2, 0]
        // and grids[0, 2]; a single hit there steers toward grids[1, 0] or grids[0, 1], otherwise
        // toward the first attackable grid sharing the hit's indexX.
        if (cacheList.Count <= 0)
        {
            if (lastKillGrid != null && lastKillGrid.gridData.indexX + lastKillGrid.gridData.indexY == 0)
            {

                List<GridItem> gridItems20 = new List<GridItem>();
                gridItems20.Add(grids[2, 0]);
                gridItems20.Add(grids[0, 2]);

                List<GridItem> cacheList20 = new List<GridItem>();
                UpdateCanAutoAttackHasAwardList(gridItems20, cacheList20, runCount);
                if (cacheList20.Count > 0)
                {

                    if (cacheList20.Count == 1 && autoCanAttackList.Count > 0)
                    {

                        if (cacheList20[0].gridData.indexX == 2 && cacheList20[0].gridData.indexY == 0)
                        {
                            autoCanAttackHasAwardList.Add(grids[1, 0]);
                            return;
                        }
                        else if (cacheList20[0].gridData.indexY == 2 && cacheList20[0].gridData.indexX == 0)
                        {
                            autoCanAttackHasAwardList.Add(grids[0, 1]);
                            return;
                        }

                    }

                    foreach (var item in autoCanAttackList)
                    {

                        if (item.gridData.indexX == cacheList20[0].gridData.indexX)
                        {
                            autoCanAttackHasAwardList.Add(item);
                            return;

                        }
                    }

                }

            }


        }





    }

    /// <summary>
    /// Hides the paid award and clears its flag on the given grid.
    /// </summary>
    private void ClearCombineAwardGrid(GridItem gridItem)
    {
        gridItem.Clear_combineAward();
    }

    /// <summary>
    /// Resets the layer flags, builds fresh layer data for the current layer number, replaces the
    /// grid objects, then derives the award path, starts the reveal animation and fills the
    /// auto-attack lists.
    /// </summary>
    internal void CreateGrids()
    {
        Debug.Log("CreateGrids()???");
        BattleDataManager.Instance.isCanClickEnterNextLayer = false;

        killGrids.Clear();
        currentAtkGridData = null;
        int levelLayer = BattleDataManager.Instance.currentMapLayer.mapLevelLayer;

        // A new BattleMapLayerData is made for every layer, so no grid state carries over from the
        // previous one.
        battleMapLayerData = new BattleMapLayerData();
        battleMapLayerData.InitEnemyDatas(levelLayer);
        battleMapLayerData.InitState();
        var tempLevelGridDatas = battleMapLayerData.gridDatas;

        // Old objects are destroyed before grids is replaced, since ClearGrids reads the old
        // array.
        ClearGrids();
        grids = new GridItem[battleMapLayerData.levelMapSize.x, battleMapLayerData.levelMapSize.y];

        var levelMapSize = battleMapLayerData.levelMapSize;
        for (int x = 0; x < levelMapSize.x; x++)
        {
            for (int y = 0; y < levelMapSize.y; y++)
            {
                // Data is read at [y, x] and the item stored at [y, x], so each item and its data
                // share one index pair.
                var tempGridData = tempLevelGridDatas[y, x];
                //生成Item
                var tempGridGO = Instantiate(prefab_battleGrid);
                tempGridGO.transform.SetParent(battleGridParent, false);
                tempGridGO.transform.localScale = Vector3.one;
                GridItem tempGridItem = new GridItem(tempGridGO.transform);
                // SetGridData runs before the click handler is assigned, and every grid reports
                // touches to OnTouchEnterMonsterArea.
                tempGridItem.SetGridData(tempGridData, spriteAtlas, OnTouchEnterMonsterArea);
                tempGridItem.onClickItem = OnClickItem_ShowPrompt;
                grids[y, x] = tempGridItem;
                if ((x == levelMapSize.x - 1) && (y == levelMapSize.y - 1))
                {
                    tempGridItem.SetLastGrid();
                }
            }
        }

        // Cleared so kill-history checks start fresh on the new layer.
        lastKillGrid = null;
        // Order matters: the award path reads the filled grids array, and UpdateCanAutoAttackList
        // reads the award path.
        UpdateAutoCombineAwardPath();
        PlayAllCombineAwardAnm();

        UpdateCanAutoAttackList();
    }

    /// <summary>
    /// Collects dragEnterGrids only while the hero is dragged; entering a grid already in the path
    /// removes it instead. Each step is marked by the sum indexX plus indexY: the first grid must
    /// be CanGo, and each next grid must raise the sum by exactly 1, e.g. (0,0) then (1,0) then
    /// (1,1) is valid, while (0,0) then (1,1) jumps by 2 and turns red.
    /// </summary>
    private void OnTouchEnterMonsterArea(bool isEnter, GridItem gridItem)
    {
        if (battleDragHero.isStartDrag)
        {
            if (isEnter)
            {
                if (!dragEnterGrids.Contains(gridItem))
                {
                    dragEnterGrids.Add(gridItem);
                    gridItem.SetActive_promptTargetPathWay(true);
                }
                else
                {
                    dragEnterGrids.Remove(gridItem);
                    gridItem.SetActive_promptTargetPathWay(false);
                }
                //判断顺序是否正常，首次进入时判断是否从0，0开始
                if (dragEnterGrids.Count == 1)
                {
                    dragEnterGrids[0].Set_isCorrectTargetPathway(dragEnterGrids[0].gridData.gridState == LevelGridState.CanGo);
                }
                else if (dragEnterGrids.Count > 1)
                {
                    var lastIndex = dragEnterGrids[dragEnterGrids.Count - 2].gridData.indexX + dragEnterGrids[dragEnterGrids.Count - 2].gridData.indexY;
                    var currentIndex = dragEnterGrids[dragEnterGrids.Count - 1].gridData.indexX + dragEnterGrids[dragEnterGrids.Count - 1].gridData.indexY;

                    dragEnterGrids[dragEnterGrids.Count - 1].Set_isCorrectTargetPathway(currentIndex - lastIndex == 1);

                    // An invalid previous step makes the grid just entered invalid too, so one
                    // error marks the rest of the path.
                    if (!dragEnterGrids[dragEnterGrids.Count - 2].isCorrectTargetPathway)
                    {
                        gridItem.Set_isCorrectTargetPathway(false);
                    }

                    // A step from sum 4 to sum 6 is accepted, overriding both checks above.
                    if (currentIndex == 6 && lastIndex == 4)
                    {
                        gridItem.Set_isCorrectTargetPathway(true);
                    }

                }

                // A killed grid is invalid whatever came before; this check runs last so it wins.
                if (gridItem.gridData.gridState == LevelGridState.Kill)
                {
                    gridItem.Set_isCorrectTargetPathway(false);
                }
            }
        }
    }

    /// <summary>
    /// Builds a fixed route from grids[0, 0] to the first award only; other awards are ignored. The
    /// indexX checks run first, so an award with indexX 0 to 2 picks its route by indexX and only
    /// one outside that range is matched by indexY; e.g. indexX 2 gives [0,0], [1,0], [2,0], [2,1],
    /// [2,2]. Any other award leaves the list empty.
    /// </summary>
    private void UpdateAutoCombineAwardPath()
    {
        autoCombineAwardPathGrids.Clear();
        if (battleMapLayerData.combineAwardDataGrids.Count <= 0) return;
        //只设置0
        var tempCombineAwardDataGrid = battleMapLayerData.combineAwardDataGrids[0];
        if (tempCombineAwardDataGrid.combineAwardGrid.indexX == 0)
        {
            autoCombineAwardPathGrids.Add(grids[0, 0]);
            autoCombineAwardPathGrids.Add(grids[0, 1]);
            autoCombineAwardPathGrids.Add(grids[0, 2]);
        }
        else if (tempCombineAwardDataGrid.combineAwardGrid.indexX == 1)
        {
            autoCombineAwardPathGrids.Add(grids[0, 0]);
            autoCombineAwardPathGrids.Add(grids[1, 0]);
            autoCombineAwardPathGrids.Add(grids[1, 1]);
            autoCombineAwardPathGrids.Add(grids[1, 2]);
        }
        else if (tempCombineAwardDataGrid.combineAwardGrid.indexX == 2)
        {
            autoCombineAwardPathGrids.Add(grids[0, 0]);
            autoCombineAwardPathGrids.Add(grids[1, 0]);
            autoCombineAwardPathGrids.Add(grids[2, 0]);
            autoCombineAwardPathGrids.Add(grids[2, 1]);
            autoCombineAwardPathGrids.Add(grids[2, 2]);
        }
        else if (tempCombineAwardDataGrid.combineAwardGrid.indexY == 0)
        {
            autoCombineAwardPathGrids.Add(grids[0, 0]);
            autoCombineAwardPathGrids.Add(grids[1, 0]);
            autoCombineAwardPathGrids.Add(grids[2, 0]);
        }
        else if (tempCombineAwardDataGrid.combineAwardGrid.indexY == 1)
        {
            autoCombineAwardPathGrids.Add(grids[0, 0]);
            autoCombineAwardPathGrids.Add(grids[0, 1]);
            autoCombineAwardPathGrids.Add(grids[1, 1]);
            autoCombineAwardPathGrids.Add(grids[2, 1]);
        }
        else if (tempCombineAwardDataGrid.combineAwardGrid.indexY == 2)
        {
            autoCombineAwardPathGrids.Add(grids[0, 0]);
            autoCombineAwardPathGrids.Add(grids[0, 1]);
            autoCombineAwardPathGrids.Add(grids[0, 2]);
            autoCombineAwardPathGrids.Add(grids[1, 2]);
            autoCombineAwardPathGrids.Add(grids[2, 2]);
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// A click replays the award's reveal and shows a prompt, but only once the opening reveal is
    /// finished, while the award is unpaid and not already animating, and only on a grid that has
    /// its list of enemy grids.
    /// </summary>
    private void OnClickItem_ShowPrompt(GridItem gridItem)
    {
        if (isCanClickShow_CombineAwardAnm)
        {
            if (gridItem.needClearGrids != null && gridItem.needClearGrids.Count > 0 && gridItem.isShowAnm == false && gridItem.hasGridAward)
            {
                StartCoroutine(IE_CombineAwardAnm(gridItem.needClearGrids, gridItem));


                // indexX 3 selects the prompt that refers to the monsters on the left; any other
                // award grid gets the prompt about the monsters below.
                string str = gridItem.gridData.indexX == 3 ? "消灭左侧全部怪物自动获得该奖励！" : "消灭下面全部怪物自动获得该奖励！";

                MonoSingleton<AssetManager>.Instance.Open<UIPrompt>(str);
            }
        }
    }

    /// <summary>
    /// Handles a drop onto one monster. It is refused while a fight runs, and with at most one path
    /// entry the target must be CanGo.
    /// </summary>
    private void OnDragItemEndAttack(GridItem gridItem)
    {
        Debug.Log(gridItem.gridData.gridState.ToString() + "," + "X=" + gridItem.gridData.indexX + ",Y=" + gridItem.gridData.indexY);
        if (currentAtkGrid != null)
        {
            MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("正在战斗，不能进行该操作");

            battleDragHero.dragPkStyle.gameObject.SetActive(false);
            return;
        }
        if (dragEnterGrids.Count <= 1)
        {
            var state = gridItem.gridData.gridState;
            if (state != LevelGridState.CanGo)
            {
                MonoSingleton<AssetManager>.Instance.Open<UIPrompt>("该区域暂时不能到达！");

                battleDragHero.dragPkStyle.gameObject.SetActive(false);
                return;
            }
        }
        else if (dragEnterGrids.Count > 1)
        {
            // A path of two or more grids is attacked from OnDragStartOrEnd, so a drop on a
            // monster does nothing here.
            return;
        }



        // A single-grid drop replaces any pending path before the attack starts.
        ClearDragTargetPathway();


        AttackGrid(gridItem);
    }

    /// <summary>
    /// Takes the first path grid; it is removed after AttackGrid so the rest keep their order for
    /// the following kills.
    /// </summary>
    private void AttackDragPathwayGrid()
    {
        // Only one fight at a time: while one runs, the path waits for its kill.
        if (dragEnterGrids.Count > 0 && currentAtkGrid == null)
        {
            var tempGrid = dragEnterGrids[0];

            AttackGrid(tempGrid);
            dragEnterGrids.Remove(tempGrid);
        }
    }

    /// <summary>
    /// Hides every path marker before emptying the list, so no marker stays visible.
    /// </summary>
    private void ClearDragTargetPathway()
    {
        foreach (var item in dragEnterGrids)
        {
            item.SetActive_promptTargetPathWay(false);
        }
        dragEnterGrids.Clear();
    }

    /// <summary>
    /// Starts a fight. The dragPkStyle marker goes half a unit below the target when hero and
    /// target differ in height by more than 0.2 world units, otherwise half a unit to the left; it
    /// then pulses, the grid lights red and all icon pulses stop. currentAtkGrid is set here and
    /// cleared in OnBattle_KillMonster.
    /// </summary>
    private void AttackGrid(GridItem gridItem)
    {
        //判断上下左右方向
        if (Mathf.Abs(imgPlayerHero.transform.position.y - gridItem.transform.position.y) > 0.2f)
        {
            battleDragHero.dragPkStyle.position = gridItem.transform.position - Vector3.up * 0.5f;
        }
        else
        {
            battleDragHero.dragPkStyle.position = gridItem.transform.position - Vector3.right * 0.5f;
        }

        battleDragHero.dragPkStyle.DOScale(1.1f, 0.3f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        battleDragHero.dragPkStyle.gameObject.SetActive(true);
        gridItem.SetActive_gridRedLight(true);
        foreach (GridItem item in grids)
        {
            item.enemyIcon.transform.DOKill();
            item.enemyIcon.transform.localScale = Vector3.one;
        }

        gridItem.SetActive_promptTargetPathWay(false);

        currentAtkGrid = gridItem;
        currentAtkGridData = currentAtkGrid.gridData;
        //设置攻击的目标数据
        Messenger.Broadcast("Battle_SetAttackGrid", currentAtkGrid.enemyData);
        battleMapLayerData.EnterGrid(gridItem.gridData.indexX, gridItem.gridData.indexY);
        // In the editor runtime mode, the test boss skill ids are cleared at the start of each
        // fight.
        if (GameSettings.Instance.Mode == RuntimeMode.Editor)
        {
            TestSetBossSkills.testSkillIds.Clear();
        }
    }

    /// <summary>
    /// The coroutine starts only when the layer has award data, so isCanClickShow_CombineAwardAnm
    /// stays as it was otherwise.
    /// </summary>
    private void PlayAllCombineAwardAnm()
    {
        if (battleMapLayerData.combineAwardDataGrids.Count > 0)
        {
            StartCoroutine(IE_PlayAllCombineAwardAnm());
        }
    }

    /// <summary>
    /// Blocks click replays while it runs, waits one second, then for each award collects the grids
    /// whose enemies must die, hides the award and plays its reveal.
    /// </summary>
    private IEnumerator IE_PlayAllCombineAwardAnm()
    {
        isCanClickShow_CombineAwardAnm = false;

        yield return new WaitForSeconds(1f);

        foreach (var item in battleMapLayerData.combineAwardDataGrids)
        {
            var needClearGrids = new List<GridItem>();
            GridItem combineAwardGrid = null;
            foreach (var grid in grids)
            {
                // Enemy grids are matched by reference against the award's enemyGrids list.
                if (item.enemyGrids.Contains(grid.enemyData))
                {
                    needClearGrids.Add(grid);
                }

                if (grid.gridData == item.combineAwardGrid)
                {
                    combineAwardGrid = grid;
                    combineAwardGrid.SetActive_combineAward(false);
                }
            }

            if (combineAwardGrid != null) combineAwardGrid.SetNeedClearGrid(needClearGrids);
            // Yielding the nested enumerator makes Unity finish each award's animation before the
            // next one starts.
            yield return IE_CombineAwardAnm(needClearGrids, combineAwardGrid);
        }
        yield return null;
        isCanClickShow_CombineAwardAnm = true;
    }

    /// <summary>
    /// False until the opening reveal of all awards ends; OnClickItem_ShowPrompt ignores clicks
    /// until then.
    /// </summary>
    private bool isCanClickShow_CombineAwardAnm = false;

    /// <summary>
    /// Timing: with three enemy grids, the lights fade in one per 0.2 seconds, the award pops in,
    /// and after another 0.2 seconds the lights switch off one per 0.2 seconds, about 1.4 seconds
    /// in total. isShowAnm is true for the whole run.
    /// </summary>
    private IEnumerator IE_CombineAwardAnm(List<GridItem> gridItems, GridItem combineAwardGrid)
    {
        var wait = new WaitForSeconds(.2f);
        combineAwardGrid.isShowAnm = true;
        for (int i = 0; i < gridItems.Count; i++)
        {
            var item = gridItems[i];
            item.gridLight.color = colorZero;
            item.gridLight.gameObject.SetActive(true);
            item.gridLight.DOColor(Color.white, .2f);
            yield return wait;
        }


        combineAwardGrid.SetActive_combineAward(true);
        yield return wait;

        for (int i = 0; i < gridItems.Count; i++)
        {
            var item = gridItems[i];
            yield return wait;
            item.gridLight.gameObject.SetActive(false);
        }

        combineAwardGrid.gridLight.gameObject.SetActive(false);
        combineAwardGrid.isShowAnm = false;
        yield return null;
    }

    /// <summary>
    /// Added to the hero image in Awake; OnEnable and most drag and attack handlers use its
    /// dragPkStyle marker and isStartDrag flag.
    /// </summary>
    private BattleDragHero battleDragHero;
}
