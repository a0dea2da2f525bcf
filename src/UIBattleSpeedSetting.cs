/*
 * Lets the player pick a battle speed from the speeds array, where picking a speed sets
 * Time.timeScale and broadcasts the new value. Each SpeedItem decides in SetData whether it is
 * still locked; the item at index 1 unlocks through map 1 progress, and the others unlock by
 * watching a rewarded ad. After an unlock the item calls back into the panel, which runs Refresh
 * again. Refresh also runs on enable and on each new layer, and game over sets the first speed
 * toggle back on.
 */
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;

public class UIBattleSpeedSetting : MonoBehaviour {
    [Space(8)]
    [SerializeField]
    private UIButton btnClose;
    [SerializeField]
    private UIButton btnOk;
    [SerializeField]
    private float[] speeds= new float[] { 1,2,3,4 };
    [SerializeField]
    Transform speedItemParent;

    ItemAry<SpeedItem> itemAry_SpeedItem;

    /// <summary>
    /// One speed option: a toggle that selects the speed and an unlock button that shows while the
    /// option is locked.
    /// </summary>
    public class SpeedItem : ItemBaseUI {
        

        UIText textSpeed;
        Button btnUnlock;
        Toggle toggle;
        public float speed { get; private set; }
         int index;
        public Action<SpeedItem, bool> onSelectItem;
        public Action<SpeedItem> onClickItem_Unlock;

        public override void InitFind(Transform transform) {
            base.InitFind(transform);
            textSpeed = transform.Find("textSpeed").GetComponent<UIText>();
            btnUnlock = transform.Find("btnUnlock").GetComponent<Button>();
            toggle = transform.GetComponent<Toggle>();
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(OnTog);
            btnUnlock.onClick.RemoveAllListeners();
            btnUnlock.onClick.AddListener(OnClick_btnUnlock);
        }

     

        /// <summary>
        /// Index 1 cannot be unlocked by an ad; it only shows a prompt naming its progress
        /// condition.
        /// </summary>
        private void OnClick_btnUnlock() {
            if (index == 1) {

                MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>
                    (new object[] { $"加速x2 功能将在通过第三层以后开启！" });

                return;
            }


            // The prompt calls back with the player's choice, and it is closed whether or not an
            // ad is opened.
            Action<bool> action = (isOpenAd) => {
                if (isOpenAd) {
                    OpenLookAd("解锁战斗加速", 1, "");
                }
                MonoSingleton<AssetManager>.Instance.Close<UIPromptAD>();


            };

            MonoSingleton<AssetManager>.Instance.Open
                   <UIPromptAD>(new object[] { $"观看广告可以今天解锁该加速，\n是否解锁？", action });
        }
        /// <summary>
        /// Starts a rewarded ad through the ad manager and shows a prompt if the ad fails to load
        /// or to play.
        /// </summary>
        void OpenLookAd(string rewardName, int rewardCount, string extraData = "") {
            Action<GroMoreNativeData> errorAction = (ret) => {

                MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>(new object[] { $"加载广告失败：\n" + ret.Message });


            };

            Action<GroMoreNativeData> loadOkAction = (ret) => {
            };
            Action<GroMoreNativeData> playFailAction = (ret) => {
                MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>(new object[] { $"播放广告失败：\n" + ret.Message });

            };
            Action<GroMoreNativeData> playOkAction = (ret) => {
            };
            // On reward the unlock is recorded for this index before the owner is notified, so the
            // Refresh that follows already reads the new count. Setting the toggle on applies the
            // speed at once through OnTog.
            Action<GroMoreNativeData> onRewardAction = (ret) => {
                PlayerData.CacheLookAdSucceedNum();
                btnUnlock.gameObject.SetActive(false);

                toggle.isOn = true;
                PlayerData.battleAD.AddLookSpeedAd(index);
                onClickItem_Unlock?.Invoke(this);

            };

            GroMoreManager.Instance.RewardLoadAndPlay(rewardName, rewardCount, extraData)
               .OnLoadFail(errorAction)
               .OnLoadSuccess(loadOkAction)
               .OnPlayFail(playFailAction)
               .OnPlaySuccess(playOkAction)
               .OnReward(onRewardAction);
        }
        /// <summary>
        /// 开关
        /// </summary>
        /// <param name="isOpen"></param>
        private void OnTog(bool isOpen) {
            // Only the turn-on is passed on, so the speed changes when an option is chosen and not
            // when another one is switched off.
            if (isOpen) {
                onSelectItem?.Invoke(this, isOpen);
            }
        }

        /// <summary>
        /// Stores the speed and index and shows the unlock button when the option needs an ad,
        /// which is when the index is above 0 and its ad count is 0 or less.
        /// </summary>
        internal void SetData(float speed, int index) {
            this.speed = speed;
            this.index = index;

            var battleSpeed_AdCounts = PlayerData.battleAD.battleSpeed_AdCounts;
            bool isNeedLook = index > 0 && (battleSpeed_AdCounts[index] <= 0);
            //特定操作
            if (index == 1) {
                // For index 1 the map 1 progress replaces the stored ad count: one success or a
                // best layer of 3 or more unlocks it and writes 1, otherwise 0.
                var map = PlayerData.allMapLevel.GetMap(1);
                if (map != null) {

                    //完成三层开锁一次
                    isNeedLook = (map.succeedLevelCount > 0 || map.succeedMaxLayer >= 3);
                    isNeedLook = !isNeedLook;
                    battleSpeed_AdCounts[index] = isNeedLook ? 0 : 1;

                    // For example, no successes and a best layer of exactly 3 unlock it and show
                    // the congratulation prompt; a best layer of 4 unlocks it with no prompt. The
                    // prompt shows on each SetData call while that exact state holds.
                    if (!isNeedLook && map.succeedLevelCount <= 0 
                        && map.succeedMaxLayer == 3) {
                        MonoSingleton<AssetManager>.Instance.Open<UIPromptConfirm>
                            (new object[] { $"恭喜解锁速度x2\n"+
                            $"点选右侧的速度x2 \n 可以开启加速!" });
                    }

                }
            }


            btnUnlock.gameObject.SetActive(isNeedLook);
            textSpeed.SetText($"速度 x {this.speed}");
        }

        internal void SetToggleIsOn(bool isOn) {
            // Changes the shown state only, with no event, so Time.timeScale is left as it is.
            toggle.SetIsOnWithoutNotify(isOn);
        }
    }

    /// <summary>
    /// Rebuilds the visible options from the current ad counts, which are read after
    /// battleAD.Init() is called.
    /// </summary>
    private void Refresh() {
        PlayerData.battleAD.Init();

        itemAry_SpeedItem.SetActiveAll( false );
        for (int i = 0; (i < itemAry_SpeedItem.items.Count) 
            && (i < speeds.Length); i++) { 
            var item =  itemAry_SpeedItem.GetItem(i);

            var speed = speeds[i];

            item.SetData(speed, i);
            item.SetActive(true);

            item.onSelectItem =  OnSelectItem;
            item.onClickItem_Unlock = OnClickItem_Unlock;

            // Stops after the first option still locked, so later speeds stay hidden: counts of 1
            // and 0 for the first two show x1 and x2 and hide the rest.
            if (PlayerData.battleAD.battleSpeed_AdCounts[i] <= 0) {
                break;
            }


        }

        //【修复首次没有选中的问题】
        if (BattleDataManager.Instance.hasInitSpeedUI==false) { 
            itemAry_SpeedItem.GetItem(0).SetToggleIsOn(true);
            BattleDataManager.Instance.hasInitSpeedUI = true;
        }
    }

    private void OnClickItem_Unlock(SpeedItem speedItem) {
        Refresh();
    }

    private void OnSelectItem(SpeedItem speedItem, bool isSelect) {
        if (isSelect) {
           // Time.timeScale is global, so this speeds up or slows everything that runs on scaled
           // time.
           Time.timeScale = speedItem.speed;
            Messenger.Broadcast<float>("Battle_OnChangeTimeScale",
                speedItem.speed);
        }
    }

    private void InitFind(Transform transform) {
        // The guard keeps the item list and the button listeners from being created twice.
        if (this.itemAry_SpeedItem != null) {
            return;
        }

        this.itemAry_SpeedItem = new ItemAry<SpeedItem>(this.speedItemParent);

        btnOk.onClick.AddListener(OnClick_btnOk);
        btnClose.onClick.AddListener(OnClick_btnOk);
    }

    private void OnClick_btnOk() {
    }

    private void Awake() {
        InitFind(this.transform);
    }
    // Start is called before the first frame update
    void Start() {

    }

    private void OnEnable() {
        Refresh();

        Messenger.AddListener("Battle_GameOver",
            OnBattle_GameOver);
        Messenger.AddListener("Battle_OnEnterNewLayer_UseAttributePromotionLevelSkill",
           OnEnterNewLayer);
    }

    private void OnDisable() {
        Messenger.RemoveListener("Battle_GameOver",
            OnBattle_GameOver);

        Messenger.RemoveListener("Battle_OnEnterNewLayer_UseAttributePromotionLevelSkill",
            OnEnterNewLayer);
    }

    private void OnEnterNewLayer() {
        Refresh();
    }

    private void OnBattle_GameOver() {
        // Marks the first option as on without raising its event, so Time.timeScale is left
        // unchanged here.
        itemAry_SpeedItem.GetItem(0).SetToggleIsOn(true);
    }
} /* UIBattleSpeedSetting : MonoBehaviour */
