/*
 * Shows a pop-up notice for a server-pushed activity or PK challenge, built from a '#'-separated
 * message string. AFUIInit caches shared objects from the "UI" object and hands the string to
 * SetDate. SetDate resets the panel, parses the fields, and picks the title and button layout by
 * activity ID. It then calls ShowHDTS for the picture, sound and scale-in tween, and spawns up to
 * four reward items whose icons GetItemTexture and LoadDone load asynchronously. The button
 * handlers named in the two functionName fields (FlyTo, NoGo, ShowSurePanel, GoToPK) act on values
 * SetDate stored, then close the panel through AFUIManager; the static HDTSSeed and RecPKHDTS
 * outlive each panel instance.
 */
using UnityEngine;
using System.Collections;

using System.Xml.Serialization;

using System.IO;

using AFEngine;


public class HDTS : AFUI
{
    public UITexture BossTex;                          //BOSS的头像图片
    public UISprite SelectedEffect;
    public UILabel mTitle;                                 //活动标题
    public UILabel Content;                                //活动简介
    public UILabel LeftButton;                         //左按钮
    public UILabel RightButton;                            //右按钮

    public UIButtonMessage LeftButtonMSG;                  //左按钮的事件
    public UIButtonMessage RightButtonMSG;                 //右按钮的事件
    public GameObject QuitClick;                           //关闭按钮

    public Transform ItemTran;                             //道具Tran
    public GameObject ItemPrefab;                          //Item 模板
    public GameObject dashijian;                           //1元秒杀大师建
    public UIGrid mGrid;                                   //奖励物品Grid
    public GameObject Gou;                                     //不再接受推送
    public GameObject MSG;                                     //普通消息Panel
    public GameObject NoMore;                              //拒绝挑战的Gou
    public GameObject RUS;                                 //确认互殴
    public BoxCollider NameClick;                          //PK玩家名字的碰撞

    public int ID;
    /// <summary>
    /// Frame number of the selection-highlight animation; SetSelectedEffect keeps it within 1 to 4.
    /// </summary>
    int SelectedState = 1;
    public UIMsgReceive mUIMsg;
    public XmlDataParse _Xml;
    public LevelUpHDTSSound _LevelUpHDTSSound;
    /// <summary>
    /// The message with anything after '?' removed, kept so NoGo can send it back as a chat message
    /// when the player refuses.
    /// </summary>
    string mParam = string.Empty;                          //待推送的消息
    string MapName;                                         //地图名称
    string Path;                                            //图片地址
    /// <summary>
    /// For ID 100, the text after the ':' in the map field; GoToPK sends it together with mSeed.
    /// </summary>
    string PKMSG;                                           //PK ID
    string NPCName;                                         //NPC姓名
    /// <summary>
    /// Field 2 of an "event:client_talk" message; FlyTo sends it through ServerScript instead of
    /// path-finding.
    /// </summary>
    string qianwangshenmo = string.Empty;

    int Pos_X;                                              //传送X坐标
    int Pos_Y;                                              //传送Y坐标
    /// <summary>
    /// Seed passed to SetDate, stored only for ID 100 and -1 otherwise, which lets NoGo tell a PK
    /// notice from other pushes.
    /// </summary>
    int mSeed;

    /// <summary>
    /// Set when the activity ID has no case, so NoGo sends no refusal for a notice that was never
    /// shown.
    /// </summary>
    bool Error;

    /// <summary>
    /// Field 3 of an "event:client_talk" message; NoGo sends it through ServerScript and then skips
    /// the chat refusal.
    /// </summary>
    string meikongshenmo = string.Empty;

    /// <summary>
    /// Static, so it survives panel instances; AFUIInit passes its current value to SetDate as the
    /// seed.
    /// </summary>
    public static int HDTSSeed = -1;
    /// <summary>
    /// Static switch flipped by NoRecMore; while false, refusing a PK notice sends nothing.
    /// </summary>
    public static bool RecPKHDTS = true;

    //初始化显示
    public override void AFUIInit(System.Object param)
    {
        // The XML parser, the sound player and the atlases used later by Selected_Click and
        // GetItemTexture all come from the "UI" object; without its UIMsgReceive nothing is shown.
        // param is cast to string, so a non-string argument throws.
        mUIMsg = GameObject.Find("UI").GetComponent<UIMsgReceive>();
        if (mUIMsg != null)
        {
            _Xml = mUIMsg._xmlDataParse;
            _LevelUpHDTSSound = mUIMsg._LevelUpHDTSSound;
            if (param != null)
            {
                string a = (string)param;
                if (!string.IsNullOrEmpty(a))
                {
                    SetDate(a, HDTSSeed);
                }
            }
        }
    }

    void Start()
    {
        // The highlight stays hidden until a reward item is clicked.
        SelectedEffect.gameObject.SetActive(false);
    }

    void SetSelectedEffect()
    {
        // Example: at 4 it becomes 5, resets to 1, and sprite "0001" is shown; Selected_Click
        // repeats this every 0.2 s.
        SelectedState++;
        if (SelectedState > 4) SelectedState = 1;
        SelectedEffect.spriteName = "000" + SelectedState.ToString();
    }

    public void SetDate(string msg,int seed=-1)
    {
        // After the split on '#', the fields are: 0 activity ID, 1 map name or event tag, 2 and 3
        // either coordinates or two server scripts, 4 NPC name, 5 content text, 6 picture, 7
        // reward item IDs.
        msg = msg.Split('?')[0];
        mParam = msg;
        Error = false;
        // The same panel object is reused, so every value left by the previous message is cleared
        // before parsing.
        mTitle.text = RightButton.text = RightButtonMSG.functionName = NPCName = PKMSG = LeftButton.text = LeftButtonMSG.functionName= qianwangshenmo = meikongshenmo = string.Empty;
        ID = 0;
        mSeed = -1;
        NameClick.enabled = false;

        // Walks backwards because detaching a child shifts the indexes of the later ones; only
        // reward items (children with SevenDayItem) are removed. Detaching before Destroy matters
        // because Destroy takes effect at frame end, and mGrid.Reposition would otherwise still
        // lay out the old items.
        for (int i = ItemTran.childCount - 1; i >= 0; i--)
        {
            Transform OldItem = ItemTran.GetChild(i);
            if (OldItem.GetComponent<SevenDayItem>() != null)
            {
                OldItem.gameObject.SetActive(false);
                OldItem.parent = null;
                Destroy(OldItem.gameObject);
            }
        }

        // Default layout: the left button goes to the target, the right one refuses; the cases
        // below override parts of it.
        LeftButtonMSG.gameObject.SetActive(true);
        LeftButtonMSG.functionName = "FlyTo";
        LeftButton.text = "立即前往";
        RightButtonMSG.functionName = "NoGo";
        RightButton.text = "我 没 空";
        MSG.SetActive(true);
        NoMore.SetActive(false);
        RUS.SetActive(false);

        // A message without '#' keeps the default layout and shows no activity content.
        if (!msg.Contains("#"))
        {
            return;
        }
        // Client-talk messages need at least six fields, all others eight; shorter ones return
        // before the ID is read.
        if (msg.Contains("event:client_talk"))
        {
            if (msg.Split('#').Length < 6)
            {
                return;
            }
        }
        else
        {
            if (msg.Split('#').Length < 8)
            {
                return;
            }
        }

        //首先确认活动ID
        int.TryParse(msg.Split('#')[0], out ID);

        MapName = msg.Split('#')[1];
        string str_HDTS = string.Empty;

        string str_Items = string.Empty;
        //ID2TP 活动点传送

        if (MapName.Contains("event:client_talk"))
        {

            qianwangshenmo = msg.Split('#')[2];
            meikongshenmo = msg.Split('#')[3];

            // The "event:client_talk1" tag shows only the left button; other client-talk tags show
            // both.
            if (MapName == "event:client_talk1")
            {
                RightButtonMSG.gameObject.SetActive(false);
            }
            else
            {
                RightButtonMSG.gameObject.SetActive(true);
            }

           
        }
        else
        {

            // Non-numeric coordinates become 0.
            int.TryParse(msg.Split('#')[2], out Pos_X);
            int.TryParse(msg.Split('#')[3], out Pos_Y);

        }


        // Client-talk messages may stop after six fields, so each later field is read only if
        // present.
        if (msg.Split('#').Length > 4)
        {
            NPCName = msg.Split('#')[4];
            if (msg.Split('#').Length > 5)
            {
                Content.text = msg.Split('#')[5];
                if (msg.Split('#').Length > 6)
                {
                    str_HDTS = msg.Split('#')[6];
                    if (msg.Split('#').Length > 7)
                    {
                        str_Items = msg.Split('#')[7];
                    }
                }
            }
        }
        // A "local:" picture is resolved under Global.ASSERT_PATH + "hdts/" using the text after
        // the first ':', e.g. "local:a.png" becomes ASSERT_PATH + "hdts/a.png"; any other value is
        // kept as given.
        if (str_HDTS.Contains("local"))
        {
            Path = Global.ASSERT_PATH + "hdts/" + str_HDTS.Split(':')[1];
        }
        else
        {
            Path = str_HDTS;
        }

        Global.AFDebug(ID + "_" + MapName + "_" + Pos_X + "_" + Pos_Y + "_" + NPCName);


        // A non-numeric field 0 leaves ID at 0, which has no case and ends in default.
        switch (ID)
        {
            case 1://武林争霸
                mTitle.text = "武林争霸！";
                ShowHDTS(ID);
                break;
            case 3://皇城争霸
                mTitle.text = "皇城争霸！";
                ShowHDTS(ID);
                break;
            case 5://天降宝箱
                mTitle.text = "天降宝箱！";
                ShowHDTS(ID);
                break;
            case 6://七煞魔君
                mTitle.text = "七煞魔君！";
                ShowHDTS(ID);
                break;
            case 11://双倍烤火
                mTitle.text = "双倍烤火！";
                ShowHDTS(ID);
                break;
            case 16://财神
                mTitle.text = "财神下凡啦！";
                ShowHDTS(ID);
                break;
            case 18://三神
                mTitle.text = "三神考验！";
                ShowHDTS(ID);
                break;
            case 19://阵营战
                mTitle.text = "阵营战！";
                ShowHDTS(ID);
                break;
            case 20://九幽魔珠
                mTitle.text = "九幽炼狱！";
                ShowHDTS(ID);
                break;
            case 21://激情泡点
                mTitle.text = "激情泡点！";
                ShowHDTS(ID);
                break;

            case 24://道尊来也
                // Halts the player's current movement and cross-map auto-walk before the ambush
                // notice appears.
                if (DisplayMap.mTarget != null)
                {
                    DisplayMap.mTarget.StopMove();
                    DisplayMap.mIsCrossAuto = false;
                }
                dashijian.SetActive(false);
                //左侧按钮><
                Transform Left = LeftButtonMSG.transform.FindChild("Background");
                if (Left != null)
                {
                    UISprite Left_Sprite = Left.GetComponent<UISprite>();
                    if (Left_Sprite != null)
                    {
                        Left_Sprite.spriteName = "anniu_hong";
                        Left_Sprite.MakePixelPerfect();
                        Left.localScale = new Vector3(0.8f, 0.8f, 1);
                        LeftButton.text = "干他!";
                        LeftButton.transform.localPosition = new Vector3(-1f, -40f, 0f);

                        //修改左侧按钮
                        if (RightButtonMSG.gameObject.activeSelf)
                        {
                            // With the right button visible the left one sits at x 20; alone it is
                            // centred at x 105.
                            LeftButtonMSG.transform.localPosition = new Vector3(20f, -80f, 0f);
                        }
                        else
                        {
                            LeftButtonMSG.transform.localPosition = new Vector3(105f, -80f, 0f);
                        }
                    }
                }

                Transform Right = RightButtonMSG.transform.FindChild("Background");
                if (Right != null)
                {
                    UISprite Right_Sprite = Right.GetComponent<UISprite>();
                    if (Right_Sprite != null)
                    {
                        Right_Sprite.spriteName = "anniu_lan";
                        Right_Sprite.MakePixelPerfect();
                        Right.localScale = new Vector3(0.8f, 0.8f, 1);
                        RightButton.text = "逃跑";
                        RightButton.transform.localPosition = new Vector3(-1f, -40f, 0f);
                        RightButtonMSG.transform.localPosition = new Vector3(220f, -80f, 0f);
                    }
                }

                // Restyles the title as a larger, outlined gradient heading centred above the
                // panel.
                mTitle.text = "路遇危险!";
                mTitle.fontSize = 44;
                mTitle.gradientTop = new Color(250f / 255f, 230f / 255f, 90f / 255f, 255f / 255f);
                mTitle.gradientBottom = new Color(157f / 255f, 86f / 255f, 19f / 255f, 255f / 255f);
                mTitle.effectStyle = UILabel.Effect.Outline;
                mTitle.effectColor = Color.black;
                mTitle.effectDistance = new Vector2(2, 2);
                mTitle.pivot = UIWidget.Pivot.Center;
                mTitle.transform.localScale = Vector3.one;
                mTitle.transform.localPosition = new Vector3(0, 196, 0);//美术说的...
                Transform TitleSP = mGrid.transform.parent.FindChild("0_Title");
                if (TitleSP != null)
                {
                    TitleSP.localPosition = new Vector3(20, -35, 0);
                }

                Transform ContentSP = Content.transform.parent;
                if (ContentSP != null)
                {
                    ContentSP.localPosition = new Vector3(110, 70, 0);
                }
                mGrid.transform.localPosition = new Vector3(160f, -30f, 0f);


                ShowHDTS(ID);
                break;
            case 25://公会副本   
                mTitle.text = "公会副本！";
                ShowHDTS(ID);
                break;
            case 26://八荒魔魁 
                mTitle.text = "八荒魔魁！";
                ShowHDTS(ID);
                break;
            case 99://红名宵小
                // Uses the NPC name field as the title and leaves a single acknowledge button.
                mTitle.text = NPCName;
                Content.color = Color.white;
                LeftButtonMSG.gameObject.SetActive(false);
                RightButton.text = "我知道了";
                RightButtonMSG.transform.localPosition = new Vector3(111f, -148f, 0f);
                ShowHDTS(ID);
                break;
            case 100://PK
                mTitle.text = "角斗场！";
                LeftButtonMSG.functionName = "ShowSurePanel";
                LeftButton.text = "接      受";
                RightButton.text = "取      消";
                // The seed is stored only here, so mSeed stays -1 for every other ID.
                mSeed = seed;

                // For this ID the map field must carry text after a ':', which is taken as the PK
                // text.
                PKMSG = MapName.Split(':')[1];
                if (msg.Split('#').Length > 5)
                {
                    // '@' characters are removed from the content of PK notices.
                    Content.text = msg.Split('#')[5].Replace("@", string.Empty);
                }

                // Enables the name collider, whose click PKCheckName handles, and shows the toggle
                // for refusing further PK notices.
                NameClick.enabled = true;
                NoMore.SetActive(true);
                ShowHDTS(ID);
                break;
            default:
                // Unknown IDs raise an alert and close the panel.
                Error = true;

                Global.Alert("活动 " + ID + " 推送失败！");


                Close_This();
                break;
        }
        ///Start Item
        if (!string.IsNullOrEmpty(str_Items))
        {
            // A single ID gets a trailing '_' so the split yields it plus an empty entry: "101"
            // becomes ["101", ""], and the loop stops at the empty entry after one item.
            if (!str_Items.Contains("_"))
            {
                str_Items += "_";
            }
            string[] TimeString = str_Items.Split('_');
            if (TimeString.Length == 0)
            {
                mGrid.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                mGrid.transform.parent.gameObject.SetActive(true);

                for (int Count = 0; Count < TimeString.Length; Count++)
                {
                    if (string.IsNullOrEmpty(TimeString[Count]))
                    {
                        mGrid.Reposition();
                        return;
                    }
                    // At most four items (indexes 0 to 3) are created; a fifth entry ends the
                    // loop.
                    if (Count > 3)
                    {
                        mGrid.Reposition();
                        return;
                    }

                    GameObject TempItem = (GameObject)Instantiate(ItemPrefab);
                    TempItem.name = TimeString[Count];
                    TempItem.transform.parent = ItemTran;
                    TempItem.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                    TempItem.transform.localPosition = Vector3.zero;

                    SevenDayItem TempItemC = TempItem.GetComponent<SevenDayItem>();
                    TempItemC.init(gameObject, int.MaxValue);

                    int TempID = 0;
                    // A non-numeric entry leaves TypeID at 0, which Selected_Click ignores.
                    int.TryParse(TimeString[Count], out TempID);
                    TempItemC.TypeID = TempID;
                    TempItemC.Num.text = string.Empty;
                    // Each item loads its icon in its own coroutine, so the grid appears before
                    // the icons do.
                    StartCoroutine(GetItemTexture(TempItemC));
                }
            }

            mGrid.Reposition();
        }
        else
        {
            // With no item field the whole reward area is hidden.
            mGrid.transform.parent.gameObject.SetActive(false);
        }
    }

    void FlyTo()
    {

        // Client-talk notices hand the action to a server script; otherwise the player is
        // auto-routed to MapName at (Pos_X, Pos_Y) towards NPCName, but only if a client and a
        // player target exist.
        if (!string.IsNullOrEmpty(qianwangshenmo))
        {
            Global.mInterClient.ServerScript(qianwangshenmo);
        }
        else if (Global.mInterClient != null && DisplayMap.mTarget != null)
        {
            // Clears movement, task and auto-fight state, then records the destination in
            // DisplayMap's last-find fields before starting the cross-map route.
            DisplayMap.mTarget.StopMove();
            DisplayMap.mIsDoTask = false;
            DisplayMap.mIsDoingTask = false;

            DisplayMap.mIsCrossAuto = false;
            DisplayMap.mAutoFightState = 0;
            DisplayMap.mLastFindMap = MapName;
            DisplayMap.mLastFindMapX = Pos_X;
            DisplayMap.mLastFindMapY = Pos_Y;
            DisplayMap.mLastFindTargetName = NPCName;
            DisplayMap.mWalk = 1;

            DisplayMap.CrossAutoFindRoad(MapName, Pos_X, Pos_Y, NPCName, 1);
            MsgDispatch.SendMsg((int)EGameMsg.CMD_QUEST_CLOSE_MAIN_PANEL, 7, false);
        }
        // Every exit stops the scale-in tween before closing the panel.
        Global.OpenCloseSound();
        iTween.Stop(this.gameObject);
        Close_This();
    }
    /// <summary>
    /// First step of accepting a PK. It swaps the notice for the RUS confirmation, hides the
    /// toggle, spreads the buttons apart and rebinds the left button to GoToPK, so accepting takes
    /// two clicks.
    /// </summary>
    void ShowSurePanel()
    {
        Global.OpenCloseSound();
        MSG.SetActive(false);
        NoMore.SetActive(false);
        RUS.SetActive(true);
        LeftButtonMSG.transform.localPosition = new Vector3(-140f, -120f, 0f);
        RightButtonMSG.transform.localPosition = new Vector3(140f, -120f, 0f);

        LeftButtonMSG.functionName = "GoToPK";
        LeftButton.text = "确      认";
    }
    /// <summary>
    /// Closes first, then reports acceptance to the server with the stored seed and PK text;
    /// nothing is sent without a client and a player target.
    /// </summary>
    void GoToPK()
    {
        Global.OpenCloseSound();
        iTween.Stop(this.gameObject);
        Close_This();

        //告诉服务器我确认开打了
        if (Global.mInterClient!=null && DisplayMap.mTarget!=null)
        {
            Global.mInterClient.PlayerTalk(mSeed, PKMSG);
        }
    }

    /// <summary>
    /// Refusal path. Client-talk notices run their refuse script. Others send the original message
    /// back as CMD_CHAT, except after an unknown ID or for a PK notice while RecPKHDTS is false.
    /// </summary>
    void NoGo()
    {
        Global.OpenCloseSound();
        iTween.Stop(this.gameObject);
        Close_This();

        if (!string.IsNullOrEmpty(meikongshenmo))
        {
			Global.mInterClient.ServerScript(meikongshenmo);
            return;
        }

        if (Error||(mSeed!=-1&&!RecPKHDTS)) return;
        //主动点击了拒绝
        MsgDispatch.SendMsg((int)EGameMsg.CMD_CHAT, mParam);

    }

    /// <summary>
    /// Only plays the click sound.
    /// </summary>
    public void PKCheckName()
    {
        Global.OpenCloseSound();
    }

    /// <summary>
    /// Keeps Gou and the static flag in step: Gou visible means RecPKHDTS is false.
    /// </summary>
    public void NoRecMore()
    {
        if (Gou.activeSelf)
        {
            Gou.SetActive(false);
            RecPKHDTS = true;
        }
        else
        {
            Gou.SetActive(true);
            RecPKHDTS = false;
        }
    }
    /// <summary>
    /// Activates the panel and sets the picture by ID; IDs without a case leave BossTex as it was.
    /// Activity pictures share the position (-210, -175), while boss pictures sit further left and
    /// lower.
    /// </summary>
    void ShowHDTS(int ID)
    {
        this.gameObject.SetActive(true);

        switch (ID)
        {
            case 1:
                BossTex.mainTexture = Global.TextAssetToTexture("TaskActivity/wulinzhengba");
                BossTex.MakePixelPerfect();
                BossTex.transform.localPosition = new Vector3(-210f, -175f);
                break;
            case 3://皇城争霸
            case 99://红名宵小
                BossTex.mainTexture = Global.TextAssetToTexture("TaskActivity/huangchengzhengba");
                BossTex.MakePixelPerfect();
                BossTex.transform.localPosition = new Vector3(-210f, -175f);
                break;
            case 5://天降宝箱
                BossTex.mainTexture = Global.TextAssetToTexture("TaskActivity/shipotianjing");
                BossTex.MakePixelPerfect();
                BossTex.transform.localPosition = new Vector3(-210f, -175f);
                break;
            case 11://双倍烤火
                BossTex.mainTexture = Global.TextAssetToTexture("TaskActivity/shuangbeikaohuo");
                BossTex.MakePixelPerfect();
                BossTex.transform.localPosition = new Vector3(-210f, -175f);
                break;
            case 19://阵营战
                BossTex.mainTexture = Global.TextAssetToTexture("TaskActivity/zhenyingzhan");
                BossTex.MakePixelPerfect();
                BossTex.transform.localPosition = new Vector3(-210f, -175f);
                break;
            case 21://激情泡点
                BossTex.mainTexture = Global.TextAssetToTexture("TaskActivity/jiqingpaodian");
                BossTex.MakePixelPerfect();
                BossTex.transform.localPosition = new Vector3(-210f, -175f);
                break;
            case 25://公会副本   
                BossTex.mainTexture = Global.TextAssetToTexture("TaskActivity/gonghuifuben");
                BossTex.MakePixelPerfect();
                BossTex.transform.localPosition = new Vector3(-210f, -175f);
                break;
            case 100://PK
                BossTex.mainTexture = Global.TextAssetToTexture("TaskActivity/juedouchang");
                BossTex.MakePixelPerfect();
                BossTex.transform.localPosition = new Vector3(-210f, -175f);
                break;
            //Boss:七煞魔君
            case 6:
                BossTex.mainTexture = Global.TextAssetToTexture("BossTexture/qishamojun");
                BossTex.MakePixelPerfect();
                BossTex.transform.localPosition = new Vector3(-230f, -200f);
                break;
            //Boss:财神下凡啦
            case 16:
                BossTex.mainTexture = Global.TextAssetToTexture("BossTexture/caishen");
                BossTex.MakePixelPerfect();
                BossTex.transform.localScale=new Vector3(0.8f,0.8f,1f);
                BossTex.transform.localPosition = new Vector3(-230f, -200f);
                break;
            //Boss:三神考验
            case 18:
                BossTex.mainTexture = Global.TextAssetToTexture("BossTexture/heitongling");
                BossTex.MakePixelPerfect();
                BossTex.transform.localPosition = new Vector3(-240f, -200f);
                break;
                //Boss:九幽炼狱
            case 20:
                BossTex.mainTexture = Global.TextAssetToTexture("BossTexture/jiuyoumozhu");
                BossTex.transform.localPosition = new Vector3(-270f, -200f);
                break;

            case 24:
                BossTex.mainTexture = Global.TextAssetToTexture("BossTexture/daozun");
                BossTex.MakePixelPerfect();
                BossTex.transform.localPosition = new Vector3(-270f, -200f);
                break;
            case 26:
                BossTex.mainTexture = Global.TextAssetToTexture("BossTexture/bahuangdikui");
                BossTex.MakePixelPerfect();
                BossTex.transform.localPosition = new Vector3(-250f, -200f);
                break;
            default:
                break;
        }
        PlayAnimation();
    }

    /// <summary>
    /// Plays the notice sound at half volume and scales the panel to (1, 1, 1) over 0.3 s linearly;
    /// the close handlers stop this tween.
    /// </summary>
    void PlayAnimation()
    {
        _LevelUpHDTSSound.GetComponent<AudioSource>().volume = 0.5f;
        _LevelUpHDTSSound.PlaySound((int)OtherSoundID.OTHER_HDTS);
        iTween.ScaleTo(this.gameObject
            , iTween.Hash("scale", Vector3.one
                , "time", 0.3f
                , "easeType", iTween.EaseType.linear
                , "islocal", true));
    }

    void Close_This()
    {
        // The panel is closed by its registered name rather than by destroying this object.
        AFUIManager.GetInstance().Close("hdtspanel");
    }

    //截取字符串
    string Match_Name(string s, string s1, string s2)
    {
        //第一个字符串的下标位置
        int i = s.IndexOf(s1, 0) + s1.Length;
        //第2个字符串的下标位置
        int j = s.IndexOf(s2, i);
        //截取下标间的字符串
        return s.Substring(i, j - i);
    }

    /// <summary>
    /// Ignores objects without SevenDayItem and items whose TypeID is 0. Otherwise it opens the
    /// item tip and places the highlight on the clicked item's parent at the same scale and
    /// position. It then toggles the highlight off and on and restarts the 0.2 s frame cycle;
    /// CancelInvoke first ensures only one repeating call runs.
    /// </summary>
    void Selected_Click(GameObject obj)
    {
        SevenDayItem selectitem = obj.GetComponent<SevenDayItem>();
        if (selectitem != null)
        {
            if (selectitem.TypeID == 0)
            {
                return;
            }

            ItemTipPanel.Instance.Init(null, selectitem.TypeID, string.Empty,true,true);
            ItemTipPanel.Instance.mTargetTip = SelectedEffect.gameObject;
            SelectedEffect.gameObject.transform.parent = obj.transform.parent;
            SelectedEffect.gameObject.transform.localScale = new Vector3(obj.transform.localScale.x, obj.transform.localScale.y, obj.transform.localScale.z);
            SelectedEffect.gameObject.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z);
            SelectedEffect.atlas = mUIMsg.SelectedEffect;
            SelectedEffect.gameObject.SetActive(false);
            SelectedEffect.gameObject.SetActive(true);
            CancelInvoke("SetSelectedEffect");
            InvokeRepeating("SetSelectedEffect", 0f, 0.2f);
        }
    }
    /// <summary>
    /// Waits waitCount seconds, then checks the item's description in mItemDesp2 under a lock. If
    /// it is missing, the coroutine requests it and starts a new copy of itself that retries every
    /// 0.5 s until the description arrives.
    /// </summary>
    IEnumerator GetItemTexture(SevenDayItem Item, float waitCount = 0f)
    {
        yield return new WaitForSeconds(waitCount);
        if (Item != null)
        {

            lock (Global.mInterClient.mItemDesp2)
            {
                if (!Global.mInterClient.mItemDesp2.ContainsKey(Item.TypeID))
                {
                    Global.mInterClient.GetItemDesp(Item.TypeID, string.Empty);
                    StartCoroutine(GetItemTexture(Item, 0.5f));
                    yield break;
                }

                Item.ItemEffect.atlas = mUIMsg.Res_ItemEffect;


                Item.ItemEffect.spriteName = string.Empty;
                Item.OpenEffect = true;
                Item.StartLoading = true;
                // Random.Range with int bounds excludes the upper one, so the effect ID is 0 to 3.
                Item.mEffectID = UnityEngine.Random.Range(0, 4);


                int qua = Global.mInterClient.mItemDesp2[Item.TypeID].mQuality;

                Item.EffectColor = EquipUtil.GetEffectColor(qua);
                // A quality with no effect colour turns the glow off.
                if (Item.EffectColor.Equals(string.Empty))
                {
                    Item.OpenEffect = false;
                }

                string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[Item.TypeID].mIconID);
                string ICON = "data/i/" + IconID + ".png";




                // The item is passed through as param so LoadDone knows which icon to set.
                Global.netload.LoadData(ICON, LoadDone, Item);
            }
        }
    }

    /// <summary>
    /// Converts the downloaded bytes to a texture and sets it on the item; null bytes, a failed
    /// conversion or a missing item change nothing.
    /// </summary>
    void LoadDone(System.Object retValue, System.Object param)
    {
        byte[] bytes = (byte[])retValue;
        if (bytes != null)
        {
            Texture2D tex = Global.byte2texture(bytes);
            if (tex != null)
            {
                if (param != null)
                {
                    SevenDayItem TempItem = (SevenDayItem)param;
                    if (TempItem != null)
                    {
                        TempItem.ItemTex.mainTexture = tex;
                    }
                }
                tex = null;
            }
        }
        bytes = null;
    }



}
