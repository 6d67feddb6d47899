/*
 * Shows the string passed at open time and closes the "equiptipspanel" window through AFUIManager
 * 30 seconds later.
 */
using InterMsg;
using UnityEngine;

public class EquipTips : AFEngine.AFUI
{
    public UILabel EquipTipLabel;
    // Use this for initialization
    public override void AFUIInit(object param)
    {
        ShowEquipTips(param);
    }

    public void ShowEquipTips(object msg)
    {
        string param = (string)msg;
        EquipTipLabel.text = param;
        Invoke("CloseShowEquipTips", 30);
    }

    public void CloseShowEquipTips()
    {
        AFUIManager.GetInstance().Close("equiptipspanel");
    }
}
