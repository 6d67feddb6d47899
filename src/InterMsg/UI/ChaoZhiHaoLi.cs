/*
 * Shows a two-item reward panel driven by a server talk message. Awake registers for NPC
 * talk-window messages and sends the opening request. A reply with window UITrigger and talk id 0
 * reaches Init, which loads the animation frames, creates one grid item per listed entry and
 * starts a GetItemTexture coroutine for each. GetItemTexture retries every 0.5 s until the item
 * description is cached. It then fills the left side for entry 0 or the right side for entry 1,
 * and starts the frame cycling and iTween bobbing. LQ sends the stored reply text back, and
 * OnDestroy removes the listener and stops both tweens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using UnityEngine;
using InterMsg;
using AF.Analytics;
using ImageSet;
using AFEngine;

public class ChaoZhiHaoLi : MonoBehaviour  {
    public Transform Item;
    public UIGrid mGrid;
    public ButtonEffect mEffect;
    public UILabel LeftName;
    public UILabel RightName;
    public UILabel LeftZDL;
    public UILabel RightZDL;
    public UITexture LeftSQ;
    public UITexture RightSJ;
    /// <summary>
    /// Frame counters for the left and right animations. ShowAnim1 and ShowAnim2 keep each within
    /// 0..3.
    /// </summary>
    private int Anim1State = 0;
    private int Anim2State = 0;
    /// <summary>
    /// Text before the first '#' of the Init message, sent back unchanged by LQ.
    /// </summary>
    private string BTMsg = null;
    /// <summary>
    /// Inner IDs of the left and right items, used as key prefixes into AnimTexture. They stay
    /// unset until GetItemTexture resolves entries 0 and 1.
    /// </summary>
    private string LeftICONID = null;
    private string RightICONID = string.Empty;
    /// <summary>
    /// iTween bob settings: the texture moves MoveDistance local units up over MoveTime seconds,
    /// then ping-pongs back indefinitely.
    /// </summary>
    private float MoveTime = 0.7f;
    private float MoveDistance = 10f;
    /// <summary>
    /// Animation frames keyed as "&lt;innerID&gt;_&lt;frame&gt;", with frame 0..3, filled by
    /// AddAnimTexture.
    /// </summary>
    Dictionary<string, Texture> AnimTexture = new Dictionary<string, Texture>();

    void Awake()
    {
        // The listener is added before the request is sent, so a reply dispatched on
        // NPCTALK_WINDOW reaches OnNpcTalkWindow.
        MsgDispatch.AddListener((int)(NpcTalkMessage.NPCTALK_WINDOW), OnNpcTalkWindow);

        Global.mInterClient.IconTalk("czhl", string.Empty, "100");
    }

    private void OnNpcTalkWindow(object param)
    {
        // The payload must be a Dictionary<object, object> holding int "windowid", int "talkid"
        // and string "msg". A missing key or a wrong type throws.
        Dictionary<object, object> dic = (Dictionary<object, object>)param;
        int windowid = (int)dic["windowid"];
        int talkid = (int)dic["talkid"];
        string msg = (string)dic["msg"];
        switch (windowid)
        {
            // Only window UITrigger with talk id 0 acts. Every other combination is ignored.
            case (int)(NpcTalkMsgEnum.UITrigger):
                switch (talkid)
                {
                    case 0:
                        Init(msg);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Called every 0.1 s by InvokeRepeating. The counter advances before use, so frames run 1, 2,
    /// 3, 0, 1 and so on.
    /// </summary>
    private void ShowAnim1()
    {
        Anim1State++;
        if (Anim1State > 3)
        {
            Anim1State = 0;
        }
        // If the item's inner ID has no frames loaded, the left texture keeps whatever it showed
        // before.
        if (AnimTexture.ContainsKey(LeftICONID + "_" + Anim1State.ToString()))
        {
            Texture t = AnimTexture[LeftICONID + "_" + Anim1State.ToString()];
            LeftSQ.mainTexture = t;
            LeftSQ.MakePixelPerfect();
        }
    }

    /// <summary>
    /// Mirror of ShowAnim1 for the right texture, using its own counter and RightICONID.
    /// </summary>
    private void ShowAnim2()
    {
        Anim2State++;
        if (Anim2State > 3)
        {
            Anim2State = 0;
        }
        if (AnimTexture.ContainsKey(RightICONID + "_" + Anim2State.ToString()))
        {
            Texture t = AnimTexture[RightICONID + "_" + Anim2State.ToString()];
            RightSJ.mainTexture = t;
            RightSJ.MakePixelPerfect();
        }
    }

    private void AddAnimTexture()
    {
        // Dictionary.Add throws on a duplicate key, so clearing first lets Init run more than
        // once. Only the inner IDs listed here get animated frames.
        AnimTexture.Clear();

        AnimTexture.Add("20020_0", Global.TextAssetToTexture("SQSJ/20020_0"));
        AnimTexture.Add("20020_1", Global.TextAssetToTexture("SQSJ/20020_1"));
        AnimTexture.Add("20020_2", Global.TextAssetToTexture("SQSJ/20020_2"));
        AnimTexture.Add("20020_3", Global.TextAssetToTexture("SQSJ/20020_3"));

        AnimTexture.Add("20021_0", Global.TextAssetToTexture("SQSJ/20021_0"));
        AnimTexture.Add("20021_1", Global.TextAssetToTexture("SQSJ/20021_1"));
        AnimTexture.Add("20021_2", Global.TextAssetToTexture("SQSJ/20021_2"));
        AnimTexture.Add("20021_3", Global.TextAssetToTexture("SQSJ/20021_3"));

        AnimTexture.Add("20022_0", Global.TextAssetToTexture("SQSJ/20022_0"));
        AnimTexture.Add("20022_1", Global.TextAssetToTexture("SQSJ/20022_1"));
        AnimTexture.Add("20022_2", Global.TextAssetToTexture("SQSJ/20022_2"));
        AnimTexture.Add("20022_3", Global.TextAssetToTexture("SQSJ/20022_3"));

        AnimTexture.Add("30010_0", Global.TextAssetToTexture("SQSJ/30010_0"));
        AnimTexture.Add("30010_1", Global.TextAssetToTexture("SQSJ/30010_1"));
        AnimTexture.Add("30010_2", Global.TextAssetToTexture("SQSJ/30010_2"));
        AnimTexture.Add("30010_3", Global.TextAssetToTexture("SQSJ/30010_3"));

        AnimTexture.Add("35010_0", Global.TextAssetToTexture("SQSJ/35010_0"));
        AnimTexture.Add("35010_1", Global.TextAssetToTexture("SQSJ/35010_1"));
        AnimTexture.Add("35010_2", Global.TextAssetToTexture("SQSJ/35010_2"));
        AnimTexture.Add("35010_3", Global.TextAssetToTexture("SQSJ/35010_3"));
    }

    /// <summary>
    /// Expects msg shaped like "A#B_C?...": text after '?' is dropped, A becomes BTMsg, and B, C
    /// and so on are item entries. A message without '#' throws on the [1] index.
    /// </summary>
    private void Init(object msg)
    {
        AddAnimTexture();
        // Example: "ok#101x2_205x1?z" gives BTMsg "ok" and entries "101x2" and "205x1".
        BTMsg = ((string)msg).Split('?')[0].Split('#')[0];
        string[] array = ((string)msg).Split('?')[0].Split('#')[1].Split('_');
        for (int i = 0; i < array.Length; i++)
        {
            if (!string.IsNullOrEmpty(array[i]))
            {
                ItemParam param = new ItemParam();
                param.mParent = this.Item;

                // An entry without 'x' still creates an item with ItemParam's default type and
                // count, but starts no texture coroutine.
                if (array[i].Contains("x") && array[i].Split('x').Length > 1)
                {
                    int.TryParse(array[i].Split('x')[0],out param.mTypeID);
                    int.TryParse(array[i].Split('x')[1], out param.mZipNum);
                    // Unity cannot start a coroutine on an inactive GameObject, so an inactive
                    // panel skips the side display.
                    if (this.gameObject.activeInHierarchy)
                    {
                        // The entry's position is passed on. GetItemTexture uses index 0 for the
                        // left side and 1 for the right, and ignores the rest.
                        StartCoroutine(GetItemTexture(param.mTypeID, i));
                    }
                }

                MsgDispatch.SendMsg((int)(CreateItemMessage.CIM_ORDER_CREATE_ITEM_MSG), param);
            }
        }

        // The grid layout is deferred 0.1 s rather than run in the same call that dispatched the
        // create messages.
        this.Invoke("Reposition", 0.1f);
    }

    void Reposition()
    {
        mGrid.Reposition();
    }

    /// <summary>
    /// Waits waitCount seconds, then looks up the description. When missing, it asks the server and
    /// schedules a fresh copy of itself 0.5 s later, repeating until the entry appears.
    /// </summary>
    IEnumerator GetItemTexture(int TypeID,int index, float waitCount = 0f)
    {
        yield return new WaitForSeconds(waitCount);


        lock (Global.mInterClient.mItemDesp2)
        {
            if (!Global.mInterClient.mItemDesp2.ContainsKey(TypeID))
            {
                Global.mInterClient.GetItemDesp(TypeID);
                StartCoroutine(GetItemTexture(TypeID, index, 0.5f));

            }
            else
            {
                // Only the first two entries drive the side panels. Both cases set the icon ID
                // before starting the frame cycle, so ShowAnim finds its keys.
                switch (index)
                {
                    case 0:
                        LeftICONID = Global.mInterClient.mItemDesp2[TypeID].mInnerID.ToString();
                        this.InvokeRepeating("ShowAnim1", 0f, 0.1f);
                        iTween.MoveTo(LeftSQ.gameObject,iTween.Hash("position", new Vector3(LeftSQ.transform.localPosition.x, LeftSQ.transform.localPosition.y + MoveDistance, LeftSQ.transform.localPosition.z), "islocal", true, "time", MoveTime, "loopType", iTween.LoopType.pingPong));
                        
                        // Quality 1 to 5 each map to a fixed name colour. Any other value gives
                        // white.
                        switch (Global.mInterClient.mItemDesp2[TypeID].mQuality)
                        {
                            case 1:
                                LeftName.color = new Color(0, 177 / 255f, 1f);
                                break;
                            case 2:
                                LeftName.color = new Color(241 / 255f, 0, 1f);
                                break;
                            case 3:
                                LeftName.color = new Color(1, 250 / 255f, 0, 1f);
                                break;
                            case 4:
                                LeftName.color = new Color(1, 132 / 255f, 0, 1f);
                                break;
                            case 5:
                                LeftName.color = new Color(1, 0, 0, 1f);
                                break;
                            default:
                                LeftName.color = Color.white;
                                break;
                        }

                        LeftName.text = Global.mInterClient.mItemDesp2[TypeID].mName;
                        LeftZDL.text = Global.mInterClient.mItemDesp2[TypeID].mComatEffectiveness.ToString();
                        break;
                    case 1:
                        RightICONID = Global.mInterClient.mItemDesp2[TypeID].mInnerID.ToString();
                        this.InvokeRepeating("ShowAnim2", 0f, 0.1f);
                        iTween.MoveTo(RightSJ.gameObject, iTween.Hash("position", new Vector3(RightSJ.transform.localPosition.x, RightSJ.transform.localPosition.y + MoveDistance, RightSJ.transform.localPosition.z), "islocal", true, "time", MoveTime, "loopType", iTween.LoopType.pingPong));

                        switch (Global.mInterClient.mItemDesp2[TypeID].mQuality)
                        {
                            case 1:
                                RightName.color = new Color(0, 177 / 255f, 1f);
                                break;
                            case 2:
                                RightName.color = new Color(241 / 255f, 0, 1f);
                                break;
                            case 3:
                                RightName.color = new Color(1, 250 / 255f, 0, 1f);
                                break;
                            case 4:
                                RightName.color = new Color(1, 132 / 255f, 0, 1f);
                                break;
                            case 5:
                                RightName.color = new Color(1, 0, 0, 1f);
                                break;
                            default:
                                RightName.color = Color.white;
                                break;
                        }

                        RightName.text = Global.mInterClient.mItemDesp2[TypeID].mName;
                        RightZDL.text = Global.mInterClient.mItemDesp2[TypeID].mComatEffectiveness.ToString();
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Sends the stored BTMsg text through the same talk channel Awake used.
    /// </summary>
    public void LQ()
    {
        Global.mInterClient.IconTalk("czhl", string.Empty,BTMsg);
    }

    void OnDestroy()
    {
        // Unregisters so a destroyed panel no longer receives talk messages, then halts the
        // looping tweens.
        MsgDispatch.RemoveListener((int)(NpcTalkMessage.NPCTALK_WINDOW), OnNpcTalkWindow);

        iTween.Stop(LeftSQ.gameObject);
        iTween.Stop(RightSJ.gameObject);
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
}
