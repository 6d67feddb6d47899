/*
 * Drives a twelve-cell lucky-wheel panel that talks to the server over two channels: IconTalk
 * requests answered by NOTIFY_NPCTALKWINDOW messages for window 60, and HTTP calls to the draw
 * endpoints. Start shows a loading indicator and sends talk 100. A talk-id-1 message loads the
 * reward picture, and only when that load finishes does StartOk reveal the panel and fetch both
 * record lists. A draw click sends a signed request; a code-2 reply sets the target cell and
 * starts a phase machine in FixedUpdate that spins the pointer slowly, then fast, then on to the
 * target, then through a slowing turn, after which talk 102 is sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InterMsg;
using ChouJiang;

public class ChouJiangPanel : MonoBehaviour
{
    public GameObject mContent; 
    public UITexture mRewardTexture;
    public UILabel mCountText;
    public UILabel mShareText;
    public UIPanel mRightUpPanel;
    public UILabel mRightUpText;
    public UILabel mRightDownText;
    public GameObject mBtnQueDing;
    public GameObject mShareButton;
    public GameObject mWhite;
    public GameObject mPointer;
    public GameObject mJieGuo;
    public RewardItem mItem;

    public UIScrollBar mRightUpSlider;
    public UIScrollBar mRightDownSlider;

    public List<UISprite> mDengList1;
    public List<UISprite> mDengList2;
    
    ChouJiang.ChouJiangHelper helper = new ChouJiang.ChouJiangHelper();

    int rewardId;
    string rewardName;
    /// <summary>
    /// Number of full turns made at top speed in phase 1.
    /// </summary>
    int RUNNING_COUNT = 2;

    /// <summary>
    /// The lamps alternate while this is true; a code-2 reply turns it off and ShowResult turns it
    /// back on.
    /// </summary>
    bool isDengShan = true;
    /// <summary>
    /// True from the draw click until a reply other than code 2 or the result message (talk id 10);
    /// while it is true, further clicks only show an alert.
    /// </summary>
    bool running;
    float dengTime;

    /// <summary>
    /// 转动时间  
    /// </summary>
    float ttime;
    /// <summary>
    /// 指针在哪个位置  1~12
    /// </summary>
    int nowPosition = 1;
    /// <summary>
    /// 要转到哪个位置
    /// </summary>
    int targetPosition = 1;
    /// <summary>
    /// 灯闪    
    /// </summary>
    bool alpha1 = true;

    /// <summary>
    /// 动作   0: 慢转  1: 快转  2: 减速转动  3:闪烁
    /// </summary>
    int action = 4;
    /// <summary>
    /// 进入action _now   次数
    /// </summary>
    int now = 1;
    /// <summary>
    /// 分享结束要发送的事件
    /// </summary>
    string mShareEvent;
    /// <summary>
    /// 指针实际转动幅度
    /// </summary>
    float nowAngle;
    /// <summary>
    /// 白光是否超过了15度
    /// </summary>
    bool isCross15;

    float mRollGet;
    /// <summary>
    /// RollAllChouJiang advances the upper slider once per 0.02 s of accumulated frame time.
    /// </summary>
    float mRollTime = 0.02f;
    /// <summary>
    /// Starts false and is turned on two seconds after StartOk; pressing the upper text pauses it
    /// and releasing resumes it.
    /// </summary>
    bool canRoll = true;


    /// <summary>
    /// The panel stays hidden behind the loading indicator until StartOk runs after the reward
    /// picture load.
    /// </summary>
    void Start()
    {
        canRoll = false;
        mContent.SetActive(false);
        Global.uiMsgReceive.JiaZai.SetActive(true);

        TalkLua("100");
    }

    /// <summary>
    /// Runs after every reward-picture load attempt, whether or not a texture was made, so a failed
    /// picture still opens the panel.
    /// </summary>
    void StartOk()
    {
        Global.uiMsgReceive.JiaZai.SetActive(false);
        mContent.SetActive(true);

        PHPLoadMyChouJiang();
        PHPLoadAllChouJiang();

        mRightUpSlider.value = 0.1f;
        mRightUpSlider.barSize = 0.16f;
        mRightUpSlider.Velvovan_IsChange = true;

        mRightDownSlider.barSize = 0.32f;
        mRightDownSlider.Velvovan_IsChange = true;

        mWhite.gameObject.SetActive(false);

        StartCoroutine(DelayStartRoll());

        StartCoroutine(DelayLoadAllChouJiang());
    }

    IEnumerator DelayStartRoll()
    {
        yield return new WaitForSeconds(2f);
        canRoll = true;
    }
    


    void Update()
    {
        DengShan();
    }

    /// <summary>
    /// Pointer motion is stepped per physics tick, so each phase covers the same angle per tick
    /// regardless of frame rate.
    /// </summary>
    void FixedUpdate()
    {
        Rotate();

    }



    /// <summary>
    /// The listener only exists while the panel is enabled, so window messages sent while it is
    /// disabled are not handled here.
    /// </summary>
    void OnEnable()
    {
        AFEngine.MsgDispatch.AddListener((int)MSGID.NOTIFY_NPCTALKWINDOW, OnNpcTalkWindow);
    }

    void OnDisable()
    {
        AFEngine.MsgDispatch.RemoveListener((int)MSGID.NOTIFY_NPCTALKWINDOW, OnNpcTalkWindow);
    }

    void OnDestroy()
    {
        // ShowResult can no longer run once the panel is gone, so the same talk 102 is sent here
        // if a draw was still pending or spinning.
        if (running == true)//关闭窗口了  不管怎样都要确定一下下  给予奖品

            TalkLua("102");
    }


    /// <summary>
    /// 旋转
    /// </summary>
    void Rotate()
    {
        // action 4 is the idle state; PHPChouJiangDone sets it to 0, and phase 3 sets it back to
        // 4.
        if (action > 3)
            return;

        ttime += Time.fixedDeltaTime;
        switch (action)
        {
            // The speed factor now/12 ramps from 1/12 up to 1 across the first twelve cells, one
            // full turn.
            case 0://慢转
                //先转一圈    30度        12次
                //不等待
                ttime = 0f;
                if (RotatePointer(now / 12f))
                {
                    now++;
                }
                if (now > 12)
                {
                    now = 1;
                    action = 1;//切换动作
                }
                break;

            // Full speed for RUNNING_COUNT * 12 cells, two turns with the default count.
            case 1://快转
                //先加速转  RUNNING_COUNT 圈    RUNNING_COUNT*12
                ttime = 0f;
                if (RotatePointer(1f))
                {
                    now++;
                }
                if (now > RUNNING_COUNT * 12)
                {
                    now = 1;
                    action = 2;
                }
                break;

            // The check follows the step, so the pointer always moves at least one tick in this
            // phase; now is not changed here and is still 1 on entering phase 3.
            case 2://减速转动到目标位置   1 圈
                ttime = 0f;
                RotatePointer(1f);

                if (nowPosition == targetPosition)
                {
                    action = 3;
                }
                break;

            // The factor (1.1 - now/12)/2 falls from about 0.50 at now=1 to 0.05 at now=12; twelve
            // more cells make one full turn, so the pointer comes to rest on targetPosition again.
            case 3://减速转动当前幅度的一半    6次    闪烁
                ttime = 0f;
                if (RotatePointer((1.1f - now / 12f) / 2f))
                {
                    now++;
                }
                if (now > 12)
                {
                    // Snaps the pointer to the cell's exact angle, dropping any leftover nowAngle.
                    AdjustPointerAngle();
                    StartCoroutine(ShowResult());
                    action = 4;//切换动作
                    now = 1;
                }
                break;
        }
    }

    /// <summary>
    /// 调指针  不要超过自己的位置   nowPosition
    /// </summary>
    void AdjustPointerAngle()
    {
        // Cell n sits at (n-1)*30 degrees about z with the fixed 180-degree y rotation, e.g. cell
        // 4 at 90 degrees.
        float x = 0f;
        float y = 180f;
        float z = (nowPosition - 1) * 30f;

        mPointer.transform.localEulerAngles = new Vector3(x, y, z);
    }

    IEnumerator ShowResult()
    {
        // After a half-second pause both record lists are refreshed, talk 102 is sent and lamp
        // flashing resumes.
        yield return new WaitForSeconds(0.5f);

        //转完了
        PHPLoadMyChouJiang();
        PHPLoadAllChouJiang();

        TalkLua("102");
        isDengShan = true;
    }

    public void Sound()
    {
        Global.OpenCloseSound();
    }

    /// <summary>
    /// All lamps are lit fully before the request, but flashing keeps toggling them until a code-2
    /// reply turns it off.
    /// </summary>
    public void OnChouJiangClick()
    {
        if (running)
        {
            Global.Alert("请等待本次抽奖完成。");
            return;
        }
        running = true;
        foreach (var item in mDengList1)
        {
            item.alpha = 1;
        }
        foreach (var item in mDengList2)
        {
            item.alpha = 1;
        }
        
        PHPChouJiang();
    }

    public void OnHelpClick()
    {
        TalkLua("101");
    }

    public void OnQueDing()
    {
        mJieGuo.SetActive(false);
    }

    public void OnFenxiang()
    {
    }

    public delegate void ShareCallBack(bool successful);
    void shareCallBack(bool successful)
    {
        if (!successful)
        {
            return;
        }
        TalkLua(mShareEvent);
    }

    public void OnRightUpTextPressDown()
    {
        canRoll = false;
    }

    public void OnRightUpTextPressUp()
    {
        canRoll = true;
    }

    #region 分割线1

    /// <summary>
    /// 奖品图   106_num_num/100_分享  103广播
    /// </summary>
    /// <param name="param"></param>
    void OnNpcTalkWindow(object param)
    {
        // Only the text before the first '?' is kept, e.g. "pic_3?x=1" gives "pic_3"; this split
        // happens before the window check, so it runs for every message.
        Dictionary<object, object> dict = (Dictionary<object, object>)param;
        int WindowType = (int)dict["windowid"];
        int TalkID = (int)dict["talkid"];
        string content = (string)dict["msg"];
        content = content.Split(new char[] { '?' }, StringSplitOptions.RemoveEmptyEntries)[0];
        if (WindowType != 60)
        {
            return;
        }
        switch (TalkID)
        {
            case 1://奖品图   次数_次数_分享字段_分享事件
                HandleTalkid_1(content);
                break;
            case 2://抽奖次数
                SetCountText(content);
                break;
            case 3://帮助界面
                PubHelp.Instance.ShowHelp("抽奖规则", content, 99, "Default", 792, 412);
                break;
            case 10://抽奖结果
                ShowJieGuo(content);
                break;
        }
    }

    /// <summary>
    /// 显示  获得图片和两个可抽奖次数
    /// 次数文字   发送分享的事件字段
    /// </summary>
    void HandleTalkid_1(string content)
    {
        // Fields are split on '_' with empty entries removed, so "pic_5_Share_evt" sets picture
        // pic, count 5, the share text and the share event, while "pic_5__evt" moves evt into the
        // share text and sets no event; the share button is only ever turned on here.
        string[] sts = content.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);

        LoadRewardTexture(sts[0]);
        SetCountText(sts[1]);
        if (sts.Length >= 3)
        {
            SetShareText(sts[2]);
        }
        if (sts.Length >= 4)//如果有分享事件就显示分享字  否则分享字为空
        {
            mShareEvent = sts[3];
            SetShareButtonActive(true);
        }
    }

    /// <summary>
    /// 奖品图   1_8__9     图_ 类别1（道具）_id 8_num 9
    /// </summary>
    /// <param name="typeIdStr">1</param>
    /// <param name="numberStr">1_8__9</param>
    void HandleTypeId(string typeIdStr, string numberStr)
    {
        int typeId = int.Parse(typeIdStr);

        mItem.ClearData();
        mItem.AutoSetData(typeId, numberStr);
    }

    /// <summary>
    /// Refreshes the newest-prizes text every 30 seconds for as long as the coroutine runs.
    /// </summary>
    IEnumerator DelayLoadAllChouJiang()
    {
        while (true)
        {
            yield return new WaitForSeconds(30f);
            PHPLoadAllChouJiang();
        }
    }

    #endregion

    #region 转动相关

    /// <summary>
    /// 转动指针  true:已经转完一格
    /// </summary>
    /// <param name="xishu">快慢系数</param>
    /// <returns></returns>
    bool RotatePointer(float xishu)
    {
        // Degrees this tick are fixedDeltaTime * 700 * factor, e.g. 0.02 s at factor 1 gives 14,
        // so a 30-degree cell passes in three ticks with 12 degrees carried over.
        float a = Time.fixedDeltaTime * 700f * xishu;

        mPointer.transform.Rotate(0, 0, a);
        nowAngle += a;//累积的旋转幅度

        // The white highlight advances 30 degrees once per cell, when the pointer reaches the
        // cell's midpoint.
        if (isCross15 == false && nowAngle >= 15f)
        {
            isCross15 = true;
            RotateWhite();
        }

        if (nowAngle >= 30f)
        {
            // Subtracting instead of zeroing keeps the overshoot, so cell boundaries stay aligned
            // with the total rotation.
            nowAngle = nowAngle - 30;

            // The cell counter wraps from 12 back to 1.
            nowPosition = (nowPosition += 1) > 12 ? 1 : nowPosition;

            isCross15 = false;
            return true;
        }
        return false;
    }

    void RotateWhite()
    {
        mWhite.gameObject.SetActive(true);
        mWhite.transform.Rotate(0, 0, 30f);
    }

    #endregion



    #region  网络数据解析代码

    /// <summary>
    /// 读取抽奖记录
    /// </summary>
    void PHPLoadMyChouJiang()
    {
        // Only the player name is percent-encoded; the account is appended as it is.
        string account = DisplayMap.mLoginName;
        string playerName = Global.mInterClient.mMainCharacter.mName;
        playerName = helper.UrlEncode(playerName);

        string url = ChouJiangHelper.URL_MY + "?account=" + account + "&playername=" + playerName;
        Global.netload.LoadText(url, PHPLoadMyChouJiangDone, null, false);
    }

    void PHPLoadMyChouJiangDone(object retVal, object param)
    {
        string jsonStr = (string)retVal;
        string text = string.Empty;

        // Expects a JSON object whose record array holds entries with time and msg; each entry
        // becomes one line, with time and msg joined without a separator.
        JsonData jd = JsonMapper.ToObject(jsonStr);
        JsonData recordJD = jd["record"];
        for (int i = 0; i < recordJD.Count; i++)
        {
            string time = recordJD[i]["time"].ToString();
            string msg = recordJD[i]["msg"].ToString();
            text += time + msg + "\n";
        }
        mRightDownText.text = text;
        
        mRightDownSlider.value = 0.1f;
    }








    /// <summary>
    /// 读取最新奖品
    /// </summary>
    void PHPLoadAllChouJiang()
    {
        string url = ChouJiangHelper.URL_NEW;
        // The newest-prizes file is shown verbatim as plain text.
        Global.netload.LoadText(url, (retValue, param) =>
        {
            mRightUpText.text = (string)retValue;
        }, null, false);
    }



    /// <summary>
    /// 抽奖
    /// </summary>
    void PHPChouJiang()
    {
        string account = DisplayMap.mLoginName;
        string playerName = Global.mInterClient.mMainCharacter.mName;
        string zoneid = DisplayMap.mServerId;

        string tstamp = helper.GetTimeStamp();
        // The signature is the MD5 of account, raw player name, zone id, seconds timestamp and KEY
        // joined in that order; the URL carries the percent-encoded name while the hash uses the
        // raw one.
        string sign = helper.GetMD5(account + playerName + zoneid + tstamp + ChouJiangHelper.KEY);

        string url = ChouJiangHelper.URL_CJ + "?account=" + account
            + "&playername=" + helper.UrlEncode(playerName)
            + "&zoneid=" + zoneid
            + "&tstamp=" + tstamp
            + "&sign=" + sign;
        Global.netload.LoadText(url, PHPChouJiangDone, null, false);
    }

    void PHPChouJiangDone(object retVal, object param)
    {
        // running is cleared first, so any code other than 2 ends the draw; code 2 sets it again
        // and resets every spin variable before starting phase 0.
        running = false;
        JsonData jd = JsonMapper.ToObject((string)retVal);
        int code = int.Parse(jd["code"].ToString());
        switch (code)
        {
            case 0://系统繁忙，请稍候再试
                Global.Alert(ChouJiangHelper.TIP_ERROE);
                running = false;
                break;
            case 1:
                Global.Alert(ChouJiangHelper.TIP_ALREADY);
                running = false;
                break;
            case 2:
                // id must be 1 to 12, because phase 2 runs until nowPosition equals it.
                targetPosition = int.Parse(jd["id"].ToString());
                action = 0;
                ttime = 0f;
                now = 1;
                nowAngle = 0f;
                isCross15 = false;
                isDengShan = false;
                running = true;
                break;
        }
    }

    #endregion

    #region 分割线

    void SetCountText(string text)
    {
        mCountText.text = text;
    }

    void SetShareText(string text)
    {
        mShareText.text = text;
    }

    void SetShareButtonActive(bool active)
    {
        mShareButton.SetActive(active);
    }

    void LoadRewardTexture(string fileName)
    {
        // The picture is fetched as data/zpcj/<name>.png through the shared loader.
        string fn = "data/zpcj/" + fileName + ".png";
        Global.netload.LoadData(fn, LoadRewardTextureDone, null, false);
    }

    void LoadRewardTextureDone(object retValue, object param)
    {
        byte[] data = (byte[])retValue;
        if (data != null)
        {
            Texture2D texture = Global.byte2texture(data);
            if (texture != null)
            {
                mRewardTexture.mainTexture = texture;
                mRewardTexture.MakePixelPerfect();
            }
        }
        StartOk();
    }

    /// <summary>
    /// Only the first two '_' fields are used: "1_8__9" splits into 1, 8 and 9, so type 1 is passed
    /// with the number string "8".
    /// </summary>
    void ShowJieGuo(string msg)
    {
        mJieGuo.SetActive(true);
        running = false;
        string[] sts = msg.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
        HandleTypeId(sts[0], sts[1]);
    }

    void TalkLua(string talkId)
    {
        // Every panel request goes through the luckwheel icon talk, with the id as its only
        // varying argument.
        Global.mInterClient.IconTalk("luckwheel", string.Empty, talkId);
    }

    /// <summary>
    /// Every 0.25 s of frame time the two lamp groups swap between full and zero alpha.
    /// </summary>
    void DengShan()
    {
        if (isDengShan)
        {
            dengTime += Time.deltaTime;

            if (dengTime >= 0.25f)
            {
                dengTime = 0f;
                if (alpha1 == true)
                    ChangeDengAlpha(1f, 0f);
                else
                    ChangeDengAlpha(0f, 1f);

                alpha1 = !alpha1;
            }
        }
    }

    void ChangeDengAlpha(float a, float b)
    {
        foreach (var item in mDengList1)
        {
            item.alpha = a;
        }
        foreach (var item in mDengList2)
        {
            item.alpha = b;
        }
    }


    /// <summary>
    /// Moves the upper slider by 0.001 per step, so a full pass takes 1000 steps, about 20 s at the
    /// 0.02 s step; at the end it jumps back to the top and waits two seconds through
    /// DelayStartRoll.
    /// </summary>
    void RollAllChouJiang()
    {
        if (!canRoll)
            return;

        mRollGet += Time.deltaTime;
        if (mRollGet >= mRollTime)
        {
         
            mRollGet = 0f;
            mRightUpSlider.value += 0.001f;
            if (mRightUpSlider.value >= 1f)
            { 
                mRightUpSlider.value = 0f;
                canRoll = false;
                StartCoroutine(DelayStartRoll());
            }
           
        }
    }
    #endregion
}
