/*
 * Keeps a singleton queue of notices and shows at most five of them at once, stacked upward from y
 * = 330 in 96-unit steps. ParseXmlAndTween takes the notice that was just registered with
 * SetNewFunctionNotice, drops it if its Key is already known, and queues it, sliding it in when
 * fewer than five are showing. CloseTween(GameObject) removes a shown notice and then either
 * promotes the next waiting one or slides the notices above it down. The destroy field carries the
 * closed notice's position into the reflow methods.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewFunctionNoticeController : MonoBehaviour
{
    const int MAX_NOTICE_COUNT = 5;
    const int INCREASE = 96;
    const float STARTY = 330;
    public const float TWEEN_TIME = 0.2f;
    public const float FIXED = -0.2f;
    private List<GameObject> _showNotices;
    private Queue<GameObject> _waitNotices;
    private NewFunctionNotice _notice;
    private static NewFunctionNoticeController _newFuncControl;
    private GameObject destroy;
    private List<string> _keys = new List<string>();

    /// <summary>
    /// Set in Awake, so the last controller to wake is the one returned; the setter does nothing.
    /// </summary>
    public static NewFunctionNoticeController Instance
    {
        get
        {
            return _newFuncControl;
        }
        private set
        { }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void Awake()
    {
        _newFuncControl = this;
        _waitNotices = new Queue<GameObject>();
        _showNotices = new List<GameObject>();
    }

    /// <summary>
    /// Keys are kept until their notice closes or ClearAll runs, so the same feature cannot be
    /// queued twice while a notice for it exists.
    /// </summary>
    public void ParseXmlAndTween(string xml)
    {
        GameObject obj = _notice.ParseXml(xml);

        string key = _notice.Key;

        if (_keys.Contains(key))
        {
            Destroy(obj);
            obj = null;
        }
        else
        {
            _keys.Add(key);
        }

        if (obj != null)
        {
            _waitNotices.Enqueue(obj);

            if (_showNotices.Count < 5)
            {
                _showNotices.Add(obj);
                AddNoticeAndTween();
            }
        }
    }

    void AddNoticeAndTween()
    {
        GameObject obj = _waitNotices.Peek();
        TweenAdd(obj);
        _waitNotices.Dequeue();
    }

    /// <summary>
    /// Every new notice slides linearly to the bottom slot (STARTY) in 0.4 s, while TweenShowUp
    /// pushes the older ones upward.
    /// </summary>
    void TweenAdd(GameObject go)
    {
        iTween.MoveTo(go, iTween.Hash("y", STARTY, "easeType", "linear", "islocal", true, "time", 0.4f));
        TweenShowUp();
    }

    /// <summary>
    /// The first target is the top slot for the current count: with three shown it is 330 + 96 × 2
    /// = 522. The last entry is the newcomer and is skipped, and each older notice at or below the
    /// target moves to it after a delay, the target dropping 96 each time. For [A, B, C] this moves
    /// A to 522 and B to 426 while C moves to 330.
    /// </summary>
    public void TweenShowUp()
    {
        float destinationY = STARTY + INCREASE * (_showNotices.Count - 1);//动画的y轴值

        if (destroy != null)
        {
            destinationY = destroy.transform.localPosition.y;
        }

        for (int i = 0; i < _showNotices.Count - 1; i++)
        {
            GameObject go = _showNotices[i];

            if (go == null)
                continue;

            float goY = go.transform.localPosition.y;

            if (goY <= destinationY)
            {
                StopLastItween(go);
                iTween.MoveTo(go, iTween.Hash("y", destinationY, "easeType", "linear", "islocal", true, "time", TWEEN_TIME, "delay", TWEEN_TIME));
                destinationY -= INCREASE;
            }
        }
    }

    public static void StopLastItween(GameObject go)
    {
        iTween tween = go.GetComponent<iTween>();
        if (tween != null)
        {
            iTween.Stop(go);
        }
    }

    public void SetNewFunctionNotice(NewFunctionNotice notice)
    {
        _notice = notice;
    }

    /// <summary>
    /// destroy is set before the reflow so that the reflow can read its position, and Destroy only
    /// takes effect at the end of the frame, so that position is still valid. Removing the Key lets
    /// the same feature be noticed again.
    /// </summary>
    public void CloseTween(GameObject go)
    {
        destroy = go;
        CloseTween();
        _keys.Remove(go.GetComponent<NewFunctionNotice>().Key);
        Destroy(destroy);

        if (_showNotices.Count == 0)
        {
            gameObject.SetActive(false);
        }
    }

    void CloseTween()
    {
        if (!_showNotices.Contains(destroy))
        {
            return;
        }

        _showNotices.Remove(destroy);

        if (_waitNotices.Count > 0)
        {
            GameObject o = _waitNotices.Peek();
            _waitNotices.Dequeue();
            _showNotices.Add(o);
            TweenAdd(o);
        }
        else
        {
            TweenShowDown();
        }
    }

    /// <summary>
    /// Each shown notice above the closed one moves down by one 96-unit slot, which closes the gap.
    /// </summary>
    void TweenShowDown()
    {
        foreach (GameObject go in _showNotices)
        {
            if (go == null)
                continue;

            float goY = go.transform.localPosition.y;

            if (goY > destroy.transform.localPosition.y)
            {
                StopLastItween(go);
                float destinationY = go.transform.localPosition.y - INCREASE;
                iTween.MoveTo(go, iTween.Hash("y", destinationY, "easeType", "easeInOutExpo", "islocal", true, "time", TWEEN_TIME));
            }
        }
    }

    /// <summary>
    /// Clearing _keys lets any feature be noticed again after the reset.
    /// </summary>
    public void ClearAll()
    {
        foreach (GameObject o in _showNotices)
        {
            Destroy(o);
        }

        foreach (GameObject o in _waitNotices)
        {
            Destroy(o);
        }

        _showNotices.Clear();
        _waitNotices.Clear();
        _keys.Clear();
    }
}
