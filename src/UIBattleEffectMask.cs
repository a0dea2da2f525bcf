/*
 * Sets the static hasUI flag at the end of the frame in which this mask is enabled, and clears it
 * on disable. UIBattleEffectItem reads the flag when it is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UIBattleEffectMask : MonoBehaviour
{
    internal static bool hasUI { get; private set; }
    private WaitForEndOfFrame waitForEndOfFrame;

    private void Awake()
    {
        waitForEndOfFrame = new WaitForEndOfFrame();
    }
    void Start()
    {

    }

    private void OnEnable()
    {
        StartCoroutine(SetState());
    }

    IEnumerator SetState()
    {
        yield return waitForEndOfFrame;
        hasUI = true;
    }
    void OnDisable()
    {
        hasUI = false;
    }
}
