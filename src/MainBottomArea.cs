/*
 * Drives the lobby's bottom button bar. Each button first closes the center panels and then opens
 * its own panel under UIMain's centerViewParent. Separately, the achievement button's red dot
 * follows UIAchievement.canGetAwardCount. Awake looks up the buttons by child path and Start wires
 * their click handlers. OnEnable and OnDisable subscribe and unsubscribe the red-dot refresh
 * message, so the dot only updates while the bar is active.
 */
using JalleLix.UI;
using UnityEngine;
using static Lobby;

public class MainBottomArea : MonoBehaviour
{
    private UIButton btnCampsite;
    private UIButton btnEquip;
    private UIButton btnBattle;
    private UIButton btnHero;
    private UIButton btnAchievement;
    private Transform btnAchievement_redDot;
    /// <summary>
    /// Awake runs before OnEnable and Start, so the lookups exist before the red dot is touched and
    /// before click listeners are added.
    /// </summary>
    void Awake()
    {
        InitFind(transform);
    }

    // Use this for initialization
    void Start()
    {
        UIEventAdd();
    }

    private void OnEnable()
    {
        // The refresh below reads UIAchievement.canGetAwardCount, so UIAchievement is opened with
        // false before that first refresh; after that, the dot updates on each
        // 'Lobby_Update_btnAchievement_RedDot' message.
        AssetManager.Instance.Open<UIAchievement>(false);
        Lobby_Update_btnAchievement_RedDot();
        Messenger.AddListener("Lobby_Update_btnAchievement_RedDot", Lobby_Update_btnAchievement_RedDot);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("Lobby_Update_btnAchievement_RedDot", Lobby_Update_btnAchievement_RedDot);
    }

    private void Lobby_Update_btnAchievement_RedDot()
    {
        // The dot is shown for any positive count, e.g. 2 shows it and 0 hides it.
        btnAchievement_redDot.gameObject.SetActive(UIAchievement.canGetAwardCount>0);
    }

    void UIEventAdd()
    {
        btnCampsite.onClick.AddListener(OnClick_btnCampsite);
        btnAchievement.onClick.AddListener(OnClick_btnAchievement);
        btnHero.onClick.AddListener(OnClick_btnHero);
        btnEquip.onClick.AddListener(OnClick_btnEquip);
        btnBattle.onClick.AddListener(OnClick_btnBattle);
    }

    void InitFind(Transform transform)
    {
        // btnEquip doubles as the 'already looked up' flag: once it is set, the whole lookup is
        // skipped, so a second call changes nothing.
        if (this.btnEquip != null)
        {
            return;
        }
        this.btnCampsite = transform.Find("bottom/btnCampsite").GetComponent<UIButton>();
        this.btnEquip = transform.Find("bottom/btnEquip").GetComponent<UIButton>();
        this.btnBattle = transform.Find("bottom/btnBattle").GetComponent<UIButton>();
        this.btnHero = transform.Find("bottom/btnHero").GetComponent<UIButton>();
        this.btnAchievement = transform.Find("bottom/btnAchievement").GetComponent<UIButton>();
        // The red dot is a child of the achievement button. It is kept as a Transform so its
        // GameObject can be toggled.
        btnAchievement_redDot = transform.Find("bottom/btnAchievement/redDot");
    }

    void OnClick_btnCampsite()
    {
        // Closing every center panel first makes the campsite panel replace whatever center panel
        // was open.
        OnClick_btnBattle();
        AssetManager.Instance.Open<UICampsite>();

        var uiCampsite = AssetManager.Instance.GetUI<UICampsite>();
        var uimain = AssetManager.Instance.GetUI<UIMain>();
        // Reparenting is skipped if either UI is not found. SetParent with false keeps the panel's
        // local layout under the center parent, and the scale reset makes it fit that space.
        if (uiCampsite != null && uimain != null)
        {
            uiCampsite.transform.SetParent(uimain.centerViewParent, false);
            uiCampsite.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// 成就
    /// </summary>
    void OnClick_btnAchievement()
    {
        OnClick_btnBattle();
        AssetManager.Instance.Open<UIAchievement>(true);

        var uiAchievement = AssetManager.Instance.GetUI<UIAchievement>();
        var uimain = AssetManager.Instance.GetUI<UIMain>();
        if (uiAchievement != null && uimain != null)
        {
            uiAchievement.transform.SetParent(uimain.centerViewParent, false);
            uiAchievement.transform.localScale = Vector3.one;
        }
    }

    void OnClick_btnHero()
    {
        OnClick_btnBattle();
        AssetManager.Instance.Open<UIHeroSelect>();

        var uiHeroSelect = AssetManager.Instance.GetUI<UIHeroSelect>();
        var uimain = AssetManager.Instance.GetUI<UIMain>();
        if (uiHeroSelect != null && uimain != null)
        {
            uiHeroSelect.transform.SetParent(uimain.centerViewParent, false);
            uiHeroSelect.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// 背包界面
    /// </summary>
    void OnClick_btnEquip()
    {
        OnClick_btnBattle();

        // UIEquipList reads equipInfoShowMode in OnShow, so these statics must be set before Open.
        // Intensify-only mode hides the list's close button and bottom bar.
        UIEquipInfo.onClickEvent = null;
        UIEquipList.equipInfoShowMode = UIEquipInfo.ShowMode.EquipIntensifyOnly;
        // The argument 0 reaches UIEquipList.OnShow as the equip type. Type 0 means no type
        // filter, so loose items are listed as well.
        MonoSingleton<AssetManager>.Instance.Open<UIEquipList>(0);
        var uiequip = AssetManager.Instance.GetUI<UIEquipList>();
        var uimain = AssetManager.Instance.GetUI<UIMain>();

        if (uiequip != null && uimain != null)
        {
            uiequip.transform.SetParent(uimain.centerViewParent, false);
            uiequip.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Closes every panel the other buttons open, plus UIShop. The battle button itself opens
    /// nothing, leaving the center area empty.
    /// </summary>
    void OnClick_btnBattle()
    {
        AssetManager.Instance.Close<UIEquipList>();
        AssetManager.Instance.Close<UIShop>();
        AssetManager.Instance.Close<UIHeroSelect>();
        AssetManager.Instance.Close<UICampsite>();
        AssetManager.Instance.Close<UIAchievement>();
    }
}
