/*
 * Shows a success popup that positions itself and closes the "afmenu" UI if the "转生使者" window is
 * open. After 0.2 s it pops the title in, then moves it upward. Separately, after mDestroyTime
 * seconds, it fades each particle's tint alpha every frame until all are invisible, stops the
 * title tween and closes itself through the UI manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class zhuanshengsucess : MonoBehaviour {

    //恭喜提升升级
    public GameObject mLevelTitle;

    //特效缩放的时间
    public float mDestroyTime = 3.0f;

    //特效列表
    public List<GameObject> mParticle = new List<GameObject>();
	
	void Start () 
    {
        //设置坐标
        gameObject.transform.localPosition = new Vector3(22, -349, -40);

        if(AfWindowMgr.Instance.isOpen("转生使者"))
        {
            AFUIManager.GetInstance().Close("afmenu");
        }

        //开启销毁特效倒计时
        StartCoroutine(DelayDestroy());
        // Invoke calls delay by its string name, so renaming delay stops the title from ever
        // appearing.
        Invoke("delay",0.2f);

    }
    
    private void delay()
    {
        //从小变大
        mLevelTitle.SetActive(true);
        // When this 0.4 s scale ends, iTween calls RemoveLevelTitle on this object by name.
        iTween.ScaleTo(mLevelTitle, iTween.Hash("scale", Vector3.one, "time", 0.4f, "islocal", true, "EaseType", iTween.EaseType.easeOutBack, "oncomplete", "RemoveLevelTitle", "oncompleteTarget", gameObject));
    }
    /// <summary>
    /// 销毁特效倒计时
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayDestroy()
    {
        // Timed from Start: with 3 s, the fade begins after the title's 0.2 + 0.4 + 1.0 + 0.6 =
        // 2.2 s of motion.
        yield return new WaitForSeconds(mDestroyTime);

        StartCoroutine(ScaleHander());
    }

    /// <summary>
    /// 缩小消失
    /// </summary>
    /// <returns></returns>
    IEnumerator ScaleHander()
    {
        bool handering = true;
        float offset = 0.05f;

        while (handering)
        {
            // The loop runs again only if some particle still had alpha above zero after this
            // frame's step.
            handering = false;

            //修改透明度
            for (int i = 0; i < mParticle.Count; i++)
            {
                if (mParticle[i].GetComponent<Renderer>().material.GetColor("_TintColor").a > 0)
                {
                    // Each frame removes 0.05 alpha, so an alpha of 1 reaches zero in about 20
                    // frames.
                    Color _color = mParticle[i].GetComponent<Renderer>().material.GetColor("_TintColor") - new Color(0, 0, 0, offset);
                    mParticle[i].GetComponent<Renderer>().material.SetColor("_TintColor", _color);

                    if (mParticle[i].GetComponent<Renderer>().material.GetColor("_TintColor").a > 0)
                    {
                        handering = true;
                    }
                }
            }

            yield return null;
        }

        //停止所有动作
        iTween.Stop(mLevelTitle);

        //所有效果消失后，删除自己
        AFUIManager.GetInstance().Close("zhuanshengsuccessprefab");
    }

    /// <summary>
    /// 从中心shanchu
    /// </summary>
    void RemoveLevelTitle()
    {
        //恭喜等级移动
        iTween.MoveTo(mLevelTitle, iTween.Hash("position", new Vector3(-22, 900f, 0f), "time", 0.6f, "islocal", true, "EaseType", iTween.EaseType.linear, "delay", 1.0f));
    }
}
