/*
 * Plays one gain animation per liveness increase, one at a time. TryPlayAnimation queues the
 * amount while another animation runs; otherwise it waits and starts AddLivenessAnim, which slides
 * the panel in and shows the plus amount. The tween callbacks MoveAddLab and PlayFinished then fly
 * the star to its target, destroy it, and call TryNextAnimation. TryNextAnimation plays the next
 * queued amount or clears isPlayingAnimation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LivenessAnimation : MonoBehaviour {
    public static LivenessAnimation Instance;

    public GameObject animationParent;
    public GameObject animationPrefab;
    public UILabel livenessLabel;
    public Transform RiChangButtonOnScene;//如果没开启场景显示日常，就获取这个，如果开启了，就获取场景上的那个
    public Transform redArrowOnScene;
    private GameObject mAddAnimStar;
    /// <summary>
    /// Cleared only in TryNextAnimation, once the queue is empty.
    /// </summary>
    private bool isPlayingAnimation = false;

    private Queue<int> addQueue = new Queue<int>();

	void Awake () {
        Instance = this;
	}
	
    public void TryPlayAnimation(int addNumber)
    {
        if (isPlayingAnimation)
        {
            addQueue.Enqueue(addNumber);
            return;
        }
        isPlayingAnimation = true;
        float waitTime = 1;
        //第一次进场景动画稍微延后
        if (DisplayMap.mIsFirstInGame)
        {
            // The first animation waits 3 seconds on the first entry into the game and 1 second
            // otherwise; queued amounts always use the default 1 second.
            waitTime += 2;
        }
        StartCoroutine(AddLivenessAnim(addNumber, waitTime));
    }

    IEnumerator AddLivenessAnim(int addNumber, float waittime = 1)
    {
        //等待动画
        yield return new WaitForSeconds(waittime);
        animationParent.SetActive(true);
        animationParent.transform.localPosition = new Vector3(-407, -280);
        mAddAnimStar = GameObject.Instantiate(animationPrefab) as GameObject;
        mAddAnimStar.transform.parent = animationParent.transform;
        mAddAnimStar.transform.localScale = new Vector3(780, 780, 1);
        mAddAnimStar.transform.localPosition = new Vector3(43, 10);
        livenessLabel.text = "+" + addNumber.ToString();
        Vector3 vector3 = new Vector3(-347, -280);
        iTween.MoveTo(animationParent, iTween.Hash("position", vector3, "islocal", true, "time", 1f, "EaseType", iTween.EaseType.easeOutBack,
                            "oncomplete", "MoveAddLab", "oncompletetarget", gameObject));
    }

    void MoveAddLab()
    {
        Vector3 targetTran = Vector3.zero;
        // The star flies, in world space, to the daily button when the minimap's right-top area is
        // shown, and to the red arrow otherwise.
        if (Global.uiMsgReceive.littleMap.ShowRightTop)
        {
            targetTran = RiChangButtonOnScene.position;
        }
        else
        {
            targetTran = redArrowOnScene.position;
        }

        mAddAnimStar.SetActive(true);
        iTween.MoveTo(mAddAnimStar, iTween.Hash("position", targetTran, "time", 2f, "EaseType", iTween.EaseType.linear,
                            "oncomplete", "PlayFinished", "oncompletetarget", gameObject));
    }

    void PlayFinished()
    {
        animationParent.SetActive(false);
        Destroy(mAddAnimStar);
        TryNextAnimation();
    }

    void TryNextAnimation()
    {
        if (addQueue.Count <= 0)
        {
            isPlayingAnimation = false;
            return;
        }
        else
        {
            StartCoroutine(AddLivenessAnim(addQueue.Dequeue()));
        }
    }

}
