/*
 * Shows the main character's experience as a percentage bar that counts up one percent per frame.
 * Messages drive it: a screen change rescales the bar to the width between the anchors, and an
 * experience change sets targetInt. The AddExp coroutine then walks nowExp toward targetInt,
 * wrapping past full back to 0. isGrowing keeps a single coroutine running, and OnEnable restarts
 * it when the target changed while the object was inactive.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using AFEngine;
public class ExpController : MonoBehaviour
{
    public Transform leftAnchor;
    public Transform rightAnchor;
    public Transform expTransform;
    public UILabel tip;
    private bool isGrowing;
    private int nowExp;
    private int targetInt;

    void Awake()
    {
        MsgDispatch.AddListener(ActionDef.MainUIScreenChange, AdjustScreen);
        MsgDispatch.AddListener(ActionDef.MainCharacterExperienceChange, UpdateExperience);
    }
    void OnEnable()
    {
        if (!isGrowing && nowExp != targetInt)
        {
            isGrowing = true;
            StartCoroutine(AddExp());
        }
    }
    void OnDisable()
    {
        isGrowing = false;
    }
    void OnDestroy()
    {
        MsgDispatch.RemoveListener(ActionDef.MainUIScreenChange, AdjustScreen);
        MsgDispatch.RemoveListener(ActionDef.MainCharacterExperienceChange, UpdateExperience);
    }

    void AdjustScreen(object param)
    {
        float parentLength = rightAnchor.localPosition.x - leftAnchor.localPosition.x;
        // Width relative to a 1280-unit layout, e.g. anchors at -700 and 700 give 1400 / 1280 =
        // 1.09375.
        float transformPer = parentLength / 1280f;
        transform.localScale = new Vector3(transformPer, 1, 1);
    }

    void UpdateExperience(object param = null)
    {
        // A zero next-level requirement would divide by zero, so the update is skipped.
        if (Global.mInterClient.mMainCharacter.mExperienceNext == 0)
        {
            return;
        }
        else
        {
            float target = (float)Global.mInterClient.mMainCharacter.mExperience / (float)Global.mInterClient.mMainCharacter.mExperienceNext;
            if (target > 1)
            {
                target = 1;
            }
            AutoGoTarget(target);
        }
    }

    private void AutoGoTarget(float target)
    {
        // Truncated percent, e.g. 450 / 1000 gives 45.
        targetInt = (int)(target * 100);
        if (targetInt == nowExp)
        {
            ChangeExpPer(targetInt);
            return;
        }
        // A running AddExp rereads targetInt on each step, so it heads for the new value.
        if (isGrowing)
        {
            return;
        }
        // Coroutines cannot start on an inactive object; OnEnable picks the change up later.
        if (this.gameObject.activeInHierarchy)
        {
            isGrowing = true;
            StartCoroutine(AddExp());
        }
    }

    IEnumerator AddExp()
    {
        while (nowExp != targetInt)
        {
            nowExp++;
            ChangeExpPer(nowExp);
            // Moving to a lower target, e.g. from 80 to 20 after a level-up, climbs past the
            // limit, resets to 0 and then continues to 20.
            if (nowExp > Global.INT_ONE_HUNDERED)
            {
                nowExp = 0;
                ChangeExpPer(0);
            }
            // Waits one frame per percent.
            yield return 1;
        }
        isGrowing = false;
    }

    void ChangeExpPer(int nowExp)
    {
        TransformUtil.SetScaleX(expTransform, nowExp / 100f);
        tip.text = nowExp.ToString() + "%";
    }
}
