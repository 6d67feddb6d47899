/*
 * Shows the result of a one-key action from a message string. Text after '?' is dropped, the part
 * before '#' becomes the count label with '-' removed, and the part after '#' is split on ';' into
 * up to six "name_count" entries. Each entry goes to a ResultObj row at the same index, reusing
 * rows that already exist and creating the rest. The number of visible rows then sets the grid
 * shape and the row scale, and the grid is repositioned 0.1 s later; if no rows are visible, the
 * panel closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class OneKeyResult : MonoBehaviour
{
    public UILabel mYBCount;

    public UIGrid mGrid;
    public Transform ObjTran;
    public GameObject ObjPrefab;

    List<ResultObj> AllObjs = new List<ResultObj>();

    /// <summary>
    /// Example: "-1500#a_2;b_0;c_5;?z" becomes "-1500#a_2;b_0;c_5;" and the label shows "1500". The
    /// last piece is empty and is skipped, and b_0 hides its row, so count = 2. Without a ';' in
    /// the part after '#', no rows are shown or laid out.
    /// </summary>
    public void ShowResuilt(string msg)
    {
        this.gameObject.SetActive(true);

        mYBCount.text = string.Empty;
        HideObjs();
        if (msg.Contains("?"))
        {
            msg = msg.Split('?')[0];
        }
        if (msg.Contains("#"))
        {
            mYBCount.text = msg.Split('#')[0].Replace("-", string.Empty);
            string str2 = msg.Split('#')[1];
            if (str2.Contains(";"))
            {
                string[] strArray = str2.Split(';');
                int count = 0;
                for (int i = 0; i < strArray.Length; i++)
                {
                    if (string.IsNullOrEmpty(strArray[i]))
                    {
                        continue;
                    }
                    // Entries from index 6 on are ignored. Indices match the split array, not the
                    // visible rows, so a hidden row keeps its slot.
                    if (i >= 6)
                    {
                        continue;
                    }
                    if (AllObjs.Count > i)
                    {
                        AllObjs[i].SetParam(strArray[i]);
                        if(AllObjs[i].gameObject.activeSelf)
                            count++;
                    }
                    else
                    {
                        GameObject o = Instantiate(ObjPrefab) as GameObject;
                        o.transform.parent = ObjTran;
                        o.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                        o.transform.localPosition = Vector3.zero;
                        ResultObj obj = o.GetComponent<ResultObj>();
                        obj.SetParam(strArray[i]);
                        AllObjs.Add(obj);
                        if (obj.gameObject.activeSelf)
                            count++;
                    }
                }

                // With maxPerLine 0 the grid has no line limit, so up to three items sit on one
                // line. Otherwise the count is split into ceil(count / 3) per line: 4 and 5 give
                // 2, and 6 gives 2.
                if (count < 4)
                {
                    mGrid.maxPerLine = 0;
                }
                else if (count % 3 == 0)
                {
                    mGrid.maxPerLine = count / 3;
                }
                else
                {
                    mGrid.maxPerLine = count / 3 + 1;
                }

                switch (count)
                {
                    case 0:
                        Close_Click();
                        break;
                    case 1:
                        mGrid.cellHeight = 0;
                        foreach (ResultObj obj in AllObjs)
                        {
                            if (obj != null)
                            {
                                if (obj.gameObject.activeSelf)
                                {
                                   obj.transform.localScale = Vector3.one;
                                }
                            }
                        }
                        break;
                    case 2:
                        mGrid.cellHeight = 80;
                        foreach (ResultObj obj in AllObjs)
                        {
                            if (obj != null)
                            {
                                if (obj.gameObject.activeSelf)
                                {
                                    obj.transform.localScale = new Vector3(0.9f, 0.9f, 1);
                                }
                            }
                        }
                        break;
                    default:
                        mGrid.cellHeight = 55;
                        foreach (ResultObj obj in AllObjs)
                        {
                            if (obj != null)
                            {
                                if (obj.gameObject.activeSelf)
                                {
                                    obj.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                                }
                            }
                        }
                        break;
                }

                // Repositioning is delayed so that it runs after the activations and scale changes
                // made above.
                Invoke("ReGrid",0.1f);
            }
        }
    }

    public void Close_Click()
    {
        mYBCount.text = string.Empty;
        HideObjs();
        this.gameObject.SetActive(false);
    }

    void ReGrid()
    {
        mGrid.Reposition();
    }

    /// <summary>
    /// Resets every row to the origin and deactivates it, so rows left over from an earlier, longer
    /// result stay hidden.
    /// </summary>
    void HideObjs()
    {
        foreach (ResultObj obj in AllObjs)
        {
            if (obj != null)
            {
                obj.transform.localPosition = Vector3.zero;
                obj.gameObject.SetActive(false);
            }
        }
    }


    
    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }
}


public class ResultObj : MonoBehaviour
{
    public UILabel mCount;
    public UILabel mNum;
    /// <summary>
    /// Given "name_count", mCount shows the name and mNum shows "x count". The row is active only
    /// when count parses as a positive integer, so "a_0" or "a_x" hides it. Input without '_'
    /// leaves the row unchanged.
    /// </summary>
    public void SetParam(string msg)
    {
        if (msg.Contains("_"))
        {
            mCount.text = msg.Split('_')[0];
            mNum.text = "x " + msg.Split('_')[1];
            int num = 0;
            int.TryParse(msg.Split('_')[1], out num);
            if (num <= 0)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }
}
