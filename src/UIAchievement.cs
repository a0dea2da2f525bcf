/*
 * Lists achievements with one row per task type. Each row shows the next uncompleted task in that
 * type's chain, found by the last completed task id, or a completed notice when every task of the
 * type is done. Refresh rebuilds all rows from ConfigManager.Tasks and the achievement data stored
 * under PlayerData.allEquips. It also recounts how many rows can be claimed. Claiming a row grants
 * the rewards, records completion, opens the result window, refreshes, broadcasts a red-dot update
 * and saves.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Configs;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;

public class UIAchievement : UIBase
{
    /// <summary>
    /// Static and shared by all instances; reset to zero by Refresh and incremented once per
    /// claimable SetData call.
    /// </summary>
    internal static short canGetAwardCount { get; private set; } //统计可领取成就总数

    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private List<Sprite> typeIconSprites = new List<Sprite>();
    [SerializeField] private Transform itemParent;
    [SerializeField] private Button btnClose;
    [SerializeField] private Sprite defTypeIconSprite;

    int index;
    ItemAry<ItemObject> itemAry;
    bool isCanvasGroupShow;

    /// <summary>
    /// One row of the list; InitFind binds its child widgets, then SetData or SetNoTask fills it.
    /// </summary>
    public class ItemObject : ItemBaseUI
    {
        private UIText text_btnGet;
        private UIText textTaskTitle;
        private UIText textProgressValue;
        private UIText textTaskInfo;
        private Image imgTaskIcon;
        private UIButton btnGet;

        private Transform lightBg;
        private Transform btnGet_redDot;
        private Image imgProgressBar;

        /// <summary>
        /// A single builder shared by every row; each use clears it and converts it at once.
        /// </summary>
        private static StringBuilder stringBuilder = new StringBuilder();

        private UIAchievement uIAchievement;

        private Task taskConfigData;
        private int currentCount;
        private float taskProgress;
        private bool isCanGet;

        public override void InitFind(Transform transform)
        {
            base.InitFind(transform);
            btnGet = transform.Find("btnGet").GetComponent<UIButton>();
            lightBg = transform.Find("lightBg");
            btnGet_redDot = transform.Find("btnGet/redDot");
            text_btnGet = transform.Find("btnGet/text_btnGet").GetComponent<UIText>();
            textTaskTitle = transform.Find("TitleBg/textTaskTitle").GetComponent<UIText>();
            imgProgressBar = transform.Find("progressBg/imgProgressBar").GetComponent<Image>();
            textProgressValue = transform.Find("progressBg/textProgressValue").GetComponent<UIText>();
            textTaskInfo = transform.Find("textTaskInfo").GetComponent<UIText>();
            imgTaskIcon = transform.Find("TitleBg/imgTaskIcon").GetComponent<Image>();
            // Clearing first keeps repeated InitFind calls from stacking click handlers.
            btnGet.onClick.RemoveAllListeners();
            btnGet.onClick.AddListener(OnClick_btnGet);
        }

        void OnClick_btnGet()
        {
            // The claim is re-checked against the progress computed in the last SetData call. The
            // order matters: completion is cached before Refresh so the row advances to the next
            // task in the chain, and saving comes last.
            if (isCanGet)
            {
                PlayerGetAward();
                PlayerData.allEquips.Achievement_CacheCompleteTask(taskConfigData.type, taskConfigData.taskId);
                AssetManager.Instance.Open<UIAchievementGetResult>(taskConfigData);
                if (uIAchievement != null)
                {
                    uIAchievement.Refresh();
                }

                Messenger.Broadcast("Lobby_Update_btnAchievement_RedDot");
                PlayerData.Save(true);
            }
        }

        /// <summary>
        /// Only strictly positive reward fields are granted; zero or negative amounts are skipped.
        /// </summary>
        void PlayerGetAward()
        {
            if (taskConfigData.awardExp > 0)
            {
                PlayerData.exp.Add(taskConfigData.awardExp);
            }

            if (taskConfigData.awardCoin > 0)
            {
                PlayerData.coin.Add(taskConfigData.awardCoin);
            }

            if (taskConfigData.awardDiamond > 0)
            {
                PlayerData.diamond.Add(taskConfigData.awardDiamond);
            }

            if (taskConfigData.awardStone > 0)
            {
                //增加石头
                PlayerData.allItems.AddItem((int)BAG_TYPE.STONE, taskConfigData.awardStone);
            }

            if (taskConfigData.awardEquip > 0)
            {
                PlayerData.allEquips.AddEquip(taskConfigData.awardEquip);
            }
        }


        /// <summary>
        /// Computes progress as a count over a target from the task's params by type, fills the bar
        /// and label, and decides whether the reward can be claimed. A type without a case leaves
        /// progress at 0 and the bar and label as they were.
        /// </summary>
        internal void SetData(Task taskConfig, UIAchievement uIAchievement)
        {
            this.uIAchievement = uIAchievement;
            this.taskConfigData = taskConfig;
            string taskText = ConfigManager.LanguageMag.Get(taskConfig.desc);
            taskProgress = 0;
            currentCount = 0;
            switch (taskConfig.type)
            {
                // Here param1 is the target layer count and param2 the map id; with no record for
                // that map, progress stays 0.
                case 1: //使用英雄通过指定关卡 param 1 等级 param 2 关卡 
                    taskText = string.Format(taskText, taskConfig.param1, taskConfig.param2);

                    int mapID = taskConfig.param2;
                    int lvMax = taskConfig.param1;

                    PlayerData_MapLevel playerData_MapLevel = PlayerData.allMapLevel.GetMap(mapID);
                    if (playerData_MapLevel != null)
                    {
                        currentCount = playerData_MapLevel.succeedMaxLayer;
                        taskProgress = currentCount / (float)lvMax;
                        imgProgressBar.fillAmount = taskProgress;
                        stringBuilder.Clear();
                        stringBuilder.Append("进度：").Append(currentCount).Append("/").Append(lvMax);
                        textProgressValue.SetText(stringBuilder.ToString());
                    }
                    else
                    {
                        imgProgressBar.fillAmount = 0;
                        stringBuilder.Clear();
                        stringBuilder.Append("进度：").Append(0).Append("/").Append(taskConfig.param1);
                        textProgressValue.SetText(stringBuilder.ToString());
                    }

                    break;
                case 2: //通过多少个关卡 param 1 一个大关卡为一个
                    taskText = string.Format(taskText, taskConfig.param1);
                    currentCount = PlayerData.allMapLevel.GetSucceedMapCount();
                    // For example, param1 5 with 3 cleared maps gives 0.6 and "进度：3/5", not yet
                    // claimable. A param1 of 0 gives Infinity for a positive count and NaN for
                    // zero.
                    taskProgress = currentCount / (float)taskConfig.param1;
                    imgProgressBar.fillAmount = taskProgress;
                    stringBuilder.Clear();
                    stringBuilder.Append("进度：").Append(currentCount).Append("/").Append(taskConfig.param1);
                    textProgressValue.SetText(stringBuilder.ToString());
                    break;
                case 3: //拥有多少英雄 param 1
                    taskText = string.Format(taskText, taskConfig.param1);
                    currentCount = PlayerData.allHero.GetMyHeroCount();
                    taskProgress = currentCount / (float)taskConfig.param1;
                    imgProgressBar.fillAmount = taskProgress;
                    stringBuilder.Clear();
                    stringBuilder.Append("进度：").Append(currentCount).Append("/").Append(taskConfig.param1);
                    textProgressValue.SetText(stringBuilder.ToString());
                    break;
                case 4: //到达多少级 param 1	
                    taskText = string.Format(taskText, taskConfig.param1);
                    currentCount = PlayerData.allHero.GetHeroSumLv();
                    taskProgress = currentCount / (float)taskConfig.param1;
                    imgProgressBar.fillAmount = taskProgress;
                    stringBuilder.Clear();
                    stringBuilder.Append("进度：").Append(currentCount).Append("/").Append(taskConfig.param1);
                    textProgressValue.SetText(stringBuilder.ToString());
                    break;
                case 5: //拥有多少件X星以上装备（英雄身上或者装备仓库里都计算） param 1 装备数量 param 2 星数
                    taskText = string.Format(taskText, taskConfig.param1, taskConfig.param2);

                    // Warehouse equipment plus every hero's equipped items, counted by equipCount
                    // when starLv reaches param2. For example, with param2 3 and items of star 2
                    // ×1, 3 ×2 and 5 ×1, the count is 3.
                    List<PlayerData_Equip> allPlayerEquipList = new List<PlayerData_Equip>(PlayerData.allEquips.equips);
                    foreach (PlayerData_Hero playerData_Hero in PlayerData.allHero.heros)
                    {
                        allPlayerEquipList.AddRange(playerData_Hero.heroEquips);
                    }
                    foreach (PlayerData_Equip playerData_Equip in allPlayerEquipList)
                    {
                        if (playerData_Equip.starLv >= taskConfig.param2)
                        {
                            currentCount += playerData_Equip.equipCount;
                        }
                    }

                    taskProgress = currentCount / (float)taskConfig.param1;
                    imgProgressBar.fillAmount = taskProgress;
                    stringBuilder.Clear();
                    stringBuilder.Append("进度：").Append(currentCount).Append("/").Append(taskConfig.param1);
                    textProgressValue.SetText(stringBuilder.ToString());
                    break;
                case 6: //拥有多少次看广告数 param 1 
                    taskText = string.Format(taskText, taskConfig.param1);
                    currentCount = PlayerData.lookAdCount;
                    taskProgress = currentCount / (float)taskConfig.param1;
                    imgProgressBar.fillAmount = taskProgress;
                    stringBuilder.Clear();
                    stringBuilder.Append("进度：").Append(currentCount).Append("/").Append(taskConfig.param1);
                    textProgressValue.SetText(stringBuilder.ToString());
                    break;
            }

            textTaskInfo.SetText(taskText);
            textTaskTitle.SetText(taskConfig.name);

            // Claimable once the count reaches the target; NaN progress compares false and so is
            // never claimable.
            isCanGet = taskProgress >= 1f;
            btnGet.interactable = isCanGet;
            if (isCanGet)
            {
                canGetAwardCount++;
            }

            lightBg.gameObject.SetActive(isCanGet);
            btnGet_redDot.gameObject.SetActive(isCanGet);
            text_btnGet.SetText(isCanGet ? "领取" : "未达成");
            // Re-showing the button and progress area undoes SetNoTask when a reused row gets a
            // task again.
            this.btnGet.gameObject.SetActive(true);
            imgProgressBar.transform.parent.gameObject.SetActive(true);
        }

        /// <summary>
        /// Marks a row whose type has no tasks left: it hides the button, progress area and
        /// highlight and shows the given name as title.
        /// </summary>
        internal void SetNoTask(string taskType)
        {
            lightBg.gameObject.SetActive(false);
            textTaskTitle.SetText(taskType);
            this.btnGet.gameObject.SetActive(false);
            imgProgressBar.transform.parent.gameObject.SetActive(false);
            textTaskInfo.SetText("<color=#B4B4B4>该类型成就已经全部完成！</color>");
        }

        internal void SetIcon(Sprite sprite)
        {
            imgTaskIcon.sprite = sprite;
        }
    }

    /// <summary>
    /// args[0], when present, must be a boxed bool. Without arguments the canvas group is made
    /// invisible and non-interactive, but the rows are still refreshed.
    /// </summary>
    public override void OnShow(params object[] args)
    {
        isCanvasGroupShow = false;
        if (args != null && args.Length > 0)
        {
            isCanvasGroupShow = (bool)args[0];
        }

        SetShow();
        Refresh();
    }

    void SetShow()
    {
        if (this.canvasGroup != null)
        {
            this.canvasGroup.alpha = isCanvasGroupShow ? 1 : 0;
            this.canvasGroup.interactable = isCanvasGroupShow;
            this.canvasGroup.blocksRaycasts = isCanvasGroupShow;
        }
    }

    void Refresh()
    {
        if (itemAry == null)
        {
            itemAry = new ItemAry<ItemObject>(itemParent);
        }

        // Reset before rows are rebuilt, because each claimable SetData adds one.
        canGetAwardCount = 0;
        // One group per distinct task type, in the order types first appear in the config values;
        // the row count follows the group count.
        List<IGrouping<int, Task>> taskTypeIGroup =
            ConfigManager.Tasks.Values.GroupBy(item => item.type).ToList();
        itemAry.UpdateItemCount(taskTypeIGroup.Count);
        // Rows start hidden, so a type whose chain has no matching next task stays invisible.
        itemAry.SetActiveAll(false);
        index = 0;
        cacheNoTaskItems.Clear();
        string noTaskText = ""; //取最后一个任务的名称
        foreach (IGrouping<int, Task> item in taskTypeIGroup)
        {
            int lastTaskID = GetLastTaskID(item.Key);
            int completeTaskCount = PlayerData.allEquips.Achievement_GetCompleteTaskCount(item.Key);
            ItemObject itemObject = itemAry.GetItem(index);
            Task taskConfigData = item.FirstOrDefault(); //取标签类型图标
            if (taskConfigData != null)
            {
                Sprite sprite = GetTaskIconSprite(taskConfigData.type);
                itemObject.SetIcon(sprite);
            }

            noTaskText = "";
            foreach (Task taskConfig in item)
            {
                // While some tasks of the type remain, each task whose preTaskId equals the last
                // completed id is passed to SetData in turn, so the last match in group order is
                // what the row shows.
                if (completeTaskCount < item.Count())
                {
                    if (taskConfig.preTaskId == lastTaskID)
                    {
                        itemObject.SetData(taskConfig, this);
                        itemObject.SetActive(true);
                    }
                }
                else
                {
                    // When every task of the type is complete, this ends holding the last task's
                    // name in group order.
                    noTaskText = taskConfig.name;
                }
            }

            if (completeTaskCount >= item.Count())
            {
                itemObject.SetNoTask(noTaskText);
                itemObject.SetActive(true);
                // Completed rows are collected so SortItem can move them to the end of the list.
                cacheNoTaskItems.Add(itemObject);
            }

            index++;
        }
    }

    /// <summary>
    /// Type 1 maps to index 0, so type 3 uses typeIconSprites[2]; types below 1 or beyond the list
    /// use the default sprite.
    /// </summary>
    Sprite GetTaskIconSprite(int type)
    {
        if (type >= 1 && type <= typeIconSprites.Count)
        {
            int index = type - 1;
            return typeIconSprites[index];
        }

        return defTypeIconSprite;
    }

    /// <summary>
    /// Moving each completed row to last sibling keeps rows that still have tasks first in the
    /// layout.
    /// </summary>
    void SortItem()
    {
        if (cacheNoTaskItems.Count > 0)
        {
            foreach (ItemObject itemObject in cacheNoTaskItems)
            {
                itemObject.transform.SetAsLastSibling();
            }
        }
    }

    List<ItemObject> cacheNoTaskItems = new List<ItemObject>();

    int GetLastTaskID(int taskType)
    {
        return PlayerData.allEquips.Achievement_GetLastTaskID(taskType);
    }

    void Start()
    {
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(OnClick_btnClose);
    }

    void OnClick_btnClose()
    {
        AssetManager.Instance.Close<UIAchievement>();
    }

    /// <summary>
    /// Records ten successful ad views and rebuilds the rows so the ad-count task reflects them.
    /// </summary>
    void Test_AddLookAd()
    {
        for (int i = 0; i < 10; i++)
        {
            PlayerData.CacheLookAdSucceedNum();
        }

        Refresh();
    }
}
