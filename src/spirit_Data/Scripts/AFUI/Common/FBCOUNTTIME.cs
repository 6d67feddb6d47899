/*
 * Runs a countdown window for an instance and shows the time left as "mm:ss", or as "hh:mm:ss"
 * when at least an hour remains. setData reads the limit and title from the open parameter and may
 * place the window or a floor label depending on the current map. Update then refreshes the labels
 * and progress slider twice a second and broadcasts the remaining fraction. When time runs out it
 * closes itself and the PK countdown window; in PK mode it opens that PK window eight seconds
 * before the end.
 */
using UnityEngine;
using System.Collections.Generic;
using AFEngine;
using InterMsg;

public class FBCOUNTTIME : AFEngine.AFUI {
	public UILabel time,title;
	private int limittime;
	private float counttime; 
	private int lefttime;
	private int hour;
	private int min;
	private int sec;
	private string displayhour;
	private string displaymin;
	private string displaysec;
    private float dealtime;
	private bool initflag;
    private bool isPKType;
    private bool PKStart;
    private UIMsgReceive mUIMsgReceive;
    public GameObject Res_Time;
    public GameObject TimeAnchor;
    public UILabel mTime;
    public UISlider mTimeProgress;

    /// <summary>
    /// Payload broadcast with message 32810: the shown time text and the remaining fraction, from 1
    /// down to 0.
    /// </summary>
    public struct FBTimeParam
    {
        public string text;
        public float value;
    }

    /// <summary>
    /// If there is no client or map, setData is never run, so initflag stays false and Update does
    /// nothing.
    /// </summary>
    public override void AFUIInit(object param)
	{
		if(Global.mInterClient == null)
			return;

		if(Global.mInterClient.mMap == null)
			return;
        mUIMsgReceive = GameObject.Find("UI").GetComponent<UIMsgReceive>();
		setData(param);
    }

    void Start()
    {
        // Start runs after AFUIInit, so this parent and position apply first; the map checks in
        // setData do not override them.
        gameObject.transform.parent = Global.uiMsgReceive._GamePanelController.rotaryAnchor.transform;
        gameObject.transform.localPosition = new Vector3(-75, 397, 0);
    }

    public void setData(object data)
    {
        title.gameObject.SetActive(false);
        // Expects a Dictionary holding an int "limittime" in seconds and a string "msg". A limit
        // of 0 closes the window instead of counting.
        Dictionary<object, object> mydata = (Dictionary<object, object>)data;
        limittime =(int)mydata["limittime"];
	    if(limittime != 0)
	    {
	        title.text = (string)mydata["msg"];
            if ((string)mydata["msg"] == "竞猜倒计时")
            {
                isPKType = true;
            }
            counttime = 0.0f;
			dealtime = 0.0f;
			initflag = true;

            if (Global.mInterClient.mMap.mMapFile == "zyz")
            {
                if (mUIMsgReceive != null)
                {
                    // On the "zyz" map, the window sits beside the left panel.
                    transform.parent = mUIMsgReceive.LeftPanel.transform.parent;
                    transform.localPosition = new Vector3(500, -50, 0);
                }
            }
            if (Global.mInterClient.mMap.mMap_ID.Contains("ryzt"))
            {
                // The anchor is created only once and is then reused by later setData calls, which
                // each add another floor label under it.
                if (TimeAnchor == null && mUIMsgReceive != null)
                {
                    TimeAnchor = new GameObject();
                    TimeAnchor.transform.parent = mUIMsgReceive.Windows.transform;
                    TimeAnchor.transform.localScale = Vector3.one;
                    UIAnchor uIAnchor = TimeAnchor.AddComponent<UIAnchor>();
                    uIAnchor.uiCamera = UICamera.mainCamera;
                    uIAnchor.side = UIAnchor.Side.Top;
                    uIAnchor.relativeOffset = new Vector2(0, -0.24f);
                }
                string label = title.text;
                if (!string.IsNullOrEmpty(label))
                {
                    // Swaps the "第" and "层" characters for "D" and "L" before the text goes to the
                    // floor label.
                    label = label.Replace("第", "D");
                    label = label.Replace("层", "L");
                }
                GameObject go = Instantiate(Res_Time) as GameObject;
                go.transform.parent = TimeAnchor.transform;
                go.transform.localScale = Vector3.one;
                // Starts off-screen. The label's own Start later moves it to x 0, 200 units below
                // the anchor.
                go.transform.localPosition = new Vector3(-Screen.width, 0, 0);
                ShenShiZhiTaLevel ShenShiZhiTaLevel = go.GetComponent<ShenShiZhiTaLevel>();
                ShenShiZhiTaLevel._Label.fontSize = 24;
                ShenShiZhiTaLevel._Label.text = label;
                ShenShiZhiTaLevel.Anchor = TimeAnchor.transform;
            }
	    }
	    else
            AFUIManager.GetInstance().Close("fbcounttime");
    }
    void Update () 
	{
	    if(!initflag) 
	        return;

	    // Dividing by timeScale undoes game-speed scaling, so the countdown follows real time.
	    counttime+= Time.deltaTime / Time.timeScale;
	    dealtime += Time.deltaTime / Time.timeScale;
		if(dealtime >= 0.5f)
		{
			dealtime = 0.0f;
		    // Counting continues while the whole elapsed seconds do not exceed the limit. Example:
		    // limittime 3725 and counttime 100.3 give lefttime 3625, so hour is 1, min is 0 and
		    // sec is 25, shown as "01:00:25".
		    if(limittime >= (int)counttime)
		    {
		        lefttime = limittime - (int)counttime;
		        min = (lefttime % 3600) / 60;
		        hour = lefttime / 3600;
		        sec = lefttime % 60;
		        if(hour < 10) displayhour = "0"+hour;
		        else displayhour = "" + hour;
		        if(min < 10) displaymin = "0"+min;
		        else displaymin = "" + min;
		        if(sec < 10) displaysec = "0"+sec;
		        else displaysec = "" + sec;
                if (displayhour != "00")
                {
		            time.text = displayhour + ":" + displaymin + ":" + displaysec;
                }
                else
		        {
		            time.text =  displaymin + ":" + displaysec; 
                    // The PK countdown is triggered only when the hour part is zero and the text
                    // reads exactly "00:08".
                    if (isPKType && time.text == "00:08")
                    {
                        PKStart = true;
                    }
                }

                mTime.text = time.text;
                // The slider shows elapsed time as a fraction of the limit, using the fractional
                // counttime.
                mTimeProgress.value = 1f - (limittime - counttime) / limittime;
                FBTimeParam param;
                param = new FBTimeParam();
                param.text = mTime.text;
                param.value = (float)lefttime / limittime;
                MsgDispatch.SendMsg(32810, param, false);
			}
			else
			{
				// On expiry, auto-fight is switched off and both countdown windows are closed.
				DisplayMap.mAutoFightState = 0;
                AFUIManager.GetInstance().Close("fbcounttime");
                PKStart = false;
                AFUIManager.GetInstance().Close("pkcounttime");
            }
        }
        // The PK window is opened here, outside the half-second block, and the flag is cleared
        // first so that this frame opens it only once.
        if (PKStart)
        { 
            PKStart = false;
            AFUIManager.GetInstance().Open("pkcounttime", null, null);
        }
    }
}
