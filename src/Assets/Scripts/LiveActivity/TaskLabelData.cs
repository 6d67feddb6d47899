/*
 * Keeps the main-city task labels filled with descriptions from _xmlDataParse.mTaskMap, and
 * records in CurShowTask which task id each label shows. Init writes a description into one label
 * through InsertData, which reduces the JSON description to display text with ParseXML and
 * ReplaceCLRF. Init then lets SetAnotherLabel fill a second label and can start the first task.
 * ShowNewTask fills empty labels with unshown tasks, and DoingTaskIsOver blanks a finished task's
 * label and reuses it. ParseXML also sets isDoAfterRecieve, which DoTask reads, and the mtexiao
 * effect is kept at the height of a chosen label.
 */
using UnityEngine;
using System.Collections.Generic;
using AFEngine;

public class TaskLabelData : MonoBehaviour {

    //初始化主城任务列表
    public XmlDataParse _xmlDataParse;
    public GameObject mtexiao;
    /// <summary>
    /// Maps a task id to the label showing it, at most one label per id; ClearNowTask drops an
    /// entry by matching label text.
    /// </summary>
    private Dictionary<int, UILabel> CurShowTask = new Dictionary<int, UILabel>();
    /// <summary>
    /// Set by each ParseXML call from the description's doing value; only the exact string true
    /// turns it on.
    /// </summary>
    private bool isDoAfterRecieve;  //任务是否接受后直接执行

	//所关联的任务UILabel列表
    public List<UILabel> tasklabels;

    /// <summary>
    /// Aligns the effect with the first label and shows it only when that label has text;
    /// tasklabels must not be empty.
    /// </summary>
    void ResetEffectPos() {
        EffectPositionControl(tasklabels[0]);
        if (string.IsNullOrEmpty(tasklabels[0].text))
            mtexiao.SetActive(false);
        else
            mtexiao.SetActive(true);
    }

    public void StartToGetTask(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        UILabel label = go.GetComponent<UILabel>();
        if (label == null || string.IsNullOrEmpty(label.text))
        {
            return;
        }
        // The parser receives the label's displayed text, not a task id.
        _xmlDataParse.StartToGetTask(label.text);
        EffectPositionControl(label);
    }

    //左侧提示框的应用,将特效强制放在任务列表的首个任务
    public void EffectPositionControl(UILabel label)
    {
        if (label != null && mtexiao != null)
        {
            mtexiao.transform.position = new Vector3(mtexiao.transform.position.x, label.transform.position.y, mtexiao.transform.position.z);
        }
    }

	public void Init(GameObject leftTaskGo, string taskDesc, int id,  bool autoDoTask = true, int state = 0)
	{
        // An empty description writes nothing and only re-aligns the effect.
        if (taskDesc == string.Empty)
        {
            ResetEffectPos();
            return;
        }
		UILabel tLabel = leftTaskGo.GetComponent<UILabel>();
		if( tLabel !=null)
		{
            InsertData(tLabel, taskDesc, id);
            // 将某条任务显示到左侧列表中
            SetAnotherLabel(tLabel, taskDesc, id);
		}
        // DoTask reads the flag left by this label's parse, because SetAnotherLabel restores it
        // after parsing other descriptions.
        if (autoDoTask)
        {
            DoTask();
           
        }
	}

    void DoTask()
    {
        // Skipped while XmlDataParse.mIsFirstOpenTask is set; otherwise it starts the task on the
        // parser's first task label.
        if (isDoAfterRecieve && !XmlDataParse.mIsFirstOpenTask)
        {
            StartToGetTask(_xmlDataParse.TaskLabels[0].gameObject);
        }
    }

    void ClearNowTask(string temp)
    {
        // Removing inside the foreach works only because the loop breaks right after, before the
        // enumerator advances; only the first label with matching text is dropped.
        foreach (int key in CurShowTask.Keys)
        {
            string text = CurShowTask[key].text;
            if (text.Equals(temp))
            {
                CurShowTask.Remove(key);
                break;
            }
        }
    }

    /// <summary>
    /// 添加一条数据
    /// </summary>
    /// <param name="label">数据的载体</param>
    /// <param name="xml">文描述</param>
    /// <param name="id">任务id</param>
    void InsertData(UILabel label, string xml, int id)
    {
        // Drops the mapping for whatever this label showed before, so a reused label is not listed
        // under two ids.
        if (!string.IsNullOrEmpty(label.text))
        {
            ClearNowTask(label.text);
        }
        string temp = ParseXML(xml);
        temp = ReplaceCLRF(temp);
        //文本赋值
        label.text = temp;
        //加入数据
        if (!CurShowTask.ContainsKey(id))
        {
            // A repeated id is moved to the new label, and the old label's text is left as it was.
            CurShowTask.Add(id, label);
        }
        else
        {
            CurShowTask[id] = label;
        }
    }

    /// <summary>
    /// 插入并更新
    /// </summary>
    /// <param name="clickedlabel">上一个插入的数据对象</param>
    /// <param name="taskdesp"></param>
    /// <param name="taskid"></param>
    void SetAnotherLabel(UILabel clickedlabel, string taskdesp, int taskid)
    {
        // Only the first label other than clickedlabel is examined, because the loop breaks after
        // it in every case.
        foreach (UILabel label in tasklabels)
        {
            if (label != clickedlabel)
            {
                string labelString = label.text;
                labelString = RemoveSNRT(labelString);

                string tpString = ParseXML(taskdesp);
                tpString = ReplaceCLRF(tpString);
                tpString = RemoveSNRT(tpString);

                // Texts are compared with whitespace removed. If that label is empty or shows the
                // same task, it gets the first task in mTaskMap whose id differs from taskid.
                if (string.IsNullOrEmpty(labelString) || labelString.Equals(tpString))
                 {
                    foreach (TaskData td in _xmlDataParse.mTaskMap.Values)
                    {
                        if (td.mTaskID != taskid)
                        {
                            // InsertData parses td.mDesp and would overwrite isDoAfterRecieve, so
                            // the clicked task's value is saved and restored.
                            bool keepDoAfterRecieve = isDoAfterRecieve;
                            InsertData(label, td.mDesp, td.mTaskID);
                            isDoAfterRecieve = keepDoAfterRecieve;
                            break;
                        }
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Replaces only the second newline with ten spaces: three lines a, b and c become a on the
    /// first line and b, ten spaces and c on the second. Later newlines remain, and fewer than two
    /// newlines return the string unchanged.
    /// </summary>
    public string ReplaceCLRF(string str)
    {
        List<int> target = new List<int>();
        for (int i = 0; i < str.Length; i++){
            if (str[i] == '\n')
            {
                target.Add(i);
            }
        }
        if (target.Count < 2)
        {
            //最多只截取两行
            return str;
        }
        int inx = target[1];//第二个换行的字符
        
        str = str.Substring(0,inx) + "          " + str.Substring(inx+1);

        return str;
    }

    /// <summary>
    /// 删除转义字符
    /// </summary>
    /// <param name="temp">传入的文本</param>
    /// <returns>替换后的文本</returns>
    string RemoveSNRT(string temp)//删除字符串中的 SNRT
    {
        // Used only to compare texts, never for display.
        return temp.Replace(" ", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty);
    }

    /// <summary>
    /// Expects JSON with taskdesp holding doing and label, where label is an object with text or an
    /// array whose first element has text. It returns that text, or the input unchanged when keys
    /// are missing.
    /// </summary>
    public string ParseXML(string xml)
    {
        if (!string.IsNullOrEmpty(xml))
        {
            try
            {
                JsonData jsonData = JsonMapper.ToObject(xml);
                if (jsonData != null && LoginController.JsonDataContainsKey(jsonData, "taskdesp"))
                {
                    JsonData doValue = jsonData["taskdesp"];
                    if (doValue != null && LoginController.JsonDataContainsKey(doValue, "doing"))
                    {
                        switch ((string)doValue["doing"])
                        {
                            case "true":
                                isDoAfterRecieve = true;
                                break;
                            default:
                                isDoAfterRecieve = false;
                                break;
                        }
                    }
                    if (doValue != null && LoginController.JsonDataContainsKey(doValue, "label"))
                    {
                        JsonData valueArray = doValue["label"];
                        if (valueArray != null && LoginController.JsonDataContainsKey(valueArray, "text"))
                        {
                            if (valueArray.IsArray)
                            {
                                JsonData value = valueArray[0];
                                xml = (string)value["text"];
                            }
                            else if (valueArray.IsObject)
                            {
                                xml = (string)valueArray["text"];
                            }
                        }
                        
                    }
                }

            }
            catch (System.Exception e)
            {
                // Parse errors are only logged, so a plain-text description passes through as it
                // is.
                Global.AFDebug(e.Message);
            }
        }
        return xml;
    }

    /// <summary>
    /// 显示最新的任务
    /// </summary>
    public void ShowNewTask()
    {
        if (_xmlDataParse != null && _xmlDataParse.mTaskMap != null)
        {
            // Ids are tried in the dictionary's key order; Init adds the chosen id to CurShowTask,
            // so the next empty label skips it.
            List<int> taskIds = new List<int>(_xmlDataParse.mTaskMap.Keys);
            for (int i = 0; i < tasklabels.Count; i++)
            {
                //判断列表
                if (string.IsNullOrEmpty(tasklabels[i].text))
                {
                    //判断任务列表
                    for (int j = 0; j < taskIds.Count; j++)
                    {
                        int id = taskIds[j];
                        //是否显示在左侧任务提示框中
                        bool isShown = false;
                        foreach (int key in CurShowTask.Keys)
                        {
                            if (key == id)
                            {
                                isShown = true;
                                break;
                            }
                        }
                        if (isShown)
                        {
                            continue;
                        }
                        string desp = _xmlDataParse.mTaskMap[id].mDesp;
                        
                        // Init can also fill another label through SetAnotherLabel.
                        Init(tasklabels[i].gameObject, desp, id);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 当前任务是否完成
    /// </summary>
    /// <param name="id">任务id</param>
    public void DoingTaskIsOver(int id)
    {
        UILabel label = null;
        if (CurShowTask != null)
        {
            foreach (int key in CurShowTask.Keys)
            {
                if (key == id)
                {
                    // The finished task's label is blanked and unlinked; an id that is not on
                    // display changes nothing.
                    CurShowTask[key].text = string.Empty;
                    label = CurShowTask[key];
                    CurShowTask.Remove(key);
                    break;
                }
            }
        }
        if (label == null)
        {
            return;
        }

        //任务全部完成，替换任务提示
       if (_xmlDataParse != null && _xmlDataParse.mTaskMap != null)
       {
           foreach (int taskId in _xmlDataParse.mTaskMap.Keys)
           {
               // The freed label gets the first task in mTaskMap that is not shown and has a
               // non-empty description. If none qualifies, the effect is re-aligned to the first
               // label and hidden if that label is empty.
               if (!CurShowTask.ContainsKey(taskId))
               {
                   string desp = _xmlDataParse.mTaskMap[taskId].mDesp;
                   if (!string.IsNullOrEmpty(desp))
                   {
                       Init(label.gameObject, desp, taskId);
                       return;
                   }
               }
           }
       }
       ResetEffectPos();
    }

    //清除任务列表
    public void ClearTask()
    {
        foreach (UILabel label in tasklabels)
        {
            label.text = string.Empty;
        }
        // Clears only the texts and the id map; isDoAfterRecieve keeps its last value.
        CurShowTask.Clear();
    }
}
