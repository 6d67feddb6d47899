/*
 * Guild-creation dialog: init stores the calling object and sends a request through IconTalk.
 * While the dialog is enabled, an event listener fills two reward slots from the reply. Sure
 * checks the name and notice and hands both to the caller as "CompleteCreat"; Cancel sends
 * "CancelCreat".
 */
using UnityEngine;
using System.Collections.Generic;

public class CreatGuild : MonoBehaviour {
    public UILabel NameInput;
    public UILabel NoteInput;

    GameObject mtarget = null;
    public RewardItem itemLeft;
    public RewardItem itemRight;

    public void init(GameObject target)
    {
        mtarget = target;
        Global.mInterClient.IconTalk("guild", "", "100");
    }
    void OnEnable()
    {
        AFEngine.MsgDispatch.AddListener(13314, OnNpcTalkWindow);
    }

    void OnDisable()
    {
        AFEngine.MsgDispatch.RemoveListener(13314, OnNpcTalkWindow);
    }
    //NPC菜单
    void OnNpcTalkWindow(object param)
    {
        Dictionary<object, object> tParam = param as Dictionary<object, object>;
        int windowid = (int)tParam["windowid"];
        string msg = (string)tParam["msg"];
        // Only the text before the first '?' is kept, so "1001_5_1002_3?x" becomes
        // "1001_5_1002_3".
        msg = msg.Split(new char[] { '?' }, System.StringSplitOptions.RemoveEmptyEntries)[0];
        if (windowid == 73)
        {
            // Window 73 expects four '_' fields: type ID and count for the left reward, then for
            // the right.
            string[] jiangliArray = msg.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
            HandleTypeId(jiangliArray[0], jiangliArray[1], itemLeft);
            HandleTypeId(jiangliArray[2], jiangliArray[3], itemRight);
        }
    }
    void HandleTypeId(string typeIdStr,string numberStr,RewardItem item)
    {
        int _nTypeId = int.Parse(typeIdStr);
        item.AutoSetData(_nTypeId, numberStr);
    }

    public void Sure()
    {
        PlaySound();
        int length = CharNum(NameInput.text);
        // CharNum counts characters below 128 as 1 and all others as 2, so 14 allows 7 wide
        // characters or 14 ASCII ones.
        if (length > 14)
        {
            Global.Alert("公会名限7字以内,请重新输入");
            NameInput.text = "公会名限7个字以内";
            return;
        }

        if (NameInput.text.Contains("_") 
            || NameInput.text.Contains("#") 
            || NameInput.text.Contains("##")
            || NameInput.text.Contains(":")
            || NameInput.text.Contains("?"))
        {
            Global.Alert("含有'_、#、##、:、?'等非法字符,无法创建!");
            return;
        }
        if (CharNum(NoteInput.text) > 126)
        {
            Global.Alert("公告限63字以内,请重新输入");
            return;
        }
        List<string> cgr = new List<string>();
        cgr.Add(NameInput.text);
        cgr.Add(NoteInput.text);
        mtarget.SendMessage("CompleteCreat",cgr);
    }
    public void Cancel()
    {
        PlaySound();
        mtarget.SendMessage("CancelCreat");
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
    public int CharNum(string CString)
    {
        int lenth = 0;
        for (int i = 0; i < CString.Length; i++)
        {
            // For example, "ab公会" counts 1 + 1 + 2 + 2 = 6.
            if (System.Convert.ToInt32(System.Convert.ToChar(CString.Substring(i, 1))) < System.Convert.ToInt32(System.Convert.ToChar(128)))
            {
                lenth = lenth + 1;
            }
            else
            {
                lenth = lenth + 2;
            }
        }
        return lenth;
    }
}
