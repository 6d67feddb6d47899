/// <summary>
/// 技能页item
/// </summary>

using UnityEngine;
using System.Collections;

public class skillItem : MonoBehaviour
{
    public UILabel labelName;
    public UILabel labelLevel;
    public UILabel labelType;
    public UITexture skillIcon;
    public GameObject mLoading;
    public GameObject selectLight;
    public UIDragScrollView dragView;

    /// <summary>
    /// Assigned by other code; OnClick passes the click to skill.ClickSkill.
    /// </summary>
    [HideInInspector]
    public Skill skill;
    [HideInInspector]
    public SkillDetail mSkillDetail;

    public void SetDragView(UIScrollView scrollView)
    {
        dragView.scrollView = scrollView;
    }

	public void Init (SkillDetail skillDetail)
    {
        // The coroutine checks once per frame until skillIcon has a main texture, then hides the
        // loading object; until then it keeps running.
        StartCoroutine(AutoHideLoading());
        mSkillDetail = skillDetail;
        SetSkillType();
        // Active skills show a level: 100 and 800 always show 1, and a level of -1 also shows as
        // 1. Inactive skills 106, 414 and 514 get red purchase text at font size 16, and other
        // inactive skills show mCurLevel in red.
        if (mSkillDetail.mIsActive == true)
        {
            if (mSkillDetail.mSkillID == 100||mSkillDetail.mSkillID == 800)
            {
                labelLevel.text = "[ddc69c]Lv.[-][ff9d08]1[-]";
            }
            else if (mSkillDetail.mSkillLevel == 3)
            {
                labelLevel.text = "[ddc69c]Lv.[-][ff9d08]3[-]";
            }
            else
            {
                labelLevel.text = mSkillDetail.mSkillLevel == -1 ? "[ddc69c]Lv.[-][ff9d08]1[-]" :
                                  "[ddc69c]Lv.[-][ff9d08]" + mSkillDetail.mSkillLevel + "[-]";
            }
            
        }
        // 终极技特殊处理
        else if (mSkillDetail.mSkillID == 106 || mSkillDetail.mSkillID == 414 ||
                 mSkillDetail.mSkillID == 514)
        {
            labelLevel.text = "[ff0000]特惠-终极技能\n购买获得[-]";
            labelLevel.fontSize = 16;
        }
        else
        {
            labelLevel.text = "[ff0000]" + mSkillDetail.mCurLevel + "级可学习[-]";
        }
        labelName.text = skillDetail.mSkillName;
        // Skills 106, 414 and 514 get a red name whether or not they are active.
        if (skillDetail.mSkillID == 514 || skillDetail.mSkillID == 414 ||
           skillDetail.mSkillID == 106)
        {
            labelName.text = "[ff0000]" + labelName.text + "[-]";
        }
	}

    private void SetSkillType()
    {
        if (mSkillDetail.mSkillID == 514 || mSkillDetail.mSkillID == 414 ||
            mSkillDetail.mSkillID == 106)
        {
            // The ultimate IDs take priority; otherwise mSkillType 0 gets green text and every
            // other value red.
            labelType.text = "[ff0000]终极技能[-]";
        }
        else if (mSkillDetail.mSkillType == 0)// 0为主动技能
        {
            labelType.text = "[00ff00]主动技能[-]";
        }
        else   // 1为被动技能
        {
            labelType.text = "[ff0000]被动技能[-]";
        }
    }

    /// <summary>
    /// 点击技能
    /// </summary>
    public void OnClick()
    {
        // Fixed skills (100, 800), level-3 skills and inactive skills request a description when
        // mTip is empty; the rest check mNextTip. In every case ClickSkill runs afterwards without
        // waiting for the request.
        if (mSkillDetail.mSkillID == 100 || mSkillDetail.mSkillID == 800 ||
            mSkillDetail.mSkillLevel == 3 || mSkillDetail.mIsActive == false)
        {
            if (string.IsNullOrEmpty(mSkillDetail.mTip))
            {
                Global.mInterClient.GetSkillDesp(mSkillDetail.mSkillID, 0);
            }
            
        }
        else
        {
            if (string.IsNullOrEmpty(mSkillDetail.mNextTip))
            {
                Global.mInterClient.GetSkillDesp(mSkillDetail.mSkillID, 0);
            }
        }
        skill.ClickSkill(transform, mSkillDetail);
    }

    /// <summary>
    /// 自动隐藏loading
    /// </summary>
    /// <returns></returns>
    IEnumerator AutoHideLoading()
    {
        while (true)
        {
            if (skillIcon.mainTexture != null)
            {
                break;
            }
            // Yields for one frame before checking the texture again.
            yield return 1;
        }
        mLoading.SetActive(false);
    }
}
