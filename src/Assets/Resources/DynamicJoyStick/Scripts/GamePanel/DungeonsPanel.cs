/*
 * Builds an NPC dungeon-entry panel from one tagged message and sends button presses back to the
 * NPC as talk commands. AFUIInit uses getBeginText to consume the message in a fixed order: name
 * and image, description with optional recommended item ids, reward ids, count text, tips text,
 * then button blocks until the rest begins with "?_". ShowButton fills up to five buttons, lays
 * them out and records which one carries a "guide" flag for Start to highlight. Button 5 has a
 * cooldown kept in the static mSaveSecond, so a countdown with under 30 s left resumes when the
 * panel reopens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using AFEngine;

public class DungeonsPanel : AFUI
{

    public GameObject mButton1;
    public UILabel mButton1Text;
    public GameObject mButton2;
    public UILabel mButton2Text;
    public GameObject mButton3;
    public GameObject mButton4;
    public UILabel mButton4Text;
    public GameObject mButton5;
    public UILabel mButton5Text;
    public UILabel mButton5Tips;
    /// <summary>
    /// Absolute end of button 5's cooldown in whole UTC seconds; it is shared by all instances, so
    /// it outlives the panel.
    /// </summary>
    static long mSaveSecond = 0;
    /// <summary>
    /// Seconds left in the running countdown; it ends at -1 when the countdown finishes.
    /// </summary>
    int mCutingSecond = 0;

    public UILabel mNpcName;
    public UILabel mDungeonsInfo;
    public UILabel mDungeonsCountInfo;
    public UILabel mDungeonsTipsInfo;
    public UITexture mImage;
    public GameObject mHalfAlpha;

    public RewardItem mDungeonsItem;
    public Transform mRecommendTransform;
    public Transform mRewardTransform;

    List<int> mRecommendItemIdList;
    List<int> mRewardItemIdList;

    /// <summary>
    /// 0 means no guide; otherwise it holds the number of the button flagged "guide".
    /// </summary>
    int mGuidePosition = 0;

    /// <summary>
    /// Static, so every instance sees the last NPC id set.
    /// </summary>
    static int mNpcId;
    bool isCutingTime = false;

    /// <summary>
    /// One parsed button block: name, talk command, slot type 1–5, and an optional guide flag and
    /// two parameters.
    /// </summary>
    class DungeonsButton
    {
        public string mButtonName;
        public string mFunctionName;
        public int mButtonType;
        public string mGuideStr;
        public string param1;
        public string param2;
    }

    string mButton1TalkContent;
    string mButton2TalkContent;
    string mButton3TalkContent;
    string mButton4TalkContent;
    string mButton5TalkContent;

    string mButton5Param1;
    string mButton5Param2;

    public override void AFUIInit(object param = null)
    {
        Dictionary<object, object> windowparam = (Dictionary<object, object>)param;
        // srcid arrives as a boxed uint; unboxing it straight to int would throw, hence the two
        // casts.
        mNpcId = (int)(uint)windowparam["srcid"];
        string content = (string)windowparam["msg"];

        // e.g. "[panel]Name_pic[/panel]..." yields "Name_pic": the first part goes to the name
        // label and the second names a texture under TaskActivity/.
        string nameAndImage = getBeginText(ref content, "[/panel]");
        string[] nameAndImageStrs = nameAndImage.Split(new char[]{'_'}, StringSplitOptions.RemoveEmptyEntries);
        mNpcName.text = nameAndImageStrs[0];
        mImage.mainTexture = Global.TextAssetToTexture("TaskActivity/" + nameAndImageStrs[1]);
        mImage.MakePixelPerfect();

        string dungeonsInfoStr = getBeginText(ref content, "[/text]");
        // The description may end in "[item]ids[/item]"; the text before the marker is shown and
        // the ids become recommended items.
        if (dungeonsInfoStr.Contains("[item]"))
        {
            string dungeonsInfo = splitTo2(ref dungeonsInfoStr, "[item]");
            mDungeonsInfo.text = dungeonsInfo;
            string recommendItem = getBeginText(ref dungeonsInfoStr, "[/item]");
            mRecommendItemIdList = getItemIds(recommendItem);
            ShowDungeonsInfo();
        }
        else 
        {
            string dungeonsInfo = dungeonsInfoStr;
            mDungeonsInfo.text = dungeonsInfo;
        }

        string rewardStr = getBeginText(ref content, "[/item]");
        mRewardItemIdList = getItemIds(rewardStr);
        ShowRewards();

        string dungeonsCountInfo = getBeginText(ref content, "[/text]");
        mDungeonsCountInfo.text = dungeonsCountInfo;
        // Empty count text (an empty string or a single space) also hides mHalfAlpha.
        if (dungeonsCountInfo.Equals(string.Empty) || dungeonsCountInfo.Equals(" "))
        {
            mHalfAlpha.SetActive(false);
        }

            string dungeonsTipsInfo = getBeginText(ref content, "[/text]");
            mDungeonsTipsInfo.text = dungeonsTipsInfo;

            List<DungeonsButton> buttonList = getButtonList(ref content);
            ShowButton(buttonList);


    }

    /// <summary>
    /// Relies on AFUIInit having set mGuidePosition before Start runs.
    /// </summary>
    void Start()
    {
        if (mGuidePosition != 0)
        {
            LoadGuide();
        }
    }

    /// <summary>
    /// Hiding or closing the panel removes its guide arrow.
    /// </summary>
    void OnDisable()
    {
        CloseGuide();
    }


    void OnDestroy()
    {
        if (mCutingSecond > 0)
        {
            // Ticks / 10,000,000 gives whole seconds; e.g. closing with 12 s left sets mSaveSecond
            // to now + 12, so a reopened panel can resume the countdown.
            long totalSecond = System.DateTime.Now.ToUniversalTime().Ticks/10000000;
            mSaveSecond = totalSecond + mCutingSecond;
        }
    }

    /// <summary>
    /// Cuts one tagged block from the front of msg and returns its inner text; msg must begin with
    /// an opening tag one character shorter than target. For "[text]abc[/text]rest" and "[/text]":
    /// i = 9 and ret = "[text]abc[/text]"; dropping 6 leading and 7 trailing characters leaves
    /// "abc", and msg becomes "rest".
    /// </summary>
    string getBeginText(ref string msg,string target)
    {
        int i = msg.IndexOf(target);
        string ret = msg.Substring(0, i + target.Length);
        ret = ret.Substring(target.Length - 1);
        ret = ret.Substring(0, ret.Length - target.Length);
        msg = msg.Substring(i + target.Length);
        return ret;
    }

    /// <summary>
    /// Returns the text before target and leaves msg starting at target, so the next getBeginText
    /// sees the opening tag.
    /// </summary>
    string splitTo2(ref string msg, string target)
    {
        int i = msg.IndexOf(target);
        string ret = msg.Substring(0, i);
        msg = msg.Substring(i);
        return ret;
    }

    List<int> getItemIds(string msg)
    {
        List<int> retList = new List<int>();
        // Empty entries are skipped, so "1,,2," gives [1, 2]; a non-numeric id throws in
        // int.Parse.
        string[] itemIds = msg.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string id in itemIds)
        {
            retList.Add(int.Parse(id));
        }
        return retList;
    }

    List<DungeonsButton> getButtonList(ref string msg)
    {
        List<DungeonsButton> retList = new List<DungeonsButton>();
        // Button blocks are read until the remainder starts with "?_", so the message must carry
        // that part after the last button.
        while (!msg.StartsWith("?_"))
        {
            string dungeonsButtonStr = getBeginText(ref msg, "[/button]");
            DungeonsButton mDungeonsButton = getButton(dungeonsButtonStr);
            retList.Add(mDungeonsButton);
        }
        return retList;
    }

    DungeonsButton getButton(string buttonStr)
    {
        // Fields are '_'-separated as name_command_type[_guide[_param1[_param2]]]; empty fields
        // are dropped, so leaving one empty shifts the later ones down.
        string[] tempStr = buttonStr.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
        DungeonsButton mDungeonsButton = new DungeonsButton();
        mDungeonsButton.mButtonName = tempStr[0];
        mDungeonsButton.mFunctionName = tempStr[1];
        mDungeonsButton.mButtonType = int.Parse(tempStr[2]);

        if (tempStr.Length >= 4)
        {
            mDungeonsButton.mGuideStr = tempStr[3];
        }
        if (tempStr.Length >= 5)
        {
            mDungeonsButton.param1 = tempStr[4];
        }
        if (tempStr.Length >= 6)
        {
            mDungeonsButton.param2 = tempStr[5];
        }
        return mDungeonsButton;
    }

    void ShowDungeonsInfo()
    {
        for (int i = 0; i < mRecommendItemIdList.Count; i++)
        {
            RewardItem item = Instantiate(mDungeonsItem) as RewardItem;
            item.gameObject.transform.parent = mRecommendTransform;
            // Recommended items sit 54 units apart at 0.4 scale.
            item.gameObject.transform.localPosition = new Vector3(54 * i, 0, 0);
            item.gameObject.transform.localScale = new Vector3(0.4f, 0.4f, 1);

            int typeId = mRecommendItemIdList[i];
            item.AutoSetData(typeId, "0");
        }
    }

    void ShowRewards()
    {
        for (int i = 0; i < mRewardItemIdList.Count; i++)
        {
            RewardItem item = Instantiate(mDungeonsItem) as RewardItem;
            item.gameObject.transform.parent = mRewardTransform;
            // Spacing and scale shrink as the count grows: up to 4 items use 95 at 0.7, 5 use 81
            // at 0.6, 6 use 67 and 7 use 57 at 0.5, and more use 48 at 0.4; e.g. 5 items span x =
            // 0 to 324.
            if (mRewardItemIdList.Count <= 4)
            {
                item.gameObject.transform.localPosition = new Vector3(95 * i, 0, 0);
                item.gameObject.transform.localScale = new Vector3(0.7f, 0.7f, 1);
            }
            else if (mRewardItemIdList.Count == 5)
            {
                item.gameObject.transform.localPosition = new Vector3(81 * i, 0, 0);
                item.gameObject.transform.localScale = new Vector3(0.6f, 0.6f, 1);
            }
            else if (mRewardItemIdList.Count == 6)
            {
                item.gameObject.transform.localPosition = new Vector3(67 * i, 0, 0);
                item.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            }
            else if (mRewardItemIdList.Count == 7)
            {
                item.gameObject.transform.localPosition = new Vector3(57 * i, 0, 0);
                item.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            }
            else
            {
                item.gameObject.transform.localPosition = new Vector3(48 * i, 0, 0);
                item.gameObject.transform.localScale = new Vector3(0.4f, 0.4f, 1);
            }
            int typeId = mRewardItemIdList[i];
            item.AutoSetData(typeId, "0");
        }
    }

    /// <summary>
    /// The layout depends on how many counted buttons there are, and type 3 is not counted. With
    /// three, either button 4 sits to the right of buttons 1 and 2, or button 5 sits to the left of
    /// them.
    /// </summary>
    void AdjustButtonPosition(int btnCount)
    {
        switch (btnCount)
        {
            case 1:
                TransformUtil.SetX(mButton1.transform,129);
                break;
            case 2:
                TransformUtil.SetX(mButton1.transform,34);
                break;
            case 3:
                if (mButton4.activeSelf)
                {
                    TransformUtil.SetX(mButton1.transform, -5);
                    TransformUtil.SetX(mButton2.transform, 141);
                    TransformUtil.SetXY( mButton4.transform, 288,-164);
                }
                else if (mButton5.activeSelf)
                {
                    TransformUtil.SetXY(mButton5.transform, -5,-156);
                    TransformUtil.SetX(mButton1.transform, 282);
                    TransformUtil.SetX(mButton2.transform, 141);
                }
                break;
        }
    }

    void ShowButton(List<DungeonsButton> mButtonList)
    {
        int btnCount = 0;
        // Button 1 is not activated here, unlike the others; a later block of the same type
        // overwrites an earlier one.
        foreach (DungeonsButton mButton in mButtonList)
        {
            switch (mButton.mButtonType)
            {

                case 1:
                    btnCount++; 
                    mButton1Text.text = mButton.mButtonName;
                    mButton1TalkContent = mButton.mFunctionName;
                    if (mButton.mGuideStr != null && mButton.mGuideStr.Equals("guide"))
                    {
                        mGuidePosition = 1;
                    }
                    break;
                case 2:
                    btnCount++;
                    mButton2.SetActive(true);
                    mButton2Text.text = mButton.mButtonName;
                    mButton2TalkContent = mButton.mFunctionName;
                    if (mButton.mGuideStr != null && mButton.mGuideStr.Equals("guide"))
                    {
                        mGuidePosition = 2;
                    }
                    break;
                case 3:
                    mButton3.SetActive(true);
                    mButton3TalkContent = mButton.mFunctionName;
                    break;
                case 4:
                    btnCount++;
                    mButton4.SetActive(true);
                    mButton4Text.text = mButton.mButtonName;
                    mButton4TalkContent = mButton.mFunctionName;
                    if (mButton.mGuideStr != null && mButton.mGuideStr.Equals("guide"))
                    {
                        mGuidePosition = 4;
                    }
                    break;
                case 5:
                    btnCount++;
                    mButton5.SetActive(true);
                    mButton5Text.text = mButton.mButtonName;
                    mButton5TalkContent = mButton.mFunctionName;
                    mButton5Tips.gameObject.SetActive(false);
                    mButton5Param1 = mButton.param1;
                    mButton5Param2 = mButton.param2;

                   // Remaining cooldown from a previous panel; only a value of 1–29 s resumes, and
                   // anything else leaves no countdown.
                   long curSecond = System.DateTime.Now.ToUniversalTime().Ticks/10000000;
                   long useSecond = mSaveSecond - curSecond;
                    if(0 <useSecond && useSecond < 30)
                    {
                        // If DelayCutTime exits early on the level check, mCutingSecond keeps this
                        // value and OnDestroy saves a fresh end time from it.
                        mCutingSecond = (int)useSecond;
                        StartCoroutine(DelayCutTime(mCutingSecond));
                    }
                    if (mButton.mGuideStr != null && mButton.mGuideStr.Equals("guide"))
                    {
                        mGuidePosition = 5;
                    }
                    break;
            }
        }
        AdjustButtonPosition(btnCount);
    }

    /// <summary>
    /// Counts button 5's tip down once per second, e.g. 3 shows 3, 2, 1, 0 and then hides, leaving
    /// mCutingSecond at -1. While it runs, isCutingTime prevents OnButton5Click from starting a
    /// second countdown.
    /// </summary>
    IEnumerator DelayCutTime(int second)
    {
		if(Global.mInterClient == null || Global.mInterClient.mMainCharacter == null)
		{
			yield break;	
		}
        // Characters below the level in param2 with no rebirth get no countdown; a non-numeric
        // param2 throws.
        if(Global.mInterClient.mMainCharacter.mLevel < int.Parse(mButton5Param2) && Global.mInterClient.mMainCharacter.mRebornLevel == 0)
        {
            yield break;
        }
        isCutingTime = true;
        mCutingSecond = second;
        mButton5Tips.gameObject.SetActive(true);
        while (true)
        {
            mButton5Tips.text = "[00ff00]" + mCutingSecond + "秒后可再次招募[-]";
            mCutingSecond--;
            if (mCutingSecond == -1)
            {
                mButton5Tips.gameObject.SetActive(false);
                break;
            }
            yield return new WaitForSeconds(1);
        }
        isCutingTime = false;
    }

    public void Close()
    {
        Global.OpenCloseSound();
        AFUIManager.GetInstance().Close("dungeonspanel");
    }

    public void OnButton1Click()
    {
        Global.mInterClient.NpcTalk(mNpcId, mButton1TalkContent);
        // Buttons 1 and 2 close the panel after sending; buttons 3, 4 and 5 leave it open.
        AFUIManager.GetInstance().Close("dungeonspanel");
    }

    public void OnButton2Click()
    {
        Global.mInterClient.NpcTalk(mNpcId, mButton2TalkContent);
        AFUIManager.GetInstance().Close("dungeonspanel");
    }

    public void OnButton3Click()
    {
        Global.mInterClient.NpcTalk(mNpcId, mButton3TalkContent);
    }

    public void OnButton4Click()
    {
        Global.mInterClient.NpcTalk(mNpcId, mButton4TalkContent);
    }

    public void OnButton5Click()
    {
        // A press starts a param1-second countdown unless one is already running; the talk is sent
        // either way.
        if (isCutingTime == false)
        {
            StartCoroutine(DelayCutTime(int.Parse(mButton5Param1)));
        }
        Global.mInterClient.NpcTalk(mNpcId, mButton5TalkContent);
    }

    //引导步骤相关
    bool mHasGuide = false;

    void LoadGuide()
    {
        mHasGuide = true;
        // Instantiates the GuideTips prefab when no GuideTip instance exists yet.
        if (GuideTip.Instance == null)
        {
            InitGuide();
        }

        if (mGuidePosition == 1)
        {
            // Points the guide at the flagged button, passing this object and the name of the
            // matching click handler.
            GuideTip.Instance.ShowGuide(mButton1.transform, "yuan", 200, 200, 2, gameObject, "OnButton1Click", null, "点击选择", 14, 0, false);
        }
        else if (mGuidePosition == 2)
        {
            GuideTip.Instance.ShowGuide(mButton2.transform, "yuan", 200, 200, 2, gameObject, "OnButton2Click", null, "点击选择", 14, 0, false);
        }
        else if (mGuidePosition == 4)
        {
            GuideTip.Instance.ShowGuide(mButton4.transform, "yuan", 200, 200, 2, gameObject, "OnButton4Click", null, "点击选择", 14, 0, false);
        }
        else if (mGuidePosition == 5)
        {
            GuideTip.Instance.ShowGuide(mButton5.transform, "yuan", 200, 200, 2, gameObject, "OnButton5Click", null, "点击选择", 14, 0, false);
        }
    }

    void InitGuide()
    {
        //加载箭头
        GameObject obj = Resources.Load("GuideTips/GuideTips", typeof(GameObject)) as GameObject;
        GameObject temp = Instantiate(obj) as GameObject;
        temp.transform.parent = AfWindowMgr.Instance.transform;
        // Scaled by the UI camera's orthographic size.
        TransformUtil.SetScale(temp.transform, UICamera.mainCamera.orthographicSize);
        temp.transform.localPosition = Vector3.zero;
    }

    //关闭箭头指引
    void CloseGuide()
    {
        // Only a panel that showed a guide closes the shared GuideTip.
        if (mHasGuide)
        {
            mHasGuide = false;
            if (GuideTip.Instance != null)
            {
                GuideTip.Instance.CloseGuide(false);
            }
        }
    }

}
