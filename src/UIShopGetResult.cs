/*
 * Popup that shows one shop claim's result from a UIShop.ShopResultData passed as the first OnShow
 * argument. OnShow looks up its child objects once, then Refresh shows only the panel for the
 * result type, the multiplier label when above 1, and either the drawn equipment slots or a sound.
 * The light and content panel scale up from zero over anmTime, and IE_ShowEquipsAnm grows each
 * equipment slot in turn, equipShowWaitTime apart.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using JalleLix;
using JalleLix.UI;

public class UIShopGetResult : UIBase
{
    UIText textDiamond;
    UIText textCoin;
    UIText textExp;
    UIButton btnOk;
    Transform imgLight;
    Transform assetUI;
    UIText textTitle;
    Transform equipSlotParent;
    UIText textAwardMultiplyingPower;

    ItemAry<EquipSlot> itemArySlots;
    [SerializeField]
    float anmTime = 0.3f;
    [SerializeField]
    float equipShowWaitTime = 0.3f;
    UIShop.ShopResultData shopResultData;
    public override void OnShow(params object[] args)
    {
        this.InitFind(this.transform);

        // With no argument Refresh is skipped and earlier data, if any, stays on screen.
        if (args != null && args.Length > 0)
        {
            shopResultData = args[0] as UIShop.ShopResultData;
            Refresh();
        }
        imgLight.localScale = Vector3.zero;
        assetUI.localScale = Vector3.zero;
        imgLight.DOScale(Vector3.one, this.anmTime);
        assetUI.DOScale(Vector3.one, this.anmTime);
    }

    private void Refresh()
    {
        textDiamond.transform.parent.gameObject.SetActive(shopResultData.resultType == UIShop.ShopResultType.diamond);
        textCoin.transform.parent.gameObject.SetActive(shopResultData.resultType == UIShop.ShopResultType.gold);
        textExp.transform.parent.gameObject.SetActive(shopResultData.resultType == UIShop.ShopResultType.exp);
        this.equipSlotParent.gameObject.SetActive(shopResultData.resultType == UIShop.ShopResultType.equips);


        // Pop animation from 0 to 1.3 in 0.3 s, then back to 1; OnDisable kills it if the popup
        // closes mid-tween.
        if (shopResultData.awardMultiplyingPower > 1)
        {
            textAwardMultiplyingPower.SetText(string.Format("奖励已x{0}倍", shopResultData.awardMultiplyingPower));
            textAwardMultiplyingPower.enabled = true;
            textAwardMultiplyingPower.transform.localScale = Vector3.zero;

            textAwardMultiplyingPower.transform.DOScale(Vector3.one * 1.3f, 0.3f).OnComplete(() =>
            {
                textAwardMultiplyingPower.transform.DOScale(Vector3.one, 0.3f);
            });
        }
        else
        {
            textAwardMultiplyingPower.enabled = false;
        }
        // All three labels are set, but only the panel activated above is visible.
        textExp.SetText(shopResultData.last_exp.ToString());
        textCoin.SetText(shopResultData.last_gold.ToString());
        textDiamond.SetText(shopResultData.last_diamond.ToString());

        if (shopResultData.resultType == UIShop.ShopResultType.equips)
        {
            // Every slot is hidden first so slots left over from a larger earlier result stay
            // hidden; only the drawn ids are then filled and shown.
            itemArySlots.SetActiveAll(false);
            for (int i = 0; i < shopResultData.listRandomEquipIds.Count; i++)
            {
                int equipId = shopResultData.listRandomEquipIds[i];
                var slot = itemArySlots.GetItem(i);
                // Display-only record with count 1; the equipment itself was already added to the
                // player by GetAwardEquips.
                PlayerData_Equip playerData_Equip = new PlayerData_Equip();
                playerData_Equip.equipID = equipId;
                playerData_Equip.equipCount = 1;
                slot.UpdateEquipUI(playerData_Equip, null, (x) => 
                {
                    AssetManager.Instance.Open<UIEquipInfo>(playerData_Equip, UIEquipInfo.ShowMode.GameOverEquip);
                });
                // Starts at zero so IE_ShowEquipsAnm can grow it in.
                slot.transform.localScale = Vector3.zero;
                slot.gameObject.SetActive(true);
            }
        }
        else
        {
            MonoSingleton<SoundManager>.Instance.PlaySound("chengJiuJiangLi");
        }

        StartCoroutine(IE_ShowEquipsAnm());
    }

    private void OnDisable()
    {
        textAwardMultiplyingPower.transform.DOKill();
    }

    private IEnumerator IE_ShowEquipsAnm()
    {
        WaitForSeconds waitForSeconds = new WaitForSeconds(this.equipShowWaitTime);
        // Bounded by both the id count and the slot count; with no equipment the loop does
        // nothing.
        for (int i = 0; i < shopResultData.listRandomEquipIds.Count && i<itemArySlots.items.Count; i++)
        {
            itemArySlots.items[i].transform.DOScale(Vector3.one, this.equipShowWaitTime);
            MonoSingleton<SoundManager>.Instance.PlaySound("chengJiuJiangLi");
            yield return waitForSeconds;
        }

        yield return null;
    }

    private void InitFind(Transform transform)
    {
        // A set btnOk means the lookup has already run.
        if(btnOk != null)
        {
            return;
        }
        textDiamond = transform.Find("bg/AssetUI/diamondBg/textDiamond").GetComponent<UIText>();
        textCoin = transform.Find("bg/AssetUI/coinBg/textCoin").GetComponent<UIText>();
        textExp = transform.Find("bg/AssetUI/expBg/textExp").GetComponent<UIText>();
        btnOk = transform.Find("bg/btnOk").GetComponent<UIButton>();
        imgLight = transform.Find("bg/imgLight");
        assetUI = transform.Find("bg/AssetUI");
        textTitle = transform.Find("bg/textTitle").GetComponent<UIText>();
        equipSlotParent = transform.Find("bg/AssetUI/equipSlotParent").GetComponent<Transform>();
        textAwardMultiplyingPower = transform.Find("bg/textAwardMultiplyingPower").GetComponent<UIText>();

        itemArySlots = new ItemAry<EquipSlot>(equipSlotParent);


        btnOk.onClick.RemoveAllListeners();
        btnOk.onClick.AddListener(this.OnClick_btnOk);
    }

    private void OnClick_btnOk()
    {
        AssetManager.Instance.Close<UIShopGetResult>();
    }

    private void Start()
    {
    }
}
