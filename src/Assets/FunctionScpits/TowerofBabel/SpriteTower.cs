/*
 * Shows a floor-progress panel for a tower instance and sends the player into it. Init unpacks a
 * dictionary holding "srcid" and "msg" and passes them to ShowSpriteTower. ShowSpriteTower parses
 * msg into two labels and a target bar width, then sets a flag. Update reads that flag and widens
 * the bar's clip region a step per frame until the target width is reached; the same Update also
 * steps the fire sprites through six frames. GotoTheFb looks for an entrance ghost near the
 * player, closes the menu panel, sends an NPC talk request with the stored srcid, and plays a fly
 * effect.
 */
using System.Collections.Generic;

using UnityEngine;

using InterMsg;

/// <summary>
/// 元神窍。
/// </summary>
public class SpriteTower : CustomBehavior
{
    public Transform mTextPanel;
    public UILabel mTongguanLabel;
    public UILabel mSpriteLabel;
    public int mSrcid;

    /// <summary>
    /// Fire frame counter; Update raises it before use, so the sprites show frames 1 to 6, and
    /// after 6 it falls back to 0.
    /// </summary>
    public int mUpdateID = 0;
    /// <summary>
    /// Real-time seconds gathered since the last fire frame change.
    /// </summary>
    public float mFireUpdateTime = 0;
    public List<UISprite> mFireList = new List<UISprite>();

    //元神殿初始化显示
    public bool mShowSpriteTowerUI = false;
    

    //元神殿全进度条
    public UIPanel mFloorProcessPanel;
    public GameObject mProcessLine;

    /// <summary>
    /// Target clip width of the bar, set by ShowSpriteTower.
    /// </summary>
    private float mProcessWidth = 0;
    /// <summary>
    /// Width added to the clip region each frame while the bar grows.
    /// </summary>
    private float mAddNum = 0;
    /// <summary>
    /// Set by ShowSpriteTower for floor &gt; 0 and cleared by Update once the clip width reaches
    /// mProcessWidth.
    /// </summary>
    private bool mMoveProcessFlag = false;


    void Update()
    {
        if (mMoveProcessFlag)
        {
            // The clip region's z component is its width. The last step can pass mProcessWidth by
            // up to one mAddNum before the flag clears.
            if (mFloorProcessPanel.baseClipRegion.z < mProcessWidth) {
                mFloorProcessPanel.baseClipRegion += new Vector4(0, 0, mAddNum, 0);
                // The line follows the right edge of the bar, at half the clip width less 5. For
                // example, a width of 568 puts it at x = 279.
                mProcessLine.transform.localPosition = new Vector3(mFloorProcessPanel.baseClipRegion.z / 2f - 5, 0, -1);
            }
            else 
            {
                mMoveProcessFlag = false;
            }
        
        }

        if (mFireUpdateTime < 0.2f)
        {
            // Dividing by timeScale measures the 0.2 s interval in unscaled time, so the fire
            // speed does not follow slow motion or fast forward.
            mFireUpdateTime += Time.deltaTime / Time.timeScale;
        }
        else
        {
            mFireUpdateTime = 0;
            mUpdateID = mUpdateID + 1;
            for (int i = 0; i < mFireList.Count; i++)
            {
                // Each sprite name's last character is replaced with the frame number. This only
                // works while names end in one digit, which holds because mUpdateID stays within 1
                // to 6.
                mFireList[i].spriteName = mFireList[i].spriteName.Substring(0, mFireList[i].spriteName.Length - 1) + mUpdateID.ToString();
            }

            if (mUpdateID == 6)
            {
                mUpdateID = 0;
            }
        }
    }

    public override void Init(object param)
    {
        // param must be a Dictionary<object, object> whose "srcid" holds a boxed uint and whose
        // "msg" holds a string, or the casts below fail.
        Dictionary<object, object> mDic = param as Dictionary<object, object>;

        ShowSpriteTower((uint)mDic["srcid"],(string)mDic["msg"]);

        AfMenuController.SetTitleLabelSpacingX(0);
    }

    public void ShowSpriteTower(uint srcid,string msg)
    {
        mSrcid = (int)srcid;
        // Only the text before the first '?' is used. Its '_' fields must number at least four:
        // index 2 is the floor count and index 3 is the text for mSpriteLabel.
        string[] strList = msg.Split('?');

        string[] mStrs = strList[0].Split('_');

        mTongguanLabel.text = mStrs[2];

        int floor = 0;
        // A floor field that is not a number leaves floor at 0, so the bar takes the empty branch
        // below.
        int.TryParse(mStrs[2], out floor);

        if (floor == 0)
        {
            // With zero floors the clip collapses to width 1 and no animation starts.
            mFloorProcessPanel.baseClipRegion = new Vector4(1, 0, 1, 60);
        }
        else 
        {
            // A full bar is 1136 wide at 50 floors. The step is the width divided by 56.8, so any
            // floor takes about 57 frames to fill when starting from width 1. For example, floor
            // 25 gives width 568 with a step of 10.
            mProcessWidth = 1136 * ((float)floor / 50);
            mAddNum = ((float)floor / 50) * 20; 
            mMoveProcessFlag = true;
        }

        mSpriteLabel.text = mStrs[3];
    }

    public void CloseSpriteTower()
    {
    }
   
    public void GotoTheFb()
    {
        bool foundNpc = false;
        // The ghost dictionary is locked for the whole scan, so other code that locks the same
        // object cannot change it mid-iteration.
        lock(Global.mInterClient.mMap.mGhosts)
        {
            foreach (InterGhost ghost in Global.mInterClient.mMap.mGhosts.Values)
            {
                // The first ghost of type 500 whose name contains the entrance text decides the
                // outcome.
                if (ghost.mType == 500 && !string.IsNullOrEmpty(ghost.mName) && ghost.mName.Contains("元神殿堂"))
                {
                    foundNpc = true;
                    // 同时判断距离是否在允许范围内
                    if (Mathf.Abs(DisplayMap.mTarget.mLogicPositionX - ghost.mX) > 5 || Mathf.Abs(DisplayMap.mTarget.mLogicPositionY - ghost.mY) > 5)
                    {
                        Global.Alert("少侠，您离入口NPC太远了！");
                        return;
                    }
                    break;
                }
            }
        }
        // When no matching ghost exists on the map, the player gets the same too-far alert.
        if (foundNpc == false)
        {
            Global.Alert("少侠，您离入口NPC太远了！");
            return;
        }

        // The menu is closed before the talk request goes out. mFlyToFight is set after the
        // request is sent.
        ClosePublicPanel();
        Global.mInterClient.NpcTalk(mSrcid, "ry101");
        DisplayMap.mFlyToFight = true;

        XmlDataParse mXmlDataParse = GameObject.Find("Game").GetComponent<XmlDataParse>();

        if (mXmlDataParse != null)
        {
            mXmlDataParse.PlayFlyEffect(); // 进副本时直接播放遮罩
        }
    }

    /// <summary>
    /// Static, so other code can close the "afmenu" panel without an instance.
    /// </summary>
    public static void ClosePublicPanel()
    {
        AFUIManager.GetInstance().Close("afmenu");
    }

    public void OtherClick()
    {
    }

    void PlaySound()
    {
        Global.OpenCloseSound();
    }
}
