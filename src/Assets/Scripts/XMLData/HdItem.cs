/*
 * Fills one row of a task list with its name, progress, liveness reward and link, and marks it
 * finished or level-locked. SetData records the required level. Goto passes mLinkText to
 * XmlDataParse.ParseLinkText only when the character meets that level or has been reborn at least
 * once; otherwise it shows an alert.
 */
using UnityEngine;
using System;

public class HdItem : MonoBehaviour
{
    /// <summary>
    /// 任务名字标签
    /// </summary>
    public UILabel mTaskNameLab;
    public UILabel mJinduLab;
    //任务已完成标识
    public GameObject mFinishFlagButton;
    //活跃
    public UILabel mLivenessLab;
    /// <summary>
    /// 任务完成标示
    /// </summary>
    public bool mFinishFlag;
    /// <summary>
    /// 该任务的触发事件，一般需要构造#GotoMsg消息
    /// </summary>
    public string mLinkText = string.Empty;
	
	public XmlDataParse _xmlDataParse;
    public UISprite mButton;
    //任务等级
    public UILabel mTaskLevelLab;
    private int level;

    void Start()
    {
        // Finds the parser on the object named Game; Goto does nothing while it is missing.
        _xmlDataParse = GameObject.Find("Game").GetComponent<XmlDataParse>();
    }
    void Update()
    {

    }

    public void SetData(string task_name, string task_level, string task_process, string liveness, string link_text, bool finish_flag)
    {
        level = 0;
        float leftSpace = 0;

        //任务等级添加
        Int32.TryParse(task_level, out level);
        // A level that fails to parse stays 0, so no requirement is shown or enforced; any rebirth
        // above 0 also ignores the requirement.
        if (Global.mInterClient.mMainCharacter.mLevel < level && Global.mInterClient.mMainCharacter.mRebornLevel == 0)
        {
            mTaskLevelLab.gameObject.SetActive(true);
            mTaskLevelLab.text = "(" + task_level + "级)";
        }

        if (mTaskLevelLab.gameObject.activeSelf)
        {
            // The 100-unit shift is added to the label's current position, so each call with the
            // level label visible moves the name further right.
            leftSpace = 100;
        }
        //任务名字左对齐一致
        mTaskNameLab.transform.localPosition = new Vector3(mTaskNameLab.transform.localPosition.x + leftSpace, mTaskNameLab.transform.localPosition.y, mTaskNameLab.transform.localPosition.z);

        mTaskNameLab.text = task_name;
        mJinduLab.text = task_process;
        mLivenessLab.text = liveness;
        mLinkText = link_text;
        mFinishFlag = finish_flag;
        // Links containing local_denglu hide the action button, and SetData never shows it again.
        if (link_text.Contains("local_denglu"))
        {
            mButton.gameObject.SetActive(false);
        }

        if (finish_flag)
        {
            mFinishFlagButton.SetActive(true);
        }
        else
        {
            mFinishFlagButton.SetActive(false);
        }
    }
    //添加等级限制
    void Goto()
    {
        if (Global.mInterClient.mMainCharacter.mLevel >= level || Global.mInterClient.mMainCharacter.mRebornLevel > 0)
        {
            if (_xmlDataParse != null)
            {
                _xmlDataParse.ParseLinkText(mLinkText, string.Empty, false, 0, false);
            }
        }
        else
        {
            Global.Alert("您的等级不足，无法参与。");
        }
    }
}
