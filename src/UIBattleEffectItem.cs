/*
 * Each time it is enabled, effectObj is shown only when UIBattleEffectMask.hasUI is false.
 */
using UnityEngine;
public class UIBattleEffectItem : MonoBehaviour
{
    public GameObject effectObj;
    void OnEnable()
    {
        effectObj.gameObject.SetActive(!UIBattleEffectMask.hasUI);
    }

    void OnDisable()
    {
    }

}
