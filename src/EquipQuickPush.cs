/*
 * Drives a popup that shows one of six promotional panels, chosen by the name string passed to
 * AFUIInit. AFUIInit sets up the layout for that panel and, for four of the names, sends an
 * IconTalk request. The reply comes back either as a MSG_QUESTION window message or as
 * MSG_UPDATEITEM; both listeners are added in Start and removed in OnDestroy. The reply handlers
 * parse a delimited string into parallel lists of item IDs and counts, and the Show methods turn
 * those lists into RewardItem copies at fixed positions. The single button then acts on
 * panelForName, using the type, BTMsg or zhufuyouTalkEvent saved from the reply, and closes the
 * window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using InterMsg;
using AFEngine;

public class EquipQuickPush : AFUI
{
    public GameObject loadingObj;        //加载层
    public GameObject objNan;            //男性角色相关，包括人物和技能  
    public GameObject objNv;             //女性角色相关，包括人物和技能    
    public UILabel labelZhuFuYouUp;      //人物祝福油为上   
    public UILabel labelZhuFuYouDown;    //人物祝福油为下 
    public UILabel labelZhuFuYouYuanbao; //祝福油购买需要的元宝价格   
    public GameObject objZhuFuYouYuanbao;//祝福油财神爷图片 
    public Transform weaponTran;         //武器旋转角度的参考变换   
    public List<UISprite> spriteList;    //增益大蛋面板四种类型背景的sprite列表 
    public RewardItem itemPrefab;        //物品类型  
    public Transform itemPanel;          //物品类型父节点
    public UILabel labelContent;         //描述文本信息   
    public GameObject buttonGet;         //按钮
    public UILabel labelButton;          //按钮文本信息
    public UITexture mLogo;              //面板logo 
    public BoxCollider mBgBoxCollider;   //可点击的黑底collider 
    public Transform mHeiDi;             //透明黑底     
    public Transform mContent;  			  //中心content内容 
    public UITexture LeftSQ;             //左侧武器动画图片
    public UITexture RightSJ;            //右侧盔甲动画图片
     


    /// <summary>
    /// Set only in AFUIInit. Start (through ShowNanOrNv), RecieveMessage and OnGetEquip all branch
    /// on it, so it should be one of the six names handled there.
    /// </summary>
    private string panelForName;         //面板种类
    /// <summary>
    /// Filled from the "type" entry of a MSG_UPDATEITEM reply and sent back through GetGift on
    /// click; it stays 0 until a reply arrives.
    /// </summary>
    private int type;                    //npc的类型          
    private string shenqishenjiaState;   //神器神甲相关数据     
    /// <summary>
    /// Taken from the first '_' field of the 祝福油 reply and sent back as the IconTalk argument when
    /// the button is clicked.
    /// </summary>
    private string zhufuyouTalkEvent;    //祝福油相关数据   
    /// <summary>
    /// Keys are an icon ID plus "_" and a frame number 0–3. AddAnimTexture refills it, and
    /// ShowAnim1 and ShowAnim2 read it.
    /// </summary>
    private Dictionary<string, Texture> AnimTexture = new Dictionary<string, Texture>(); //动态图片资源
    /// <summary>
    /// ShowAnim1 advances it every 0.1 s and wraps it from 3 back to 0, so frames run 1,2,3,0 and
    /// one full cycle takes 0.4 s.
    /// </summary>
    private int Anim1State;              //左侧动画资源播放状态
    private int Anim2State;              //右侧动画资源播放状态
    /// <summary>
    /// Seconds for one leg of the pingPong float: with MoveDistance the icons rise 10 units in 0.7
    /// s and fall back in the same time.
    /// </summary>
    private float MoveTime = 0.7f;       //移动时间 
    private float MoveDistance = 10f;    //移动距离   
    /// <summary>
    /// The text before '#' in the 神器神甲 reply; it is echoed back through IconTalk("czhl") when the
    /// button is clicked.
    /// </summary>
    private string BTMsg;                //BT信息                 
    /// <summary>
    /// Set from the item definition's mInnerID. Only IDs that have frames in AnimTexture animate.
    /// </summary>
    private string LeftICONID;           //左侧装备图片名称
    private string RightICONID;          //右侧装备图片名称 
     
     
    #region 增益大盘中的数据
				
    //神器神甲面板相关数据
    private float itemScaleForSQSJ = 0.65f;   //显示的物品大小
    /// <summary>
    /// Six slots in two rows of three. ShowSQSJ indexes this list by item order, so a reply can
    /// list at most six items.
    /// </summary>
    private List<Vector2> itemPosForSQSJ = new List<Vector2>()//显示的物品的位置
    {
        new Vector2(40, 119),new Vector2(114, 119),new Vector2(187, 119),
        new Vector2(40, 45),new Vector2(114, 45),new Vector2(187, 45)
    };        
		//不同职业的武器展示角度不同，以职业为key
    private Dictionary<int, float> jobShenQiAngleDic = new Dictionary<int, float>()
    {
        { (int)JobEnum.emJobSwordMan, 337 },
        { (int)JobEnum.emJobWizard, 320 },
        { (int)JobEnum.emJobArcher, 322 }
    };

    //8元神兵面板相关数据
    private float itemScaleFor8Yuan = 0.75f;   //显示的物品大小
    /// <summary>
    /// Ten slots in two rows of five, 92 units apart. The second row starts 25 units further left
    /// (-81 against -56).
    /// </summary>
    private List<Vector2> itemPosFor8Yuan = new List<Vector2>()  //显示的物品的位置
    {
        new Vector2(-56, 139),new Vector2(36, 139),new Vector2(128, 139),new Vector2(220, 139),new Vector2(312, 139),
        new Vector2(-81, 45),new Vector2(11, 45),new Vector2(103, 45),new Vector2(195, 45),new Vector2(287, 45),
    };
    //终极技能面板相关数据
    private float itemScaleForSkill = 0.75f;   //显示的物品大小
    /// <summary>
    /// Two slots 92 units apart, so the 终极技能 reply can list at most two items.
    /// </summary>
    private List<Vector2> itemPosForSkill = new List<Vector2>()//显示的物品的位置
    {
        new Vector2(55, 91),new Vector2(147, 91)
    };
    //祝福油面板相关数据
    private float itemScaleForZhuFuYou = 0.75f;//显示的物品大小
    /// <summary>
    /// The same two slots as the 终极技能 layout, matching the exactly two items that InitZhuFuYou
    /// builds.
    /// </summary>
    private List<Vector2> itemPosForZhuFuYou = new List<Vector2>() //显示的物品的位置
    {
        new Vector2(55, 91),new Vector2(147, 91)
    };
    #endregion

    #region 面板初始化
    /// <summary>
    /// Shows the loading layer first. The handler that renders the server reply hides it again, and
    /// the two text-only panels hide it at once. An unknown name sets up nothing and leaves the
    /// loading layer showing.
    /// </summary>
    public override void AFUIInit(object param)
    {
        loadingObj.SetActive(true);

        // The param must be a string; any other type makes this cast throw.
        panelForName=(string)param; 
        switch(panelForName)
        { 
            case "神器神甲":
            { 
                InitForSQSJ();
                // The reply arrives as a MSG_QUESTION window message and is handled in
                // OnNpcTalkWindow.
                Global.mInterClient.IconTalk("czhl", string.Empty, "100");
                break;
            }
            case "8元神兵":
            { 
                InitFor8Yuan();
                // The reply arrives as MSG_UPDATEITEM and RecieveMessage routes it to Handle8Yuan.
                Global.mInterClient.IconTalk("LowPriceGift", string.Empty, "100");
                break;
            }
            case "终极技能":
            { 
                InitForSkill();
                // The reply arrives as MSG_UPDATEITEM and RecieveMessage routes it to HandleSkill.
                Global.mInterClient.IconTalk("zjjn", string.Empty, "100");
                break;
            }
            case "祝福油":
            { 
                InitForZhuFuYou();
                // The reply is handled through the 祝福油 window branch of OnNpcTalkWindow.
                Global.mInterClient.IconTalk("goods", string.Empty, "100");
                break;
            }
            case "降妖除魔":
            {
                // Text-only panel: no request is sent and no items are shown.
                InitForXiangYaoChuMo();
                break;
            }
            case "BOSS界面":
            {
                InitForBossJieMian();
                break;
            }
        } 
    }
     

    /// <summary>
    /// Background sizes follow the current resolution. On a 1280x720 screen the collider becomes
    /// 5120x2880 and the black layer is scaled to 2560x1440.
    /// </summary>
    void Awake() 
    { 
			  //初始化时增加面板尺寸
        mBgBoxCollider.size = new Vector3(Screen.width * 4f, Screen.height * 4f, 1f);
        mHeiDi.localScale = new Vector3(Screen.width * 2f, Screen.height * 2f, 1f);
        mContent.localPosition = new Vector3(-57.58f, -46f, 0);
        
    }
    /// <summary>
    /// Reads panelForName through ShowNanOrNv, so AFUIInit must already have set it. When
    /// config.SongShen is false, Equals would otherwise be called on null.
    /// </summary>
    void Start()
    {       
        ShowNanOrNv();  
        mLogo.MakePixelPerfect();
        mLogo.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
        mLogo.transform.localPosition = new Vector3(169f, 203f, 0f);
    
			  //npc通常交互会与本面板进行窗口通讯
        MsgDispatch.AddListener((int)MessageID.MSG_QUESTION, OnNpcTalkWindow);
        MsgDispatch.AddListener((int)MessageID.MSG_UPDATEITEM, RecieveMessage);
        
       
    }
   //根据角色性别，更换面板相关信息 
    void ShowNanOrNv()
    {
        // When config.SongShen is true, the male objects are shown for every panel; otherwise only
        // 神器神甲 shows them and every other panel shows the female objects.
        if (config.SongShen)
        {
            objNan.SetActive(true);
            objNv.SetActive(false);
        }
        else
        {
            if (panelForName.Equals("神器神甲"))
            {
                objNan.SetActive(true);
                objNv.SetActive(false);
            }
            else
            {
                objNan.SetActive(false);
                objNv.SetActive(true);
            }
        }
        
        
    }

    void OnDestroy()
    { 
        // Stops the endless pingPong tweens that OnGetDespLeft and OnGetDespRight started, since a
        // pingPong loop never ends on its own.
        if (LeftSQ != null && LeftSQ.gameObject != null)
        {
            iTween.Stop(LeftSQ.gameObject);
        }

        if (RightSJ != null && RightSJ.gameObject != null)
        {
            iTween.Stop(RightSJ.gameObject);
        }

        // Removes the same delegates added in Start, so the dispatcher no longer calls this panel
        // once it is destroyed.
        MsgDispatch.RemoveListener((int)MessageID.MSG_QUESTION, OnNpcTalkWindow);
        MsgDispatch.RemoveListener((int)MessageID.MSG_UPDATEITEM, RecieveMessage);
         
    }

    //收窗体消息
    void OnNpcTalkWindow(object param)
    {
        // The dictionary must carry an int "windowid", an int "talkid" and a string "msg"; a
        // missing key or a different type throws.
        Dictionary<object, object> dic = (Dictionary<object, object>)param;
        int windowid = (int)dic["windowid"];
        int talkid = (int)dic["talkid"];
        string msg = (string)dic["msg"];
			
        // Only the NPC_Window talk of these two window IDs is handled; 8元神兵 and 终极技能 replies come
        // through RecieveMessage instead.
        switch (windowid)
        {
            case (int)NpcWindowId.NPC_ShenQiShenJia_Window://神器神甲
                switch (talkid)
                {
                    case (int)NpcTalkId.NPC_Window:
                        InitShenQiShenJia(msg);
                        break;
                    default:
                        break;
                }
                break;
            case (int)NpcWindowId.NPC_ZhuFuYou_Window://祝福油
                switch (talkid)
                {
                    case (int)NpcTalkId.NPC_Window:
                        InitZhuFuYou(msg);
                        break;
                    default:
                        break;
                }
                break;
            default:
                break;
        }
    }
    //收到消息
    void RecieveMessage(object msg)
    {
        //刷新面板
        switch (panelForName)
        {
            // Only these two panels use MSG_UPDATEITEM; for any other panelForName the message is
            // ignored.
            case "8元神兵":
                Handle8Yuan(msg);
                break;
            case "终极技能":
                HandleSkill(msg);
                break;
        }
    }
    #endregion

    #region  数据处理
    
    //8元神兵面板数据处理
    void Handle8Yuan(object msg)
    {
        // Expects "itemname" as "<head>#<list>" or "<head>#<list>:<rest>", where list holds
        // comma-separated "IDxCount" entries and the head is not used here. For "5#12x3,15x1:9"
        // the list is "12x3,15x1", giving IDs 12 and 15 with counts "3" and "1".
        loadingObj.SetActive(false);
        Dictionary<object, object> dic = (Dictionary<object, object>)msg;
        type = (int)dic["type"];
        string value = (string)dic["itemname"];
        //显示的物品数量显示小于物品、花费数目显示之前先解析		
        string[] lis;            
        // A value without '#' makes index 1 out of range and throws.
        if (value.Split('#')[1].Contains(":"))
        {
            lis = value.Split('#')[1].Split(':')[0].Split(',');
        }
        else
        {
            lis = value.Split('#')[1].Split(',');
        }

        List<int>itemIDList=new List<int>();
        List<string>numberList=new List<string>();
			
        for (int i = 0; i < lis.Length; i++)
        {
            // An empty entry, such as one after a trailing comma, ends the method before
            // Show8Yuan, so nothing is shown for the whole reply.
            if (string.IsNullOrEmpty(lis[i]))
            {
                return;
            }
            // An entry without 'x' becomes ID 0 with count "0"; an ID that fails to parse also
            // becomes 0.
            int id = 0;
            string number = "0";
            if (lis[i].Contains("x"))
            {
                int.TryParse(lis[i].Split('x')[0], out id);
                number = lis[i].Split('x')[1];                  
            }
            itemIDList.Add(id);
            numberList.Add(number);           
        }
        Show8Yuan(itemIDList, numberList);
    }

    //终极技能面板数据处理
    void HandleSkill(object msg)
    {
        // The part before '#' is the price shown in labelZhuFuYouYuanbao. For "30#12x2,15" the
        // price is "30" and the items are (12,"2") and (0,"1"), because an entry without 'x' keeps
        // ID 0 and count "1".
        loadingObj.SetActive(false);
			
        List<int> itemIDList = new List<int>();
        List<string> numberList = new List<string>();
			
        Dictionary<object, object> dic = (Dictionary<object, object>)msg;
        type = (int)dic["type"];

        string value = (string)dic["itemname"];
        string buyPrice = value.Split('#')[0];
        string[] itemList = value.Split('#')[1].Split(',');

        for (int i = 0; i < itemList.Length; i++)
        {            
            // As in Handle8Yuan, an empty entry abandons the whole reply before anything is shown.
            if (string.IsNullOrEmpty(itemList[i]))
            {
                return;
            }
            string id ="0";
            string number ="1";
            if (itemList[i].Contains("x"))
            {
                id = itemList[i].Split('x')[0];
                number =itemList[i].Split('x')[1];
            }
            int iteid = 0;
            int.TryParse(id, out iteid);
            itemIDList.Add(iteid);

            numberList.Add(number);
        }
        ShowSkill(itemIDList, numberList, buyPrice);
    }

    //祝福油面板数据处理
    void InitZhuFuYou(string msg)
    {
        loadingObj.SetActive(false);
        // Only the text before the first '?' is used.
        msg = Global.SplitString(msg, '?')[0];
        // This tests the character length of the text, not the field count. Shorter text leaves
        // the panel empty, with the loading layer already hidden.
        if (msg.Length < 6)
        {
            return;
        }
        else
        {
            // Expects six '_' fields: the talk event, the price, then two ID/count pairs.
            // "ev_50_12_1_15_2" gives event "ev", price "50" and items (12,"1") and (15,"2").
            // int.Parse throws on a non-numeric ID, and fewer fields throw on indexing.
            string[] message = Global.SplitString(msg, '_');
            zhufuyouTalkEvent = message[0];
            string buyPrice = message[1];
            List<int> itemIDList = new List<int>();
            List<string> numberList = new List<string>();
            itemIDList.Add(int.Parse(message[2]));
            numberList.Add(message[3]);
            itemIDList.Add(int.Parse(message[4]));
            numberList.Add(message[5]);
            ShowZhuFuYou(itemIDList, numberList, buyPrice);
        }        
    }

    //神器神甲面板数据处理
    void InitShenQiShenJia(object msg)
    {
        // Expects "<BTMsg>#<items>?<state>_...". For "go#101x2_202x1?1_0", BTMsg is "go", the
        // state is "1" and the items are (101,"2") and (202,"1"). Text missing '?' or '#' throws
        // on index 1.
        loadingObj.SetActive(false);
        #region 神器神甲相关信息
        // Refills AnimTexture before the description callbacks below can start the frame loops
        // that read it.
        AddAnimTexture();
				//显示面板的相关信息
        BTMsg = ((string)msg).Split('?')[0].Split('#')[0];//点击后要传递的参数信息           
        shenqishenjiaState = ((string)msg).Split('?')[1].Split('_')[0];//次数是否已经领取完 
        string text = ((string)msg).Split('?')[0].Split('#')[1];//显示增益奖品等相关信息			
        //显示的物品数量小于物品、花费数目显示之前先解析
        string[] lis = text.Split('_');
        List<int> itemIDList = new List<int>();
        List<string> numberList = new List<string>();
        for (int i = 0; i < lis.Length; i++)
        {
            if (string.IsNullOrEmpty(lis[i]))
            {
                continue;
            }           
            // Entries without a usable 'x' pair are skipped and take no display slot.
            if (lis[i].Contains("x")&& lis[i].Split('x').Length>1)
            {
                int id = 0;
                int.TryParse(lis[i].Split('x')[0], out id);
                string number =lis[i].Split('x')[1];
                itemIDList.Add(id);
                numberList.Add(number);
                //显示新图标
                if (i == 1)
                {
                    // The position in the split list picks the side: segment 1 drives LeftSQ
                    // through OnGetDespLeft, and segment 0 drives RightSJ through OnGetDespRight.
                    // Later segments only appear as items, and skipped empty segments still count
                    // toward i.
                    EquipUtil.GetDesp(id, new EquipUtilHelper.GetDespCallBack(OnGetDespLeft), null);
                }
                else if (i == 0)
                {
                    EquipUtil.GetDesp(id, new EquipUtilHelper.GetDespCallBack(OnGetDespRight), null);
                }
            }
        }
        ShowSQSJ(itemIDList, numberList);
        #endregion
               
    }

    //左侧动画相关处理
    void OnGetDespLeft(InterItemDef itemDef, object param)
    {
        // Starts a 0.1 s frame loop and an endless pingPong move of LeftSQ from its current local
        // position to 10 units higher. Each call adds a further InvokeRepeating.
        LeftICONID = itemDef.mInnerID.ToString();

        InvokeRepeating("ShowAnim1", 0f, 0.1f);
        Vector3 endPos = LeftSQ.transform.localPosition;
        endPos.y += MoveDistance;

        iTween.MoveTo(LeftSQ.gameObject,
            iTween.Hash("position", (endPos),
                "islocal", true,
                "time", MoveTime,
                "loopType", iTween.LoopType.pingPong));
    }
    //右侧动画相关处理
    void OnGetDespRight(InterItemDef itemDef, object param)
    {
        // Mirrors OnGetDespLeft for RightSJ, using Anim2State and RightICONID.
        RightICONID = itemDef.mInnerID.ToString();

        InvokeRepeating("ShowAnim2", 0f, 0.1f);
        Vector3 endPos = RightSJ.transform.localPosition;
        endPos.y += MoveDistance;

        iTween.MoveTo(RightSJ.gameObject,
            iTween.Hash("position", (endPos),
                "islocal", true,
                "time", MoveTime,
                "loopType", iTween.LoopType.pingPong));
    }

    #endregion

    #region 数据初始化
    //神器神甲面板初始化
    void ShowSQSJ(List<int> itemIDList, List<string> numberList)
    {		
        // Item i goes to slot i; both lists are filled in the same loop and have equal length.
        for (int i = 0; i < itemIDList.Count; i++)
        {
            MakeItem(itemIDList[i], numberList[i], itemScaleForSQSJ, itemPosForSQSJ[i]);
        }       
    }
    //8元神兵面板初始化
    void Show8Yuan(List<int> itemIDList, List<string> numberList)
    {
        for (int i = 0; i < itemIDList.Count; i++)
        {
            MakeItem(itemIDList[i], numberList[i], itemScaleFor8Yuan, itemPosFor8Yuan[i]);
        }
    }
    //终极技能面板初始化
    void ShowSkill(List<int> itemIDList, List<string> numberList, string buyPrice)
    {
        // ShowSkill and ShowZhuFuYou both reuse the 祝福油 price label for their price.
        labelZhuFuYouYuanbao.gameObject.SetActive(true);
        labelZhuFuYouYuanbao.text = buyPrice;
			
        for (int i = 0; i < itemIDList.Count; i++)
        {
            MakeItem(itemIDList[i], numberList[i], itemScaleForSkill, itemPosForSkill[i]);
        }
    }
    //祝福油面板初始化
    void ShowZhuFuYou(List<int> itemIDList, List<string> numberList, string buyPrice)
    {
        labelZhuFuYouYuanbao.gameObject.SetActive(true);
        labelZhuFuYouYuanbao.text = buyPrice;
			
        for (int i = 0; i < itemIDList.Count; i++)
        {
            MakeItem(itemIDList[i], numberList[i], itemScaleForZhuFuYou, itemPosForZhuFuYou[i]);
        }
    }

    RewardItem MakeItem(int itemID, string number, float scale, Vector2 position)
    {
		//文本显示
        RewardItem item = Instantiate(itemPrefab);
        item.transform.parent = itemPanel;
        item.AutoSetData(itemID, number);
        TransformUtil.SetScale(item.transform, scale);
        item.transform.localPosition = position;

        return item;
    }

    void InitForSQSJ()
    { 
        // spriteList index per panel: 0 for 神器神甲, 1 for 8元神兵, 2 for 终极技能 and 3 for 祝福油, so the
        // list needs four entries.
        spriteList[0].gameObject.SetActive(true);
       
        AdjustShenQiAngle();
    }

    void AdjustShenQiAngle()
    {
        // A job missing from jobShenQiAngleDic leaves the rotation of weaponTran unchanged; a
        // swordman gets a Z angle of 337.
        int jobType = Global.mInterClient.mMainCharacter.mJob;
        if (!jobShenQiAngleDic.ContainsKey(jobType))
        {
            return;
        }
        float angle = jobShenQiAngleDic[jobType];     
        TransformUtil.SetEulerAnglesZ(weaponTran, angle);
    }

    void InitFor8Yuan()
    { 
        spriteList[1].gameObject.SetActive(true);
    }

    void InitForSkill()
    {
        spriteList[2].gameObject.SetActive(true);
        objZhuFuYouYuanbao.SetActive(true);

        // 终极技能 reuses the 祝福油 price icon and label, moved next to a shifted button.
        objZhuFuYouYuanbao.transform.localPosition = new Vector3(233, -121, 0);
        labelZhuFuYouYuanbao.transform.localPosition = new Vector3(262, -112, 0);
        buttonGet.transform.localPosition = new Vector3(269, -68, 0);
    }

    void InitForZhuFuYou()
    {
        spriteList[3].gameObject.SetActive(true);
       
        labelZhuFuYouUp.gameObject.SetActive(true);
        labelZhuFuYouDown.gameObject.SetActive(true);
        // The button text becomes 购买 here, and the two text panels set 去试试看; the other panels keep
        // the prefab's text.
        labelButton.text = "购买";
        buttonGet.transform.localPosition = new Vector3(175, -52, 0);
        objZhuFuYouYuanbao.SetActive(true);
    }

    void InitForXiangYaoChuMo()
    {
        loadingObj.SetActive(false);
			
        // Casts the main character to InterGhost to get its name. The text uses NGUI color tags,
        // where [rrggbb] starts a color and [-] ends it.
        string roleName = ((InterGhost)Global.mInterClient.mMainCharacter).mName;
        string s = "[ffff00]亲爱的[DAC645]" + roleName + "[-]\n\n" + "    主线任务先告一段落了，不过不要\n" +
                   "    担心，主人可以通过其他活动、任\n" + "    务升级哦!据说[20E81B]降妖除魔[-]和[20E81B]试炼之塔[-]\n" +
                   "    的经验可是非常诱人呢![-]";

        labelContent.text = s;
        labelContent.gameObject.SetActive(true);
        labelButton.text = "去试试看";
    }

    void InitForBossJieMian()
    { 
        loadingObj.SetActive(false);

        string roleName = ((InterGhost)Global.mInterClient.mMainCharacter).mName;
        string s = "[ffff00]亲爱的[DAC645]" + roleName + "[-]\n\n" + "    现在的你在打怪的时候是否觉得有些吃\n" +
                   "    力呢，不要担心，你可以通过击杀boss\n" + "    获取装备来提升自己的战力！据说各\n" +
                   "    个boss的携带的宝藏可是非常诱人的呢！[-]";
        // Only this panel shrinks the font, to 22 for its longer text.
        labelContent.fontSize = 22;
        labelContent.text = s;
        labelContent.gameObject.SetActive(true);
        labelButton.text = "去试试看";
    }
    #endregion
    #region 点击事件处理
    //点击获取装备
    public void OnGetEquip()
    {
        // 8元神兵 and 终极技能 both claim through GetGift with the type from the last reply. 神器神甲 and 祝福油
        // send the talk argument from the server reply instead of the "100" used at open.
        switch (panelForName)
        {
            case "神器神甲":
                Global.mInterClient.IconTalk("czhl", string.Empty, BTMsg);
                break;
            case "8元神兵":
                Global.mInterClient.GetGift(type);
                break;
            case "终极技能":
                Global.mInterClient.GetGift(type);
                break;
            case "祝福油":
                Global.mInterClient.IconTalk("goods", string.Empty, zhufuyouTalkEvent);
                break;
            case "降妖除魔":
                Global.uiMsgReceive._xmlDataParse.StartToGetTaskID((int)TaskNavigation.ActuallyMonsterNavigate);
                break;
            case "BOSS界面": 
                AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("BOSS", null, 0), null);
                break;
        }
        // The window closes after every branch, including a name that matches no case.
        AFUIManager.GetInstance().Close("equipquickpush");
    }

    public void OnClose()
    {
        AFUIManager.GetInstance().Close("equipquickpush");
    }

    #endregion

    #region 动画播放
    private void ShowAnim1()
    {
        // When no texture exists for the current ID and frame, the previous texture stays, so an
        // ID outside AnimTexture shows a still image. MakePixelPerfect resizes the widget to each
        // frame's texture.
        Anim1State++;
        if (Anim1State > 3)
        {
            Anim1State = 0;
        }
        if (AnimTexture.ContainsKey(LeftICONID + "_" + Anim1State))
        {
            Texture TempTex = AnimTexture[LeftICONID + "_" + Anim1State];
            LeftSQ.mainTexture = TempTex;
            LeftSQ.MakePixelPerfect();
        }

    }

    void ShowAnim2()
    {
        // Same cycle as ShowAnim1 (frames 1,2,3,0 every 0.1 s), driven by Anim2State for RightSJ.
        Anim2State++;
        if (Anim2State > 3)
        {
            Anim2State = 0;
        }

        if (AnimTexture.ContainsKey(RightICONID + "_" + Anim2State))
        {

            Texture TempTex = AnimTexture[RightICONID + "_" + Anim2State];
            RightSJ.mainTexture = TempTex;
            RightSJ.MakePixelPerfect();
        }
    }

    private void AddAnimTexture()
    {

        // Clearing first means a second reply does not throw on duplicate keys from Add.
        AnimTexture.Clear();
			
        // Five IDs with frames 0–3 each, loaded by path under SQSJ/; the keys match the ones
        // ShowAnim1 and ShowAnim2 build.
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
    #endregion
}
