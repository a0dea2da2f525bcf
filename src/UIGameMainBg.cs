/*
 * Main screen background window; it needs no data and has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using JalleLix.Tools;

/// <summary>主界面背景</summary>
public class UIGameMainBg : UIBase
{
    public override void OnShow(params object[] args)
    {


    }

    void Start()
    {

    }
}
