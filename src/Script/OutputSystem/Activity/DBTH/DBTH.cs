/*
 * Shows the single-recharge reward list. Start requests the list with "dblb"; the reply for the
 * enDaBiao window comes back through IconTalk. Talk ID 100 rebuilds every row through
 * SetRightPanel, and talk ID 1 updates one matching row through RefreshDate. The listener lives
 * only while the object is enabled, through OnEnable and OnDisable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DBTH : MonoBehaviour
{
    public Transform DragPanel;
    public GameObject DragPrefab;
    public UIScrollBar mScrollBar;
    // 每行数据对象
    public List<DBTHObj> AllDrags = new List<DBTHObj>();

    void OnEnable()
    {
        MsgDispatch.AddListener((int)enMsgType.NpcTalkWindow, IconTalk);
    }

    void OnDisable()
    {
        MsgDispatch.RemoveListener((int)enMsgType.NpcTalkWindow, IconTalk);
    }

    void Start()
    {
        Global.mInterClient.IconTalk("dblb", string.Empty, "100");
        // A fixed bar size, set before any rows exist.
        mScrollBar.barSize = 0.1371428f;
        mScrollBar.Velvovan_IsChange = true;
    }

    void IconTalk(object param)
    {
        Dictionary<object, object> I = (Dictionary<object, object>)param;
        if ((int)I["windowid"] == (int)enNpcTalkStyle.enDaBiao)
        {
            int talkID = (int)I["talkid"];
            switch (talkID)
            {
                case 100:
                    SetRightPanel((string)I["msg"]);
                    break;
                case 1:
                    RefreshDate((string)I["msg"]);
                    break;
            }
        }
    }

    void SetRightPanel(string msg)
    {
        // Replies without '?' are ignored. Otherwise the part before '?' holds ';'-separated rows,
        // and the old rows are destroyed first.
        if (msg.Contains("?"))
        {
            msg = msg.Split('?')[0];
            ClearParam();
            string[] strArray = msg.Split(';');
            
            for(int i = 0; i < strArray.Length; i ++)
            {
                if (!string.IsNullOrEmpty(strArray[i]))
                {
                    GameObject obj = GameObject.Instantiate(DragPrefab) as GameObject;
                    obj.transform.parent = DragPanel;
                    obj.transform.localScale = Vector3.one;
                    // Rows sit 130 units apart by index, and skipped empty entries still leave
                    // their gap.
                    obj.transform.localPosition = new Vector3(0, -130 * i);
                    DBTHObj DragObj = obj.GetComponent<DBTHObj>();
                    AllDrags.Add(DragObj);
                    DragObj.SetData(strArray[i]);
                }
            }
            if (AllDrags.Count == 0)
            {
                // Shown when no non-empty rows came back.
                Global.Alert("所有奖励均已领取！");
            }
        }
    }

    void RefreshDate(string msg)
    {
        if(msg.Contains("?"))
        {
            // The part before '?' reads "event_msg_count". Only the first row whose event and
            // message both match is touched, and it updates only when a count is present.
            msg = msg.Split('?')[0];
            string eventa = msg.Split('_')[0];
            string eventmasg = msg.Split('_')[1];

            for (int i = 0; i < AllDrags.Count; i++)
            {
                if (AllDrags[i].ButtonEvent == eventa && AllDrags[i].ButtonMSG == eventmasg)
                {
                    if (msg.Split('_').Length > 2)
                    {
                        int num = 0;
                        int.TryParse(msg.Split('_')[2],out num);
                        AllDrags[i].RefreshButton(num);
                    }
                    break;
                }
            }
        }
    }

    void ClearParam()
    {
        for (int i = 0; i < AllDrags.Count; i++)
        {
            GameObject.Destroy(AllDrags[i].gameObject);
        }
        AllDrags.Clear();
        // Scrolls back to the top for the new list.
        mScrollBar.value = 0f;
    }
}
