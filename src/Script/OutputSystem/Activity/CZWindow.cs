/*
 * Runs the recharge window. Awake subscribes to NPC-talk messages, requests the shop background
 * with "shopbg", starts spinning the background as a loading indicator and builds the tier tiles
 * from a fixed tier list. A shop reply with talk ID 1 reaches SetBGTex. SetBGTex loads the
 * background image from the local cache or downloads and caches it, then stops the spin, and can
 * also store a link event for clicks. OnDestroy removes the listener that Awake added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

public class ChongZhi : MonoBehaviour
{
    public GameObject arrowUp;
    public GameObject arrowDown;
    public UISlider slider;
    public UILabel DuiHuanLvLabel;
    public UITexture BackGround;
    public Transform RightPanel;
    public GameObject CZPrefab;
    public UIGrid mGrid;

    private string ADTexEvent = string.Empty;

    public void OnSliderChanged()
    {
        // Away from either end both arrows show: the up arrow from 0.1 and the down arrow up to
        // 0.9.
        arrowUp.SetActive((slider.value >= 0.1f));
        arrowDown.SetActive((slider.value <= 0.9f));
    }
    void Awake()
    {
        MsgDispatch.AddListener((int)enMsgType.NpcTalkWindow, OnNpcTalkWindow);
        Global.mInterClient.IconTalk("shopbg", string.Empty, "101");
        // 初始加载贴图
        InvokeRepeating("Loading", 0f, 0.01f);

        Init();
    }
    void OnDestroy()
    {
        MsgDispatch.RemoveListener((int)enMsgType.NpcTalkWindow, OnNpcTalkWindow);
    }
    void OnNpcTalkWindow(object param)
    {
        Dictionary<object, object> info = (Dictionary<object, object>)param;
        int windowid = (int)info["windowid"];
        int talkid = (int)info["talkid"];
        string msg = (string)info["msg"];
        if (windowid == (int)enNpcTalkStyle.enShop && talkid == 1)
        {
            SetBGTex(msg);
        }
    }
    void Loading()
    {
        // Called every 0.01 s by InvokeRepeating. It turns the background 8 degrees each time
        // until a texture arrives and CancelInvoke stops it.
        this.BackGround.transform.Rotate(new Vector3(0, 0, -8));
    }
    void SetBGTex(string msg)
    {
        this.ADTexEvent = string.Empty;
        // Text after '?' is dropped. The rest is "texture#event": the cache file name, then an
        // optional link event.
        msg = msg.Split('?')[0];
        string[] str = msg.Split('#');
        if (str.Length > 0)
        {
            string texName = str[0];
            if (!string.IsNullOrEmpty(texName))
            {
                string savePath = Global.APP_Path + "/cache/" + texName;
                // A cached file is used directly. Otherwise LoadTexture downloads from
                // Global.serverRes and writes the file for next time.
                if (File.Exists(savePath))
                {
                    byte[] bytes = Global.ReadBytes(savePath);
                    this.BackGround.mainTexture = Global.byte2texture(bytes);
                    this.BackGround.MakePixelPerfect();
                    // The size is fixed at 286 by 610 after MakePixelPerfect, whatever the image's
                    // own size, and the collider is resized to match.
                    this.BackGround.width = 286;
                    this.BackGround.height = 610;
                    this.BackGround.autoResizeBoxCollider = true;
                    this.BackGround.ResizeCollider();
                    // 删除图片处理
                    CancelInvoke("Loading");
                    // Clears the spin so the image stands upright.
                    this.BackGround.transform.localEulerAngles = Vector3.zero;
                }
                else
                {
                    StartCoroutine(LoadTexture(Global.serverRes + texName, savePath));
                }
            }
            if (str.Length > 1)
            {
                // Stays empty when there is no '#' part, so ADTex_Click then does nothing.
                ADTexEvent = str[1];
            }
        }
    }
    public void ADTex_Click()
    {
        if (!string.IsNullOrEmpty(ADTexEvent))
        {
            Global.uiMsgReceive._xmlDataParse.ParseLinkText(ADTexEvent, string.Empty, false, 0, false);
        }
    }
    IEnumerator LoadTexture(string url, string savepath)
    {
        WWW ImgData = new WWW(url);
        yield return ImgData;
        // On a download error the spinner keeps running and nothing is cached.
        if (ImgData.error != null)
            Debug.Log("DownError:" + url);
        else
        {
            this.BackGround.mainTexture = Global.byte2texture(ImgData.bytes);
            this.BackGround.MakePixelPerfect();
            this.BackGround.width = 286;
            this.BackGround.height = 610;
            this.BackGround.autoResizeBoxCollider = true;
            this.BackGround.ResizeCollider();
            // 删除图片处理
            CancelInvoke("Loading");
            this.BackGround.transform.localEulerAngles = Vector3.zero;
            // 写入文件内
            Global.WriteBytes(savepath, ImgData.bytes);
        }
    }

    void Init()
    {
        string str = string.Empty;
        str = "￥_12.00_120_0:￥_30.00_300_30:￥_68.00_680_68:￥_128.00_1280_158:￥_328.00_3280_428:￥_648.00_6480_972:￥_2000.00_20000_3000:￥_5000.00_50000_7500##";
        string strDuihuanlv = string.Empty;
        // Matches text between a pair of '#'. The last match becomes the exchange-rate label, and
        // every match is removed from the tier list. Here the list ends in "##", so the label is
        // empty and the trailing "##" is removed, leaving eight ':'-separated tiers.
        Regex regex = new Regex(@"#(.*?)#");
        MatchCollection mc = regex.Matches(str);
        if (mc.Count > 0)
        {
            foreach (Match ma in mc)
            {
                strDuihuanlv = ma.Value;
                strDuihuanlv = strDuihuanlv.Replace("#", "");
                str = str.Replace(ma.Value, "");
            }
        }
        this.DuiHuanLvLabel.text = strDuihuanlv;
        PostBMPData(str);
        
    }

    void PostBMPData(string msg)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            string[] str = msg.Split(':');
            for (int i = 0; i < str.Length; i++)
            {
                // Empty entries are skipped but still use up an index, so a tile's index is its
                // position in the list and decides its sprites.
                if (!string.IsNullOrEmpty(str[i]))
                {
                    GameObject cz = GameObject.Instantiate(this.CZPrefab) as GameObject;
                    cz.name = "CZPrefab" + i;
                    cz.transform.parent = RightPanel;
                    cz.transform.localScale = Vector3.one;
                    cz.transform.localPosition = Vector3.zero;
                    CZPrefab prefab = cz.GetComponent<CZPrefab>();
                    prefab.SetDate(i,str[i]);
                }
            }
            // The grid layout runs 0.1 s later, not in the frame the tiles are created.
            Invoke("Reposition", 0.1f);
        }
    }
    void Reposition()
    {
        mGrid.Reposition();
    }
    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
}
