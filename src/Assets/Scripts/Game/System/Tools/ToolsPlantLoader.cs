/*
 * Runs a timed gathering action on the map through static DisplayMap fields that other code also
 * sets: mIsDoingTask, mIsCollecting, mLastFindTargetName/ID and mTarget.AttackTarget. While
 * collecting with no target, Update waits about a second and then calls StartToCollectPlant. That
 * method picks the nearest living ghost with the remembered name and either walks to it or starts
 * the progress bar. The bar's length in seconds is the target's max HP. When it fills,
 * CollectPlant is sent with the stored ID and the shared target fields are cleared. The death of
 * the target, or a faint message for special targets, stops the bar early. DownMount and UpMount
 * separately toggle mMountClose through a per-character PlayerPrefs status.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using AFEngine;
using InterMsg;

public class ToolsPlantLoader : MonoBehaviour {

    /// <summary>
    /// Indexes 0 and 1 are both read in Update and get the same fill amount, so the list needs at
    /// least two sprites.
    /// </summary>
    public List<UISprite> mPercentSprite = new List<UISprite>();
    public GameObject mPlantLoading;
    public UILabel mPercentLabel;
    public bool mShowLoading = false;
    public bool mWaitPlantRefresh = false;
    /// <summary>
    /// Retry timer for finding a target. It grows by deltaTime divided by timeScale, which makes it
    /// follow real time rather than scaled game time.
    /// </summary>
    public float mCollectTime = 0;
    /// <summary>
    /// Duration of the current bar, copied from the target's max HP. Zero means no bar is running,
    /// and both progress branches in Update require it to be above zero.
    /// </summary>
    private float mPlantTime = 0;
    /// <summary>
    /// Elapsed time on the current bar. It is compared against mPlantTime and reset to 0 whenever
    /// the bar ends or is stopped.
    /// </summary>
    private float mUpdateTime = 0;
    /// <summary>
    /// 是否为特殊采集物品
    /// </summary>
    private bool isSpecialCollect = false;
    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps one listener while the component is
    /// enabled.
    /// </summary>
    void OnEnable()
    {
        MsgDispatch.AddListener((int)MsgID.MsgID_ActiveFaintStateChange, OnMainCharacterHpChange);
    }

    void OnDisable()
    {
        MsgDispatch.RemoveListener((int)MsgID.MsgID_ActiveFaintStateChange, OnMainCharacterHpChange);
    }
    /// <summary>
    /// The payload is cast straight to bool, so this message must always carry a bool. A true value
    /// stops only a special collection that is currently showing.
    /// </summary>
    void OnMainCharacterHpChange(object param)
    {       
        if ((bool)param && mShowLoading&& isSpecialCollect)
        {
            StopLoading();
        }
    }

    public void Update()
    {
      

        if (!DisplayMap.mIsDoingTask)
        {
            DisplayMap.mIsCollecting = false;
        }

        // The retry runs only while nothing is targeted. Once StartToCollectPlant sets
        // AttackTarget, this branch stops firing.
        if (DisplayMap.mIsCollecting && DisplayMap.mTarget.AttackTarget == null)
        {
            if (mCollectTime < 1)
            {
                mCollectTime += Time.deltaTime / Time.timeScale;
            }
            else
            {
                mCollectTime = 0f;
                StartToCollectPlant();
            }
        }

        // Bar progress branch: it needs a running bar and a live target reference.
        if (mShowLoading && DisplayMap.mTarget.AttackTarget != null && mPlantTime > 0)
        {
            if (mUpdateTime < mPlantTime)
            {
                // Death is checked before time is added, so a target that dies on the last frame
                // stops the bar instead of being collected.
                if (IsPlantDead())
                {
                    StopLoading();
                    return;
                }
                
                mUpdateTime += Time.deltaTime / Time.timeScale;
                // Example: mPlantTime 5 and mUpdateTime 2.5 give 50. An overshoot such as 5.02
                // gives 100 after the clamp.
                int rate = (int)(mUpdateTime * 100 / mPlantTime);
                if (rate>100)
                {
                    rate = 100;
                }
                mPercentLabel.fontSize = 20;
                mPercentLabel.text = rate.ToString() + " %";
                UISprite bottomSprite = mPercentSprite[0];
                float fillAmount = mUpdateTime / mPlantTime;
                mPercentSprite[1].fillAmount = fillAmount;
                bottomSprite.fillAmount = fillAmount;

            }
            else
            {
                // Finish: CollectPlant is sent before mLastFindTargetID is reset to 0, so the
                // server receives the real ID. The name, ID and target are then cleared for the
                // next search.
                mShowLoading = false;
                mPlantTime = 0;
                mUpdateTime = 0;
                mPlantLoading.SetActive(false);
                Global.mInterClient.CollectPlant(DisplayMap.mLastFindTargetID);
                DisplayMap.mLastFindTargetName = string.Empty;
                DisplayMap.mLastFindTargetID = 0;
                DisplayMap.mTarget.AttackTarget = null;
            }
        }

        // The target was lost mid-bar: only the panel is hidden. Unlike StopLoading, the timing
        // fields are kept.
        if (mShowLoading && DisplayMap.mTarget.AttackTarget == null && mPlantTime > 0)
        {
            mPlantLoading.SetActive(false);
        }
    }

    /// <summary>
    /// Resets the bar state and hides the panel. It sends nothing to the server and leaves the
    /// DisplayMap target fields as they are.
    /// </summary>
    public void StopLoading()
    {
        mShowLoading = false;
        mPlantTime = 0;
        mUpdateTime = 0;
        mPlantLoading.SetActive(false);
    }

    /// <summary>
    /// Scans the ghost table under lock, because the same collection is locked wherever it is read
    /// here. The scan stops at the first ID match. An ID that is not found counts as alive.
    /// </summary>
    public bool IsPlantDead()
    {
        lock (Global.mInterClient.mMap.mGhosts)
            foreach (InterGhost ghost in Global.mInterClient.mMap.mGhosts.Values)
            {
                if (ghost.mID == DisplayMap.mLastFindTargetID)
                {
                    if (ghost.mDead == 1)
                    {
                        return true;
                    }
                    break;
                }
            }
        return false;
    }

    /// <summary>
    /// Returns early when there is no target. Otherwise it turns the character to face the target,
    /// and sends Turn to the server only if the direction changes. The target must be a
    /// DisplayObjectPlayer, and its max HP becomes the bar length. Example: max HP 3 gives a 3 s
    /// bar marked special; max HP 1 gives a 1 s bar that is not special.
    /// </summary>
    public void SetLoadingProcess()
    {
        if (DisplayMap.mTarget.AttackTarget == null)
        {
            return;
        }
        int dir = DisplayMap.mTarget.attackDirHander(DisplayMap.mTarget.AttackTarget.mLogicPositionX, DisplayMap.mTarget.AttackTarget.mLogicPositionY);
        if (DisplayMap.mTarget.mPlayer.Direction != dir)
        {
            DisplayMap.mTarget.trun(dir);
            DisplayMap.mTarget.mPlayer.Direction = dir;
            Global.mInterClient.Turn(dir);
        }
        mPlantLoading.SetActive(true);
        mShowLoading = true;

        float hp = ((DisplayObjectPlayer)DisplayMap.mTarget.AttackTarget).mMaxHp;
        mPlantTime = hp;
        isSpecialCollect = mPlantTime != 1;
    }

    public void DownMount()
    {
        if (DisplayMap.mTarget != null)
        {
            // The status is stored per character name, so each character keeps its own mount
            // setting.
            int status = PlayerPrefs.GetInt("LaunchedMountStatus_"+ ((InterGhost)Global.mInterClient.mMainCharacter).mName);
            if (status != 0)
            {
                DisplayMap.mTarget.mMountClose = true;
                // Cancelling first means repeated calls push the 5.5 s reopen back instead of
                // queueing several.
                CancelInvoke("UpMount");
                Invoke("UpMount", 5.5f);
            }
        }
    }

    /// <summary>
    /// Reopens the mount only if the stored status is 0 when the timer fires, and then writes 1
    /// back.
    /// </summary>
    void UpMount()
    {
        if (DisplayMap.mTarget != null)
        {
            int status = PlayerPrefs.GetInt("LaunchedMountStatus_"+ ((InterGhost)Global.mInterClient.mMainCharacter).mName);
            if (status == 0)
            {
                DisplayMap.mTarget.mMountClose = false;
                PlayerPrefs.SetInt("LaunchedMountStatus_"+ ((InterGhost)Global.mInterClient.mMainCharacter).mName, 1);
            }
        }
    }

    /// <summary>
    /// Sets AttackTarget and mLastFindTargetID before SetLoadingProcess runs, because that method
    /// reads the target. If no living match exists, nothing changes.
    /// </summary>
    public void StartToCollectPlant()
    {
        if (DisplayMap.mTarget == null)
        {
            return;
        }
        InterGhost ghost = FindNearestTarget(DisplayMap.mLastFindTargetName);
        if (ghost != null)
        {
            DisplayMap.mTarget.AttackTarget = DisplayMap.mLayerMid.find_object(ghost.mID);
            DisplayMap.mLastFindTargetID = ghost.mID;
            Vector2 npcvect = new Vector2(ghost.mX, ghost.mY);
            Vector2 charvect = new Vector2(DisplayMap.mTarget.mLogicPositionX, DisplayMap.mTarget.mLogicPositionY);
            // Distance is in logic cells. Example: ghost at (10,10) and character at (10,11) give
            // 1, so loading starts. At (11,11) the distance is about 1.41, so the character walks,
            // which means diagonal neighbours count as too far.
            if (Vector2.Distance(npcvect, charvect) > 1)
            {
                Vector2 transVect = DisplayMap.FindNpcPointHandle(ghost.mX, ghost.mY);
                DisplayMap.mTarget.Goto((int)transVect.x, (int)transVect.y);
            }
            else
            {
                SetLoadingProcess();
            }
        }
    }

    /// <summary>
    /// Returns null when no living ghost has this name. It reads DisplayMap.mTarget's position, so
    /// mTarget must be set.
    /// </summary>
    public InterGhost FindNearestTarget(string name)
    {
        List<InterGhost> list = new List<InterGhost>();
        lock (Global.mInterClient.mMap.mGhosts)
        {
            foreach (InterGhost ghost in Global.mInterClient.mMap.mGhosts.Values)
                if (ghost.mName == name)
                {
                    if (ghost.mDead == 1)
                    {
                        continue;
                    }
                    list.Add(ghost);
                }
        }

        if (list.Count <= 0)
        {
            return null;
        }

        InterGhost finghost = list[0];
        Vector2 finvect = new Vector2(0, 0);
        Vector2 ghostvect = new Vector2(0, 0);
        Vector2 charvect = new Vector2(DisplayMap.mTarget.mLogicPositionX, DisplayMap.mTarget.mLogicPositionY);
        // Linear search for the smallest Euclidean distance. Because the comparison is strict, a
        // tie keeps the earlier ghost in dictionary order.
        for (int i = 1; i < list.Count; i++)
        {
            InterGhost curghost = list[i];
            finvect.x = finghost.mX;
            finvect.y = finghost.mY;
            ghostvect.x = curghost.mX;
            ghostvect.y = curghost.mY;
            if (Vector2.Distance(charvect, ghostvect) < Vector2.Distance(charvect, finvect))
            {
                finghost = curghost;
            }
        }
        list.Clear();

        return finghost;
    }
}
