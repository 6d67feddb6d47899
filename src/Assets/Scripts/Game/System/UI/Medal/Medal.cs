/*
 * Runs the medal upgrade window. Start prepares both icons and sends IconTalk "xunzhang" with
 * "100". The reply comes back as an NPC-talk-close message for window 20. Its text is parsed for
 * the next medal type ID, the current points and the points needed. The current medal is read from
 * item slot -16 of the main character and described through mItemDesp2, with stat gains computed
 * against the next medal. The level-up button sends "1000", and the refreshed data comes back
 * through the same message path. The listener added in Awake is removed in OnDestroy.
 */
using UnityEngine;
using AFEngine;
using InterMsg;
using System.Collections.Generic;
using MedalUtil;


public class Medal : MonoBehaviour {

	#region show medal's info
	public UILabel labelMyPoint;
	public UILabel labelDesc;
	public UILabel labelMyPower;			//总综合战力
	public UILabel labelNextPower;			//下一级战力
	#endregion

	#region too top girl bussiness
	public GameObject mMedalPanel;
    public GameObject mLoading;

    public UILabel mLabel_CurMedalName;              //当前勋章NAME
    public UILabel mLabel_CurMedalHP;                //当前勋章HP
    public UILabel mLabel_CurMedalDCMCSCTitle;      //当前物攻/魔法/道术三选一
    public UILabel mLabel_CurMedalDCMCSC;            //当前勋章DC
    public UILabel mLabel_CurMedalAC;                //当前勋章AC
    public UILabel mLabel_CurMedalMAC;               //当前勋章MAC
    public MedalIcon mTexture_CurMedalIcon;            //当前勋章ICON

    public UILabel mLabel_NextMedalName;         //下一级勋章NAME
    public UILabel mLabel_NextMedalHP;           //下一级勋章HP
    public UILabel mLabel_NextMedalHPUp;         //下一级HP(UP)
    public UILabel mLabel_NextMedalDCMCSCTitle; //下一级物攻/魔法/道术三选一
    public UILabel mLabel_NextMedalDCMCSC;       //下一级勋章DC
    public UILabel mLabel_NextMedalDCMCSCUp;     //下一级勋章DC(UP)
    public UILabel mLabel_NextMedalAC;           //下一级勋章AC
    public UILabel mLabel_NextMedalACUp;         //下一级勋章AC(UP)
    public UILabel mLabel_NextMedalMAC;          //下一级勋章MAC
    public UILabel mLabel_NextMedalMACUp;        //下一级勋章MAC(UP)
    public MedalIcon mTexture_NextMedalIcon;           //下一级勋章ICON

    private int myPoint;
    private int needPoint;
    private int mNextItemTypeID;
	#endregion

	MedalHelper helper = new MedalHelper();

	void Awake()
	{
        MsgDispatch.AddListener((int)MsgID.MsgID_WindowNpcTalkClose, OnNpcTalkWindow);
	}

	// Use this for initialization
	void Start () {
        mTexture_CurMedalIcon.Init();
        mTexture_NextMedalIcon.Init();
		Global.mInterClient.IconTalk ("xunzhang", string.Empty, "100");
	}

	void OnDestroy()
	{
		MsgDispatch.RemoveListener ((int)MsgID.MsgID_WindowNpcTalkClose, OnNpcTalkWindow);
	}

	void OnNpcTalkWindow (object param)
	{
		// The payload must be a dictionary with "windowid" and "msg"; it is read before the window
		// filter. Text not starting with '?' is cut at the first '?'. Text that starts with '?' is
		// kept whole.
		Dictionary<object, object> dat = param as Dictionary<object, object>;
		int wnd_id = (int)dat["windowid"];
		string content = (string)dat["msg"];
		if (!content.StartsWith("?"))
			content = Global.SplitString(content, '?')[0];
		if (wnd_id != 20)
		{
			return;
		}
		RefreshData (content);
	}

	void RefreshData(string msg)
	{
        mLoading.SetActive(false);
		// A "nil" reply or this exact string stops the spinners and leaves the panel hidden.
		if (msg.StartsWith("nil") || msg.Equals("?_||xunzhang"))
        {
            mTexture_CurMedalIcon.mLoading.SetActive(false);
            mTexture_NextMedalIcon.mLoading.SetActive(false);
            return;
        }

		mMedalPanel.SetActive (true);
        // A "maxlevel_" reply skips parsing, so mNextItemTypeID, myPoint and needPoint keep their
        // earlier values, which start at 0. Example: "5001_320_x_500?…" gives a next ID of 5001,
        // 320 points and 500 needed. part[2] is ignored, and a failed TryParse leaves 0.
        if (!msg.StartsWith("maxlevel_"))
        {
            string[] temp = Global.SplitString(msg, '?');
            string[] part = Global.SplitString(temp[0], '_');
            int.TryParse(part[0], out mNextItemTypeID);
            int.TryParse(part[1], out myPoint);
            int.TryParse(part[3], out needPoint);
            labelMyPoint.text = "[ffc700]当前功勋值:" + myPoint + "[-]";
            // The description comes back through a callback that fills the next power and the
            // upgrade condition, possibly after SetData has already run.
            EquipUtil.GetDesp(mNextItemTypeID, OnGetNextMedalDesp, null);
        }
        SetData();

        //总综合战力
        InterItem item = Global.mInterClient.mMainCharacter.mItems[-16] as InterItem;
        labelMyPower.text = item.mComat_effectiveness.ToString();
    }

    private void OnGetNextMedalDesp(InterItemDef nextDef, object param)
    {
        labelNextPower.text = nextDef.mComatEffectiveness.ToString();
        string str = "[ffc700]升级条件:功勋" + needPoint + "[-]";
        labelDesc.text = str;
    }

    void SetData()
    {
        InterItem curInterMedal = Global.mInterClient.mMainCharacter.mItems[-16] as InterItem;
        InterItemDef curMedal = Global.mInterClient.mItemDesp2[curInterMedal.mTypeID];

        helper.SetMedalDCMCSCTitle(mLabel_CurMedalDCMCSCTitle, mLabel_NextMedalDCMCSCTitle);

        //当前勋章基础信息
        helper.SetMedalName(mLabel_CurMedalName, curMedal);
        mLabel_CurMedalHP.text = curMedal.mMaxHp.ToString();
        helper.SetMedalDCMCSC(mLabel_CurMedalDCMCSC, curMedal);
        mLabel_CurMedalAC.text = curMedal.mAC + " - " + curMedal.mACMax;
        mLabel_CurMedalMAC.text = curMedal.mMAC + " - " + curMedal.mMACMax;
        SetMedalIcon(mTexture_CurMedalIcon, curInterMedal.mTypeID);


        // A next ID of 0 shows placeholders and returns before mItemDesp2 is read for it.
        if (mNextItemTypeID == 0)
        {
            ShowNoNextMedal();            
            return;
        }

        //下一级勋章基础信息
        InterItemDef nextMedal = Global.mInterClient.mItemDesp2[mNextItemTypeID];
        helper.SetMedalName(mLabel_NextMedalName, nextMedal);
        mLabel_NextMedalHP.text = nextMedal.mMaxHp.ToString();
        helper.SetMedalDCMCSC(mLabel_NextMedalDCMCSC, nextMedal);
        mLabel_NextMedalAC.text = nextMedal.mAC + " - " + nextMedal.mACMax;
        mLabel_NextMedalMAC.text = nextMedal.mMAC + " - " + nextMedal.mMACMax;

        //当前勋章和下一级勋章做减数得出提升的信息
        mLabel_NextMedalHPUp.text = "(+" + (nextMedal.mMaxHp - curMedal.mMaxHp) + ")";
        helper.SetMedalDCMCSCUp(mLabel_NextMedalDCMCSCUp, nextMedal, curMedal);
        mLabel_NextMedalACUp.text = "(+" + (nextMedal.mACMax - curMedal.mACMax) + ")";
        mLabel_NextMedalMACUp.text = "(+" + (nextMedal.mMACMax - curMedal.mMACMax) + ")";
        SetMedalIcon(mTexture_NextMedalIcon, mNextItemTypeID);
    }

    private void ShowNoNextMedal()
    {
        mLabel_NextMedalName.text = string.Empty;
        mLabel_NextMedalHP.text = "?";
        mLabel_NextMedalDCMCSC.text = "?";
        mLabel_NextMedalAC.text = "?";
        mLabel_NextMedalMAC.text = "?";
        mLabel_NextMedalHPUp.text = string.Empty;
        mLabel_NextMedalDCMCSCUp.text = string.Empty;
        mLabel_NextMedalACUp.text = string.Empty;
        mLabel_NextMedalMACUp.text = string.Empty;
        mTexture_NextMedalIcon.ClearIcon();
        mTexture_NextMedalIcon.mLoading.SetActive(false);
    }

    /// <summary>
    /// Reads mItemDesp2 under lock. A type ID with no entry leaves the icon as it was.
    /// </summary>
    void SetMedalIcon(MedalIcon medalIcon, int typeID)
    {
        lock (Global.mInterClient.mItemDesp2)
        {		
            if (Global.mInterClient.mItemDesp2.ContainsKey(typeID))
            {
				InterItemDef item = Global.mInterClient.mItemDesp2[typeID];
				string path = "data/i/" + ToolsID2String.tran(item.mIconID) + ".png";
                medalIcon.SetMedalIcon(path, item.mQuality);
            }
        }
    }

    public void OnLevelupClick()
	{
		// Sends the upgrade request. The window updates only when the server's reply arrives
		// through OnNpcTalkWindow.
		Global.mInterClient.IconTalk ("xunzhang", string.Empty, "1000");
    }

    public void OnHelpClick()
    {
        // The help text here matches MedalHelper.HELP_TEXT, so a change to one should be made in
        // both.
        PubHelp.Instance.ShowHelp("勋章升级", 
            "1、当功勋值达到升阶条件后，即可点击【升阶】按钮对勋章进行升级。\n" + 
            "2、功勋值可以通过参与阵营战、皇城争霸、武林争霸、降妖除魔等活动获得。",
			99, "Default", 792, 412);   
    }
	public  void ClickSound()
	{
		Global.OpenCloseSound ();
	}

}
