/*
 * Animates four buttons (up, left, down, right) into the big button's position and back out, using
 * iTween moves. PlayButtonAnimation resets the completion counter and calls BeginCD and
 * CheckActive on each button. It then saves the four local positions and tweens each button onto
 * big. Each finished tween sends MoveOver to this object, and once the counter reaches three
 * MoveOver hides the object, restores the saved positions and runs the stored callback.
 * PlayOutAnimation snaps each button onto big, tweens it back to where it stood and activates the
 * object. Both paths write the same saved positions, so a new run overwrites what an earlier one
 * stored.
 */
using UnityEngine;
using System.Collections;

public class SkillSettingButtonParent : MonoBehaviour {
    /// <summary>
    /// Signature of the callback MoveOver runs after the inward slide, once the buttons have been
    /// put back.
    /// </summary>
    public delegate void MoveOverCallBack();

    // 滑动的持续时间
    private const float slideTime = 0.1f;

	public Transform up;
	public Transform left;
	public Transform down;
	public Transform right;
	public Transform big;
    /// <summary>
    /// Count of inward tweens that have reported completion in the current run; PlayButtonAnimation
    /// sets it to 0 and MoveOver reads it.
    /// </summary>
    private int countFinished;

    /// <summary>
    /// Local positions captured before a slide, so MoveOver can return the buttons to their places
    /// after they have moved onto the big button.
    /// </summary>
    private Vector3 saveUpPos;
    private Vector3 saveLeftPos;
    private Vector3 saveDownPos;
    private Vector3 saveRightPos;

    private MoveOverCallBack callback;

    public void PlayButtonAnimation(MoveOverCallBack callback)
    {
        this.callback = callback;
        countFinished = 0;
        DoSlide();
    }

    public void PlayOutAnimation()
    {
        DoSlideOut();
    }

    private void DoSlide()
    {
        SkillSettingButton comupManager = up.GetComponent<SkillSettingButton>();
        SkillSettingButton comleftManager = left.GetComponent<SkillSettingButton>();
        SkillSettingButton comdownManager = down.GetComponent<SkillSettingButton>();
        SkillSettingButton comrightManager = right.GetComponent<SkillSettingButton>();
        comupManager.BeginCD(0.01f);
        comleftManager.BeginCD(0.01f);
        comdownManager.BeginCD(0.01f);
        comrightManager.BeginCD(0.01f);
        comupManager.CheckActive();
        comleftManager.CheckActive();
        comdownManager.CheckActive();
        comrightManager.CheckActive();
		// The positions are stored before the tweens start; stored later, they would hold
		// in-flight or final positions and MoveOver would not undo the slide.
		saveUpPos   = up.localPosition;
		saveLeftPos = left.localPosition;
		saveDownPos = down.localPosition;
		saveRightPos= right.localPosition;
		SlideButton(up, "up");
		SlideButton(left, "left");
		SlideButton(down, "down");
		SlideButton(right, "right");
    }

    private void DoSlideOut()
    {
		saveUpPos   = up.localPosition;
		saveLeftPos = left.localPosition;
		saveDownPos = down.localPosition;
		saveRightPos= right.localPosition;
        SliderButtonOutImpl(up);
        SliderButtonOutImpl(left);
        SliderButtonOutImpl(down);
        SliderButtonOutImpl(right);
        gameObject.SetActive(true);
    }

    private void SlideButton(Transform target, string direction)
    {
        // Every direction gets the same destination, the big button's local position.
        Vector3 targetPos = big.localPosition;
        // 当前技能位置-滑到技能的目标位置
        SliderButtonImpl(target, targetPos);
    }

    private void SliderButtonImpl(Transform target, Vector3 targetPos)
    {
        // "islocal" makes iTween treat the position as a local position, matching the
        // localPosition values saved and restored here. "oncomplete" with "oncompleteTarget" sends
        // MoveOver to this object when each tween ends.
        Hashtable hash = iTween.Hash("position", targetPos, "time", slideTime, "islocal", true,
        "EaseType", iTween.EaseType.linear, "oncomplete", "MoveOver", "oncompleteTarget", gameObject);
        iTween.MoveTo(target.gameObject, hash);
    }

    private void SliderButtonOutImpl(Transform target)
    {
        // The current place is kept as the tween's end point and the button jumps onto big, so it
        // appears to fly out from big back to its own spot.
        Vector3 target_pos = target.localPosition;
        target.localPosition = big.localPosition;
        Hashtable hash = iTween.Hash("position", target_pos, "time", slideTime, "islocal", true,
        "EaseType", iTween.EaseType.linear, "oncomplete", "MoveOutOver", "oncompleteTarget", gameObject);
        iTween.MoveTo(target.gameObject, hash);
    }

    private void MoveOutOver()
    {

    }

    private void MoveOver()
    {
        countFinished++;
        // At three completions the run ends: the object is hidden, the buttons go back to their
        // saved places and the callback, if set, runs.
        if (countFinished >= 3)
        {
            gameObject.SetActive(false);
            up.localPosition = saveUpPos;
            left.localPosition = saveLeftPos;
            down.localPosition = saveDownPos;
            right.localPosition = saveRightPos;

            if(callback != null)
                callback();
        }
    }
}
