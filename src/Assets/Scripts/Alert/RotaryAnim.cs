/*
 * Moves a UI widget's local position from srcPos to desPos and its alpha from srcAlpha to desAlpha
 * over duration seconds, after an optional delay. Start works out a constant speed and puts the
 * widget at the start values. Update then adds per-frame steps. At the end it sets the exact end
 * values, removes this component and fires completed. With autoDisable the object is also hidden
 * and its child colliders are turned off.
 */
using System;
using UnityEngine;
using InterMsg;
public class RotaryAnim : MonoBehaviour
{
    public Vector3 desPos = new Vector3(0, 0, 0);
    
    public Vector3 srcPos = Vector3.zero;			//起始位置
    
    public float desAlpha;
    
    public float srcAlpha = 1;

	public float duration = 0.25f;					//运行的总时间
	
    public int panelDepth = 1;                      //层级

	public bool autoDisable = false;				//是否自动禁用
    
    public float delay;								//延迟时间

    /// <summary>
    /// Invoked once, on the frame the tween finishes.
    /// </summary>
    public System.Action completed;

    private UIWidget uiWidget;
    
    private float time = 0;							//当前运行时间

    private float distance;							//当前会移动的距离

    private void Start()
    {
        uiWidget = gameObject.GetComponent<UIWidget>();
        uiWidget.depth = panelDepth;

        dir = (desPos - this.srcPos).normalized;        //方向
        distance = (desPos - this.srcPos).magnitude;    //长度
        // For srcPos (0,0,0), desPos (0,100,0) and duration 0.25, speed is 400 units per second,
        // about 6.7 units per frame at 60 fps.
        speed = distance / duration;                    //速度是单位/秒
        
        transform.localPosition = this.srcPos;
        uiWidget.alpha = this.srcAlpha;
    }

    private float speed;
    private Vector3 dir;

    void Update()
    {
        // While delay is positive, the countdown is the only work done and the elapsed time does
        // not start.
        if(delay > 0)
        {
            delay -= Time.deltaTime;
            return;
        }
        
        time += Time.deltaTime;
       
        if (time <= duration)
        {
            float delta = Time.deltaTime * speed;
            Vector3 move = dir * delta;
            transform.localPosition += move;
            
            // Alpha changes linearly too: from 1 to 0 over 0.25 s it drops by 4 per second.
            float d = (desAlpha - srcAlpha) / duration * Time.deltaTime;
            uiWidget.alpha += d;
        }
        else
        {
            // Per-frame steps rarely add up to the exact distance, so the end values are set
            // directly.
            transform.localPosition = desPos;
            uiWidget.alpha = desAlpha;
            // Destroy removes only this component and waits until the end of the frame, so the
            // lines below still run.
            Destroy(this);
            if (autoDisable)
            {
                CloseButtonsPanel(gameObject);
            }

            if (completed != null)
                completed.Invoke();
        }
    }
    
    private void CloseButtonsPanel(GameObject panel)
    {
        panel.SetActive(true);
        UIWidget uiWidget = panel.GetComponent<UIWidget>();
        if (uiWidget != null)
        {
            uiWidget.alpha = 0;
        }
        
        this.gameObject.SetActive(false);
        // Turning off the child colliders stops the hidden panel from taking clicks.
        BoxCollider[] boxCols = panel.GetComponentsInChildren<BoxCollider>();
        for (int i = 0; i < boxCols.Length; i++)
        {
            boxCols[i].enabled = false;
        }
        RotaryButton[] rotaryButtons = panel.GetComponentsInChildren<RotaryButton>();
        for (int i = 0; i < rotaryButtons.Length; i++)
        {
        }
    }
}
