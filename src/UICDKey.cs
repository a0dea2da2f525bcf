/*
 * Redeems a typed code: the text is matched without regard to case against every Cdkey in the
 * config. For a match not yet used, the code is recorded as used, its exp, coin, diamond,
 * equipment and stone rewards are granted, the award panel opens, and player data is saved. An
 * empty input, an unknown code or a code already used only shows a prompt.
 */
using Configs;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using JalleLix.UI;

public class UICDKey : UIBase {
    [SerializeField]
    private Button btnCloseBg;
    [SerializeField]
    private InputField inputField_CDKey;
    [SerializeField]
    private Button btnConfirm;
    [SerializeField]
    private Button btnJoinQQGroup;


    string current_CDKey;



    public override void OnShow(params object[] args) {
        // The input is emptied each time the panel is shown, so an earlier code never remains in
        // the field.
        ClearInputKey();
    }

    private void ClearInputKey() {
        if (inputField_CDKey != null) {
            inputField_CDKey.text = "";
        }
    }

    private void Start() {
        // Listeners are added once, in Start, rather than in OnShow, which can run many times.
        AddUIEvent();

    }

    private void AddUIEvent() {
        btnCloseBg.onClick.AddListener(OnClick_btnCloseBg);
        btnConfirm.onClick.AddListener(OnClick_btnConfirm);

        btnJoinQQGroup.onClick.AddListener(OnClick_btnJoinQQGroup);
    }

    private void OnClick_btnJoinQQGroup() {
        // Opens the contact link stored in the game settings.
        Application.OpenURL(ScriptableSingleton<GameSettings>.Instance.gm_contactInfo_urlStr);
    }

    private void OnClick_btnConfirm() {
        current_CDKey = inputField_CDKey.text;
        if (string.IsNullOrEmpty(current_CDKey)) {
            MonoSingleton<AssetManager>.Instance.Open<UIPrompt>(new object[] { "请先输入兑换码" });
            return;
        }
        foreach (var item in ConfigManager.Cdkeys) {
            // Matching ignores case, so "abc" redeems a code configured as "ABC"; the first match
            // ends the search.
            if (string.Equals(current_CDKey, item.Value.cdkey,StringComparison.OrdinalIgnoreCase)) {
                GetCDKey_Award(item.Value);

                return;
            }
        }

        MonoSingleton<AssetManager>.Instance.Open<UIPrompt>(new object[] { "<color=red>该兑换码不存在！</color>" });

    }

    private void GetCDKey_Award(Cdkey cdkey) {
        if (PlayerData.allEquips.IsUsedCDKey(cdkey.cdkey)) {
           
            MonoSingleton<AssetManager>.Instance.Open<UIPrompt>(new object[] { "该兑换码已经使用过了~" });
            return;
        }
        // The code is recorded as used before any reward is granted; a second try then stops at
        // the check above.
        PlayerData.allEquips.UseCDKey(cdkey.cdkey);

        PlayerData.exp.Add(cdkey.awardExp, true);
        PlayerData.coin.Add(cdkey.awardCoin, true);
        PlayerData.diamond.Add(cdkey.awardDiamond, true);


        if (cdkey.awardEquip != null && cdkey.awardEquip.Length != 0) {
            foreach (var equipId in cdkey.awardEquip) {
                // Each listed equipment id is added once, so a repeated id grants that equipment
                // twice.
                PlayerData.allEquips.AddEquip(equipId, 0, 0);
            }
        }
        if (cdkey.awardStone > 0) {
            PlayerData.allItems.AddItem(1, cdkey.awardStone);
        }


        MonoSingleton<AssetManager>.Instance.Open<UICDKeyAward>(new object[] { cdkey });
        // Saving happens after every grant, so the used code and its rewards are stored together.
        Saveable<PlayerData>.Save(true);
        ClearInputKey();
    }

    private void OnClick_btnCloseBg() {
        MonoSingleton<AssetManager>.Instance.Close<UICDKey>();
    }
} /* UICDKey : UIBase */
