/*
 * Drives a helper panel with buttons that open feature windows. Start clears every label, scales
 * the panel for the screen, writes the required level on each locked feature, and places the power
 * value. Buttons are told apart by the third '_' field of their GameObject name. Five features
 * pass a level gate; both level checks let reborn characters through. Windows open by passing the
 * feature name to the "afmenu" panel.
 */
using UnityEngine;
using System.Collections.Generic;
using InterMsg;

public class SmallAssistantPanel : MonoBehaviour
{
    #region 变量声明

    /// <summary>
    /// Indices into labelList. ShowLevel uses indices 1 to 5, so labelList needs at least six
    /// entries.
    /// </summary>
    private const int ZhuangBei = 0;
    private const int XunZhang = 1;
    private const int YuanShen = 2;
    private const int DuanZao = 3;
    private const int ZuoQi = 4;
    private const int ChiBang = 5;
    private const int ShenQi = 6;

    public List<UILabel> labelList;
    public GameObject powerPre;
    public UILabel powerLabel;

    public GameObject bgAndContent;

    #endregion

    #region 方法
    void Start()
    {
        Init();
        ShowLevel();
        ShowPower();
    }

    private void Init()
    {
        foreach (UILabel label in labelList)
        {
            label.text = string.Empty;
        }

        AdjustScreen();
    }
    private void AdjustScreen()
    {
        // The base scale follows the UI camera size.
        bgAndContent.transform.localScale = DisplayMap.UICameraSize * Vector3.one;

        // Screens narrower than 16:9 shrink the panel to fit the width. For example, 1024x768
        // gives 768/720×1280 ≈ 1365.3 and a rate of 1024/1365.3 = 0.75.
        if (((float)Screen.width / Screen.height) < (16f / 9f))
        {
            float standerHeight = Screen.height / 720f * 1280f;
            float rate = Screen.width / standerHeight;
            bgAndContent.transform.localScale *= rate;
        }
    }


    private void ShowLevel()
    {
        // Each key must exist in FunctionLevel, or the dictionary lookup throws.
        int xunZhangLevel = DisplayGround.FunctionLevel["勋章"];
        int yuanShenLevel = DisplayGround.FunctionLevel["元神"];
        int duanZaoLevel = DisplayGround.FunctionLevel["锻造"];
        int zuoQiLevel = DisplayGround.FunctionLevel["坐骑"];
        int chiBangLevel = DisplayGround.FunctionLevel["翅膀"];

        HandleLabel(xunZhangLevel, XunZhang);
        HandleLabel(yuanShenLevel, YuanShen);
        HandleLabel(duanZaoLevel, DuanZao);
        HandleLabel(zuoQiLevel, ZuoQi);
        HandleLabel(chiBangLevel, ChiBang);
    }
    private void HandleLabel(int targetLv, int labelIndex)
    {
        // Reborn characters treat every feature as open, so their labels stay empty, matching
        // CheckLevel.
        if (Global.mInterClient.mMainCharacter.mRebornLevel > 0)
        {
            return;
        }
        int playerLevel = Global.mInterClient.mMainCharacter.mLevel;

        // A feature that is already open keeps the empty text set in Init.
        if (playerLevel < targetLv)
        {
            labelList[labelIndex].text = "Lv." + targetLv;
        }

    }

    private void ShowPower()
    {
        string power =  Global.mInterClient.mMainCharacter.mAllce.ToString();
        powerLabel.text = power;
        int offset = -5;
        if (power.Length > 5)
        {
            // The offset moves 7.5 units left for each digit past five, truncated toward zero.
            // Eight digits give -5 - (int)22.5 = -27.
            offset -= (int)((power.Length - 5) * 7.5f);
        }
        // The prefix object and the power label both get the same x.
        Vector3 prePos = powerPre.transform.localPosition;
        prePos.x = offset;
        powerPre.transform.localPosition = prePos;

        prePos = powerLabel.transform.localPosition;
        prePos.x = offset;
        powerLabel.transform.localPosition = prePos;
    }
    public void OnClose()
    {
        Global.OpenCloseSound();
        AFUIManager.GetInstance().Close("smallassistant");
    }

    public void OnButtonClick(GameObject sender)
    {
        Global.OpenCloseSound();
        if (sender != null)
        {
            // A name needs at least three '_' fields, as in "x_y_zhuangbei". Third fields that
            // match no case do nothing.
            if(sender.name.Contains("_") && sender.name.Split(new char[1]{'_'}).Length > 2)
            {
                switch(sender.name.Split(new char[1]{'_'})[2])
                {
                    case "zhuangbei":
                        // The equipment window and the "shenqi" window open without a level check.
                        OpenWindow("装备获取");
                        break;
                    case "xunzhang":
                        if (CheckLevel("勋章"))
                        {
                            OpenWindow("勋章");
                        }
                        break;
                    case "yuanshen":
                        if (CheckLevel("元神"))
                        {
                            OpenWindow("元神");
                        }
                        break;
                    case "duanzao":
                        if (CheckLevel("锻造"))
                        {
                            OpenWindow("锻造");
                        }
                        break;
                    case "zuoqi":
                        if (CheckLevel("坐骑"))
                        {
                            OpenWindow("坐骑");
                        }
                        break;
                    case "chibang":
                        if (CheckLevel("翅膀"))
                        {
                            OpenWindow("翅膀");
                        }
                        break;
                    case "shenqi":
                        OpenWindow("神器");
                        break;

                }
            }
        }
    }
    private bool CheckLevel(string typeName)
    {
        if (Global.mInterClient.mMainCharacter.mRebornLevel > 0)
        {
            return true;
        }
        int playerLevel = Global.mInterClient.mMainCharacter.mLevel;
        int openLevel = DisplayGround.FunctionLevel[typeName];
        if (playerLevel >= openLevel)
        {
            return true;
        }
        // On failure the player is told the opening level, and no window opens.
        Global.Alert(typeName + "功能" + openLevel + "级开启，赶快去升级吧!");
        return false;
    }

    private void OpenWindow(string name)
    {
        // Every window goes through the "afmenu" panel. The first argument is fixed and the
        // feature name is passed third.
        FullShieldWindowMsg msg = new FullShieldWindowMsg("装备获取", null, name);
        AFUIManager.GetInstance().Open("afmenu", msg);
    }
    #endregion
}
