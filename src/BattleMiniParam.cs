/*
 * Shows a role's five battle stats as text. Awake finds the five UIText labels once by fixed child
 * paths, and UpdateShow writes a BaseRoleData's values into them, so UpdateShow only works after
 * Awake has filled the label fields.
 */
using UnityEngine;

public class BattleMiniParam : MonoBehaviour
{
    private UIText textAttribute_Atk;
    private UIText textAttribute_AtkSpeed;
    private UIText textAttribute_Crit;
    private UIText textAttribute_suckBlood;
    private UIText textAttribute_Revive;

    private void Awake()
    {
        InitFind(transform);
    }

    /// <summary>
    /// Each path is relative to the given transform. A renamed or moved child makes Find return
    /// null, and the chained GetComponent call then throws.
    /// </summary>
    private void InitFind(Transform transform)
    {
        textAttribute_Atk = transform.Find("ParentLayout/item/textAttribute_Atk").GetComponent<UIText>();
        textAttribute_AtkSpeed = transform.Find("ParentLayout/item (1)/textAttribute_AtkSpeed").GetComponent<UIText>();
        textAttribute_Crit = transform.Find("ParentLayout/item (2)/textAttribute_Crit").GetComponent<UIText>();
        textAttribute_suckBlood = transform.Find("ParentLayout/item (3)/textAttribute_suckBlood").GetComponent<UIText>();
        textAttribute_Revive = transform.Find("ParentLayout/item (4)/textAttribute_Revive").GetComponent<UIText>();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    public void UpdateShow(BaseRoleData baseRoleData)
    {
        textAttribute_Atk.SetText(baseRoleData.atk.ToString("0.0"));
        textAttribute_AtkSpeed.SetText(baseRoleData.atkSpeed.ToString("0.0"));
        textAttribute_Crit.SetText(baseRoleData.crit.ToString("0.0"));
        textAttribute_suckBlood.SetText(baseRoleData.suckBlood.ToString("0.0"));
        // Revive uses two decimals while the other four use one, so a revive of 0.5 shows as 0.50
        // but an atk of 12.34 shows as 12.3.
        textAttribute_Revive.SetText(baseRoleData.revive.ToString("0.00"));
    }
}
