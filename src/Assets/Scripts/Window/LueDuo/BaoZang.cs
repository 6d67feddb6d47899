/*
 * Runs a treasure-draw window with three tabs: equipment draws, gem draws, and a two-page depot of
 * won items. Server data arrives as NPCTALK_WINDOW messages for window 54, and OnNpcTalkWindow
 * routes each one by talk id to a parser that fills costs, item id lists, draw results, recycle
 * prompts or depot refreshes. A draw passes through several steps: a click checks depot space and
 * coins and starts a fade in Update. AnimStart then plays an effect, SendMsg sends the request,
 * and Result and CreatResultItems slide the won items in. LeftMoveEnd finally offers a repeat
 * draw. Item slots are created from ItemPrefab only when missing and then reused, and icons load
 * through the GetItemTexture and LoadDone pair.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AFEngine;

public class BaoZang : MonoBehaviour
{
    public Shader Item_Shader;

    public UIScrollBar mScrollBar;

    public UIPanel JieGuoPanel;

    public UIButtonMessage MoreButton;

    public UIGrid mGrid;
    public UIGrid mCycleGrid;

    public ParticleRenderQ mRD;

    public Transform AllItemsTran;

    public Transform MyItemsTran;

    public Transform DepotItemsTran;

    public UILabel MyVcoin;

    public UILabel OneCoast;

    public UILabel TenCoast;

    public UILabel MoreCoast;

    public UILabel MoreButtonFont;

    public UILabel HelpDespLabel;

    public UILabel ZhengliCKFont;

    public UILabel ZengSongLabel;

    public UILabel CycleTips;

    public UISprite EquipButtonBG;

    public UISprite GemButtonBG;

    public UISprite DepotButtonBG;

    public UISprite HelpButton;

    public UISprite SelectedEffect;

    public UISprite Depot1BG;

    public UISprite Depot2BG;

    public GameObject ItemPrefab;

    public GameObject mPanel;

    public GameObject mmPanel;

    public GameObject CKPanel;

    public GameObject HelpPanel;

    public GameObject mButtons;

    public GameObject CKButtons;

    public GameObject mDownButtons;

    public GameObject JieGuoDown;

    public GameObject AllItemBG;

    public GameObject JieGuoObj;

    public GameObject TeXiao;

    public GameObject CyclePanel;

    /// <summary>
    /// Cost of a single equipment draw, parsed by EquipDate; One_Click compares it with the
    /// character's coins before starting.
    /// </summary>
    public int EquipCoast1;

    public int EquipCoast10;

    public int GemCoast1;

    public int GemCoast10;

    /// <summary>
    /// Reward entries for the recycle prompt. ShowCycleTips indexes this list and AllCycleNum at 0
    /// to 3, so both need at least four entries.
    /// </summary>
    public List<GameObject> AllTypeCycle = new List<GameObject>();
    public List<UILabel> AllCycleNum = new List<UILabel>();
    /// <summary>
    /// Item type ids for the equipment tab, rebuilt by EquipDate. Equip_Click refuses to switch
    /// tabs while this list is empty.
    /// </summary>
    public List<int> ShowEquipItems = new List<int>();

    public List<int> ShowGemItems = new List<int>();

    /// <summary>
    /// Type ids won in the latest draw. A count of 1 or 10 decides which result slots
    /// CreatResultItems fills.
    /// </summary>
    public List<int> ResultItems = new List<int>();

    /// <summary>
    /// Show slots are written by index (0 to 12), so this list must already hold at least 13
    /// entries, even null ones. A null entry is filled from ItemPrefab on first use.
    /// </summary>
    public List<SevenDayItem> mShowItems = new List<SevenDayItem>();

    /// <summary>
    /// Result slots: index 0 holds a single-draw item, and indexes 1 to 10 hold a ten-draw. The
    /// list needs at least 11 entries.
    /// </summary>
    public List<SevenDayItem> mResultItems = new List<SevenDayItem>();

    /// <summary>
    /// Depot slots, one per position on the current page. CreatDepotItems and PickOutItem index 0
    /// to 49, so 50 entries are required.
    /// </summary>
    public List<SevenDayItem> mDepotItems = new List<SevenDayItem>();

    /// <summary>
    /// Seconds the draw effect stays busy. isAnimStart blocks new draws until AnimOver runs after
    /// this delay.
    /// </summary>
    private float AnimTime = 5f;

    /// <summary>
    /// Cooldown in seconds between depot sort requests, counted down in Update.
    /// </summary>
    private float DepotRefreshTime = 3f;

    /// <summary>
    /// Current frame (1 to 4) of the selection highlight animation.
    /// </summary>
    private int SelectedState = 1;

    /// <summary>
    /// Depot page, either 2 or 3. It also serves as the thousands digit of depot positions, so page
    /// 2 covers 2000 to 2049 and page 3 covers 3000 to 3049.
    /// </summary>
    private int CurDepot = 2;

    private float mTime;

    private float fTime;

    private string CycleMsg = string.Empty;

    private int CycleTipsBaseSize = -1;

    /// <summary>
    /// Draw size for SendMsg: 1 or 10 while a draw is pending, and 0 after Sure_Click.
    /// </summary>
    private int mType;

    /// <summary>
    /// Depot position of the item last picked in Selected_Click; PutToEquip and the break-down
    /// confirmation act on it.
    /// </summary>
    private int PickPos;

    /// <summary>
    /// Active tab: 0 for equipment, 1 for gems, 2 for depot. Many methods return early unless it
    /// matches.
    /// </summary>
    private int mPanelState;

    /// <summary>
    /// Set by a draw click. While true, Update fades the result panel in and then starts the
    /// animation.
    /// </summary>
    private bool ChangeJieGuoAlpha;

    /// <summary>
    /// True during the sort cooldown started by RefreshDepot_Click.
    /// </summary>
    private bool DepotRefresh;

    private bool isAnimStart;

    private UIMsgReceive _UIMsgReceive;

    private List<SevenDayItem> Items = new List<SevenDayItem>();

    /// <summary>
    /// Materials cached by icon id, so each icon builds its material only once (see LoadDone).
    /// </summary>
    private Dictionary<string, Material> ItemMat = new Dictionary<string, Material>();

    private UIPanel DepotItemsPanel;

    /// <summary>
    /// Registers the message handlers before sending the two opening TreasureDig requests. The
    /// window's data comes only through OnNpcTalkWindow.
    /// </summary>
    void Awake()
    {
        MsgDispatch.AddListener(MsgID.NPCTALK_WINDOW, OnNpcTalkWindow);
        MsgDispatch.AddListener(MsgID.BAOZANG_PICKOUT_ITEM, OnPickOutItem);
        Global.mInterClient.IconTalk("TreasureDig", string.Empty, "100");
        Global.mInterClient.IconTalk("TreasureDig", string.Empty, "200");
    }

    /// <summary>
    /// Removes exactly the handlers added in Awake, so a destroyed window receives no further
    /// messages.
    /// </summary>
    void OnDestroy()
    {
        MsgDispatch.RemoveListener(MsgID.NPCTALK_WINDOW, OnNpcTalkWindow);
        MsgDispatch.RemoveListener(MsgID.BAOZANG_PICKOUT_ITEM, OnPickOutItem);
    }

    /// <summary>
    /// The message parameter is a depot position; PickOutItem refreshes the slot showing it.
    /// </summary>
    private void OnPickOutItem(object param)
    {
        PickOutItem((int)param);
    }

    private void OnNpcTalkWindow(object param)
    {
        // The payload is a dictionary with windowid, talkid and msg keys. Messages for any window
        // other than 54 are ignored.
        Dictionary<object, object> dictionary = (Dictionary<object, object>)param;
        int num = (int)dictionary["windowid"];
        int num2 = (int)dictionary["talkid"];
        string msg = (string)dictionary["msg"];
        if (num != 54)
        {
            return;
        }
        // Talk ids 0 to 5 select the handler; any other id does nothing.
        switch (num2)
        {
            case 0:
                EquipDate(msg);
                break;

            case 1:
                GemDate(msg);
                break;

            case 2:
                Result(msg);
                break;

            case 3:
                ShowCycleTips(msg);
                break;

            case 4:
                FreshDepot();
                break;

            case 5:
                Sure_Click();
                break;
        }
    }

    void Start()
    {
        // Caches the receiver that supplies effect atlases for GetItemTexture and Selected_Click.
        _UIMsgReceive = Global.mUIReceive.GetComponent<UIMsgReceive>();
        mScrollBar.barSize = 0.125f;
        mScrollBar.Karl_IsChange = true;
        DepotItemsPanel = DepotItemsTran.GetComponent<UIPanel>();
        MyVcoin.text = Global.mInterClient.mMainCharacter.mVCoin.ToString();
        // Sets the render queue of the particle renderer on mRD.
        mRD.SetRenderQ(3099, false);
    }

    void Update()
    {
        // The highlight animates only once Selected_Click has assigned it an atlas. Dividing by
        // Time.timeScale undoes time scaling, and a new frame appears every 0.2 s, cycling sprite
        // names 0001 to 0004.
        if (SelectedEffect.atlas != null)
        {
            mTime += Time.deltaTime / Time.timeScale;
            if (mTime >= 0.2f)
            {
                mTime = 0f;
                SelectedState++;
                if (SelectedState > 4)
                {
                    SelectedState = 1;
                }
                SelectedEffect.spriteName = "000" + SelectedState;
            }
        }
        // Sort cooldown countdown. The label shows whole seconds left, so at fTime 0.4 it shows
        // (int)2.6 = 2. After 3 s the label resets and sorting is allowed again.
        if (DepotRefresh)
        {
            fTime += Time.deltaTime / Time.timeScale;
            ZhengliCKFont.text = (int)(DepotRefreshTime - fTime) + "秒";
            if (fTime >= DepotRefreshTime)
            {
                fTime = 0f;
                DepotRefresh = false;
                ZhengliCKFont.text = "整理仓库";
            }
        }
        // Draw step one: the result panel's alpha rises by 3 per second, taking about a third of a
        // second from 0. The early return repeats this each frame until alpha reaches 1. Only then
        // is the draw view hidden and AnimStart called.
        if (ChangeJieGuoAlpha)
        {
            JieGuoPanel.gameObject.SetActive(true);
            TeXiao.SetActive(false);
            if (JieGuoPanel.alpha < 1f)
            {
                JieGuoPanel.alpha += Time.deltaTime * 3f;
                return;
            }
            JieGuoPanel.alpha = 1f;
            ChangeJieGuoAlpha = false;
            AllItemBG.SetActive(false);
            mDownButtons.SetActive(false);
            AllItemsTran.gameObject.SetActive(false);
            AnimStart();
        }
    }

    /// <summary>
    /// Draw step two: marks the draw busy, shows the effect and restarts its sound from the
    /// beginning. The server request is delayed 2.8 s into the 5 s effect, and the busy flag clears
    /// when the effect ends.
    /// </summary>
    private void AnimStart()
    {
        isAnimStart = true;
        TeXiao.SetActive(true);
        AudioSource component = TeXiao.GetComponent<AudioSource>();
        if (component.isPlaying)
        {
            component.Stop();
        }
        component.Play();
        Invoke("SendMsg", 2.8f);
        Invoke("AnimOver", AnimTime);
    }

    private void SendMsg()
    {
        // Chooses the request from the draw size and the tab. If mType is 0 or the tab is the
        // depot, nothing is sent.
        switch (mType)
        {
            case 1:
                switch (mPanelState)
                {
                    case 0:
                        Global.mInterClient.IconTalk("TreasureDig", string.Empty, "OneTimeEquip");
                        break;

                    case 1:
                        Global.mInterClient.IconTalk("TreasureDig", string.Empty, "OneTimeStoneGem");
                        break;
                }
                break;

            case 10:
                switch (mPanelState)
                {
                    case 0:
                        Global.mInterClient.IconTalk("TreasureDig", string.Empty, "TenTimeEquip");
                        break;

                    case 1:
                        Global.mInterClient.IconTalk("TreasureDig", string.Empty, "TenTimeStoneGem");
                        break;
                }
                break;
        }
    }

    private void AnimOver()
    {
        isAnimStart = false;
        TeXiao.SetActive(false);
    }

    /// <summary>
    /// Parses equipment data from the part before '?': a cost block and an id block separated by
    /// ';'. The cost block "50_450_x" gives EquipCoast1 = 50, EquipCoast10 = 450, and x for
    /// ZengSongLabel. The id block "101_102_" gives ids 101 and 102, and the empty last token is
    /// skipped. A token that fails to parse becomes 0.
    /// </summary>
    private void EquipDate(object P_0)
    {
        string[] array = ((string)P_0).Split('?');
        string[] array2 = array[0].Split(';');
        string[] array3 = array2[0].Split('_');
        string[] array4 = array2[1].Split('_');
        int.TryParse(array3[0], out EquipCoast1);
        int.TryParse(array3[1], out EquipCoast10);
        if (array3.Length > 2)
        {
            ZengSongLabel.text = array3[2];
        }
        OneCoast.text = EquipCoast1.ToString();
        TenCoast.text = EquipCoast10.ToString();
        string[] array5 = array4;
        ShowEquipItems.Clear();
        for (int i = 0; i < array5.Length; i++)
        {
            string text = array5[i];
            if (!string.IsNullOrEmpty(text))
            {
                int result = 0;
                int.TryParse(text, out result);
                ShowEquipItems.Add(result);
            }
        }
        // Rebuilds the show slots straight away. The tab field starts at 0, so the equipment list
        // is what appears first.
        CreatShowItems();
    }

    /// <summary>
    /// Uses the same format as EquipDate but without the optional third cost field. The show slots
    /// are not rebuilt here; the gem list is drawn only when Gem_Click switches to it.
    /// </summary>
    private void GemDate(object P_0)
    {
        string[] array = ((string)P_0).Split('?');
        string[] array2 = array[0].Split(';');
        string[] array3 = array2[0].Split('_');
        string[] array4 = array2[1].Split('_');
        int.TryParse(array3[0], out GemCoast1);
        int.TryParse(array3[1], out GemCoast10);
        string[] array5 = array4;
        ShowGemItems.Clear();
        for (int i = 0; i < array5.Length; i++)
        {
            string text = array5[i];
            if (!string.IsNullOrEmpty(text))
            {
                int result = 0;
                int.TryParse(text, out result);
                ShowGemItems.Add(result);
            }
        }
    }

    /// <summary>
    /// Handles the server's draw result. It refreshes the coin label, parses the '_'-separated type
    /// ids before '?', and skips empty tokens.
    /// </summary>
    private void Result(object P_0)
    {
        MyVcoin.text = Global.mInterClient.mMainCharacter.mVCoin.ToString();
        string[] array = ((string)P_0).Split('?')[0].Split('_');
        ResultItems.Clear();
        string[] array2 = array;
        for (int i = 0; i < array2.Length; i++)
        {
            string text = array2[i];
            if (!string.IsNullOrEmpty(text))
            {
                int result = 0;
                int.TryParse(text, out result);
                ResultItems.Add(result);
            }
        }
        JieGuoObj.SetActive(true);
        // Places the result container 1289 units to the right. The slide-in animations then move
        // it back into view, either as a whole or item by item.
        MyItemsTran.localPosition = new Vector3(1289f, 44f, 0f);
        CreatResultItems();
    }

    public void Equip_Click()
    {
        // Switches only when leaving another tab and the equipment list has arrived; otherwise the
        // click does nothing.
        if (mPanelState != 0 && ShowEquipItems.Count != 0)
        {
            EquipButtonBG.spriteName = "shangan_hong";
            EquipButtonBG.MakePixelPerfect();
            GemButtonBG.spriteName = "shangan_hei";
            GemButtonBG.MakePixelPerfect();
            DepotButtonBG.spriteName = "shangan_hei";
            DepotButtonBG.MakePixelPerfect();
            mPanel.SetActive(true);
            mButtons.SetActive(true);
            CKPanel.SetActive(false);
            CKButtons.SetActive(false);
            if (HelpPanel.activeSelf)
            {
                HelpOrBack_Click();
            }
            mPanelState = 0;
            // Resets the depot page, so the depot tab always reopens on its first page.
            CurDepot = 2;
            OneCoast.text = EquipCoast1.ToString();
            TenCoast.text = EquipCoast10.ToString();
            CreatShowItems();
            ZengSongLabel.gameObject.SetActive(true);
        }
    }

    public void Gem_Click()
    {
        if (mPanelState != 1 && ShowGemItems.Count != 0)
        {
            EquipButtonBG.spriteName = "shangan_hei";
            EquipButtonBG.MakePixelPerfect();
            GemButtonBG.spriteName = "shangan_hong";
            GemButtonBG.MakePixelPerfect();
            DepotButtonBG.spriteName = "shangan_hei";
            DepotButtonBG.MakePixelPerfect();
            mPanel.SetActive(true);
            mButtons.SetActive(true);
            CKPanel.SetActive(false);
            CKButtons.SetActive(false);
            if (HelpPanel.activeSelf)
            {
                HelpOrBack_Click();
            }
            mPanelState = 1;
            CurDepot = 2;
            OneCoast.text = GemCoast1.ToString();
            TenCoast.text = GemCoast10.ToString();
            CreatShowItems();
            ZengSongLabel.gameObject.SetActive(false);
        }
    }

    public void Depot_Click()
    {
        // mPanelState must be 2 before DifDepot runs, because CreatDepotItems returns early on any
        // other tab.
        if (mPanelState != 2)
        {
            EquipButtonBG.spriteName = "shangan_hei";
            EquipButtonBG.MakePixelPerfect();
            GemButtonBG.spriteName = "shangan_hei";
            GemButtonBG.MakePixelPerfect();
            DepotButtonBG.spriteName = "shangan_hong";
            DepotButtonBG.MakePixelPerfect();
            mPanel.SetActive(false);
            mButtons.SetActive(false);
            CKPanel.SetActive(true);
            CKButtons.SetActive(true);
            if (HelpPanel.activeSelf)
            {
                HelpOrBack_Click();
            }
            mPanelState = 2;
            CurDepot = 2;
            DifDepot();
            ZengSongLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Starts a single draw. It needs at least one free depot position, no draw in progress, and
    /// enough coins for the current tab's single cost. The request itself is sent later by SendMsg.
    /// </summary>
    public void One_Click()
    {
        if (HelpButton.spriteName == "fanhui")
        {
            HelpOrBack_Click();
        }
        // CheckNullPos counts free depot positions across both pages.
        if (CheckNullPos() < 1)
        {
            Global.Alert("宝藏仓库空间不足，请整理后再尝试");
        }
        else
        {
            if (isAnimStart)
            {
                Global.Alert("寻宝中，请稍后！");
                return;
            }
            // On the depot tab neither case matches, so nothing starts.
            switch (mPanelState)
            {
                case 0:
                    if (Global.mInterClient.mMainCharacter.mVCoin < EquipCoast1)
                    {
                        Global.Alert("元宝不足，快去充值吧！");
                    }
                    else
                    {
                        mType = 1;
                        // Only records the draw; Update picks this up on the next frame.
                        ChangeJieGuoAlpha = true;
                    }
                    break;

                case 1:
                    if (Global.mInterClient.mMainCharacter.mVCoin < GemCoast1)
                    {
                        Global.Alert("元宝不足，快去充值吧！");
                    }
                    else
                    {
                        mType = 1;
                        ChangeJieGuoAlpha = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Same as One_Click for ten draws. It needs 10 free depot positions and the ten-draw cost.
    /// </summary>
    public void Ten_Click()
    {
        if (HelpButton.spriteName == "fanhui")
        {
            HelpOrBack_Click();
        }
        if (CheckNullPos() < 10)
        {
            Global.Alert("宝藏仓库空间不足，请整理后再尝试");
        }
        else
        {
            if (isAnimStart)
            {
                Global.Alert("寻宝中，请稍后！");
                return;
            }
            switch (mPanelState)
            {
                case 0:
                    if (Global.mInterClient.mMainCharacter.mVCoin < EquipCoast10)
                    {
                        Global.Alert("元宝不足，快去充值吧！");
                    }
                    else
                    {
                        mType = 10;
                        ChangeJieGuoAlpha = true;
                    }
                    break;

                case 1:
                    if (Global.mInterClient.mMainCharacter.mVCoin < GemCoast10)
                    {
                        Global.Alert("元宝不足，快去充值吧！");
                    }
                    else
                    {
                        mType = 10;
                        ChangeJieGuoAlpha = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Repeat draw from the result screen. The panel is already visible, so the fade is skipped:
    /// old results are hidden and the animation starts at once. mType is not set here, so SendMsg
    /// uses the value left from the previous draw.
    /// </summary>
    public void OneMore_Click()
    {
        if (CheckNullPos() < 1)
        {
            Global.Alert("宝藏仓库空间不足，请整理后再尝试");
        }
        else if (isAnimStart)
        {
            Global.Alert("寻宝中，请稍后！");
        }
        else
        {
            switch (mPanelState)
            {
                case 0:
                    if (Global.mInterClient.mMainCharacter.mVCoin < EquipCoast1)
                    {
                        Global.Alert("元宝不足，快去充值吧！");
                        break;
                    }
                    ReSetRound();
                    AnimStart();
                    break;

                case 1:
                    if (Global.mInterClient.mMainCharacter.mVCoin < GemCoast1)
                    {
                        Global.Alert("元宝不足，快去充值吧！");
                        break;
                    }
                    ReSetRound();
                    AnimStart();
                    break;
            }
        }
    }

    /// <summary>
    /// Ten-draw counterpart of OneMore_Click, with the same checks and the same reliance on the
    /// mType left from the previous draw.
    /// </summary>
    public void TenMore_Click()
    {
        if (CheckNullPos() < 10)
        {
            Global.Alert("宝藏仓库空间不足，请整理后再尝试");
        }
        else if (isAnimStart)
        {
            Global.Alert("寻宝中，请稍后！");
        }
        else
        {
            switch (mPanelState)
            {
                case 0:
                    if (Global.mInterClient.mMainCharacter.mVCoin < EquipCoast10)
                    {
                        Global.Alert("元宝不足，快去充值吧！");
                        break;
                    }
                    ReSetRound();
                    AnimStart();
                    break;

                case 1:
                    if (Global.mInterClient.mMainCharacter.mVCoin < GemCoast10)
                    {
                        Global.Alert("元宝不足，快去充值吧！");
                        break;
                    }
                    ReSetRound();
                    AnimStart();
                    break;
            }
        }
    }

    /// <summary>
    /// Closes the result screen and restores the draw view. It also runs when talk id 5 arrives.
    /// Alpha returns to 0 so the next fade starts from transparent, and mType 0 keeps SendMsg from
    /// sending.
    /// </summary>
    public void Sure_Click()
    {
        JieGuoPanel.gameObject.SetActive(false);
        JieGuoPanel.alpha = 0f;
        AllItemBG.SetActive(true);
        mDownButtons.SetActive(true);
        AllItemsTran.gameObject.SetActive(true);
        ReSetRound();
        mType = 0;
    }

    /// <summary>
    /// Hides the result slots and the repeat-draw bar but keeps the slot objects for reuse.
    /// </summary>
    private void ReSetRound()
    {
        JieGuoDown.SetActive(false);
        JieGuoObj.SetActive(false);
        foreach (SevenDayItem current in mResultItems)
        {
            if (current != null)
            {
                current.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides and clears every show slot before refilling, so slots beyond the new list's length
    /// stay hidden and keep no old icon.
    /// </summary>
    private void ReSetShowItems()
    {
        foreach (SevenDayItem current in mShowItems)
        {
            if (current != null)
            {
                current.gameObject.SetActive(false);
                current.StartLoading = false;
                current.ItemEffect.spriteName = string.Empty;
                current.ItemEffect.atlas = null;
                current.ItemTex.material = null;
                current.ItemTex.mainTexture = null;
            }
        }
    }

    public void DestroyDepot_Click()
    {
        // Sends the recover request for the depot page currently shown.
        Global.mInterClient.RecoverEquipmentFromTreasuresDepot(CurDepot);
    }

    public void OneKeyBreakDown()
    {
        // Maps depot page 2 to 2 and page 3 to 3; any other page value gives 1.
        int num = 1;
        switch (CurDepot)
        {
            case 2:
                num = 2;
                break;

            case 3:
                num = 3;
                break;
        }
        AFUIManager.GetInstance().Open("afmenu", new FullShieldWindowMsg("装备分解", null, num), null);
    }

    /// <summary>
    /// Sets up the recycle prompt. The text before '?' must hold at least five '_'-separated
    /// fields. The first four are reward counts and the fifth is stored for Sure_Destroy. With
    /// "5_0_2_0_X", reward entries 0 and 2 show 5 and 2, entries 1 and 3 are hidden, and CycleMsg
    /// becomes "X".
    /// </summary>
    private void ShowCycleTips(object P_0)
    {
        string text = (string)P_0;
        if (!text.Contains("?"))
        {
            return;
        }
        text = text.Split('?')[0];
        if (!text.Contains("_"))
        {
            return;
        }
        // The base font size is captured only once (sentinel -1), so repeated prompts stay at base
        // minus 2 instead of shrinking each time.
        if (CycleTipsBaseSize < 0)
        {
            CycleTipsBaseSize = CycleTips.fontSize;
        }
        CycleTips.fontSize = CycleTipsBaseSize - 2;
        CycleTips.text = "所有物品将永久消失且不可找回,是否继续回收?\n回收可获得以下奖励:";
        // With four or fewer fields the prompt text is set but the panel is not opened.
        if (text.Split('_').Length <= 4)
        {
            return;
        }
        int result;
        int.TryParse(text.Split('_')[0], out result);
        int result2;
        int.TryParse(text.Split('_')[1], out result2);
        int result3;
        int.TryParse(text.Split('_')[2], out result3);
        int result4;
        int.TryParse(text.Split('_')[3], out result4);
        if (result > 0)
        {
            AllCycleNum[0].text = result.ToString();
            AllTypeCycle[0].SetActive(true);
        }
        else
        {
            AllTypeCycle[0].SetActive(false);
        }
        if (result2 > 0)
        {
            AllCycleNum[1].text = result2.ToString();
            AllTypeCycle[1].SetActive(true);
        }
        else
        {
            AllTypeCycle[1].SetActive(false);
        }
        if (result3 > 0)
        {
            AllCycleNum[2].text = result3.ToString();
            AllTypeCycle[2].SetActive(true);
        }
        else
        {
            AllTypeCycle[2].SetActive(false);
        }
        if (result4 > 0)
        {
            AllCycleNum[3].text = result4.ToString();
            AllTypeCycle[3].SetActive(true);
        }
        else
        {
            AllTypeCycle[3].SetActive(false);
        }
        CycleMsg = text.Split('_')[4];
        CyclePanel.SetActive(true);
        mCycleGrid.Reposition();
    }

    /// <summary>
    /// Rebuilds the depot only when the page actually changes. Depot_Two works the same way for
    /// page 3.
    /// </summary>
    public void Depot_One()
    {
        if (CurDepot != 2)
        {
            CurDepot = 2;
            DifDepot();
        }
    }

    public void Depot_Two()
    {
        if (CurDepot != 3)
        {
            CurDepot = 3;
            DifDepot();
        }
    }

    /// <summary>
    /// Highlights the selected page tab, then rebuilds the 50 slots for that page.
    /// </summary>
    private void DifDepot()
    {
        switch (CurDepot)
        {
            case 2:
                Depot1BG.spriteName = "shangan_hong";
                Depot2BG.spriteName = "shangan_hei";
                break;

            case 3:
                Depot1BG.spriteName = "shangan_hei";
                Depot2BG.spriteName = "shangan_hong";
                break;
        }
        CreatDepotItems();
    }

    /// <summary>
    /// Sends back the fifth field that ShowCycleTips stored, then closes the prompt.
    /// </summary>
    public void Sure_Destroy()
    {
        Global.mInterClient.IconTalk("TreasureDig", string.Empty, CycleMsg);
        Cancel_Destroy();
    }

    public void Cancel_Destroy()
    {
        CyclePanel.SetActive(false);
    }

    public void RefreshDepot_Click()
    {
        // Allows one sort request per cooldown. Update clears DepotRefresh after DepotRefreshTime
        // seconds.
        if (DepotRefresh)
        {
            Global.Alert("整理中,请稍后!");
            return;
        }
        Global.mInterClient.SortTreasureDepot(CurDepot);
        DepotRefresh = true;
    }

    /// <summary>
    /// Moves the picked depot item to the lowest free bag index from 0 to 48. The bag is searched
    /// under a lock on the item table. The full-bag alert is checked before the position range.
    /// </summary>
    private void PutToEquip()
    {
        if (mPanelState != 2)
        {
            return;
        }
        int num = -1;
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            for (int i = 0; i < 49; i++)
            {
                if (!Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
                {
                    num = i;
                    break;
                }
            }
        }
        if (num == -1)
        {
            Global.Alert("背包已满,无法取出");
            return;
        }
        // Accepts only 2000 to 2048 or 3000 to 3048. For example, 2049 fails both ranges and
        // returns without a request.
        if ((PickPos <= 1999 || PickPos >= 2049) && (PickPos <= 2999 || PickPos >= 3049))
        {
            return;
        }
        Global.mInterClient.ItemPositionExchange(PickPos, num);
    }

    /// <summary>
    /// Asks for confirmation through the shared confirm window. The reply arrives in
    /// onConfirmBreakDownResult, which acts on PickPos.
    /// </summary>
    private void BreakDown_Click()
    {
        ConfirmWindowParam confirmWindowParam = new ConfirmWindowParam();
        confirmWindowParam.text = "物品将会被分解，是否继续？";
        confirmWindowParam.clickbutton = new ConfirmWindow.OKorCancle(onConfirmBreakDownResult);
        MsgDispatch.SendMsg(MsgID.WINDOW_CONFIRM, confirmWindowParam, false);
    }

    private void onConfirmBreakDownResult(bool result)
    {
        if (result)
        {
            InterMsg.InterItem item = Global.mInterClient.mMainCharacter.mItems[PickPos] as InterMsg.InterItem;
            EquipBreakDowner equipBreakDowner = new EquipBreakDowner();
            equipBreakDowner.BreakDown(item);
        }
    }

    public void PickOut_Click()
    {
        // Requests a take-out from the depot page currently shown.
        Global.mInterClient.GetFromTreasuresDepot(0, CurDepot);
    }

    public void HelpOrBack_Click()
    {
        SetHelpLabel();
        PubHelp.Instance.ShowHelp("寻宝规则", HelpDespLabel.text, 99, "Default", 792, 412);
    }

    /// <summary>
    /// Shows the item tip for a slot with a nonzero type id. On the depot tab, a slot found in
    /// mDepotItems by its position is remembered in PickPos and gets a PutToEquip button in the
    /// tip.
    /// </summary>
    private void Selected_Click(GameObject obj)
    {
        SevenDayItem sevenDayItem = obj.GetComponent<SevenDayItem>();
        if (sevenDayItem != null && sevenDayItem.TypeID != 0)
        {
            ItemTipPanel.Instance.Init(null, sevenDayItem.TypeID, string.Empty, true, true, -1);
            if (mPanelState == 2)
            {
                foreach (SevenDayItem current in mDepotItems)
                {
                    if (current.Pos == sevenDayItem.Pos)
                    {
                        PickPos = sevenDayItem.Pos;
                        Dictionary<string, ItemTipButtonMsg.ClickCallBack> dictionary = new Dictionary<string, ItemTipButtonMsg.ClickCallBack>();
                        dictionary.Add("PutToEquipButton", new ItemTipButtonMsg.ClickCallBack(PutToEquip));
                        ItemTipPanel.Instance.InitButton(dictionary);
                        break;
                    }
                }
            }
            ItemTipPanel.Instance.mTargetTip = SelectedEffect.gameObject;
            // Reparents the highlight to the clicked slot's parent and copies its scale and
            // position, so it sits over the slot. Assigning the atlas is what lets Update start
            // animating it.
            SelectedEffect.gameObject.transform.parent = obj.transform.parent;
            SelectedEffect.gameObject.transform.localScale = new Vector3(obj.transform.localScale.x, obj.transform.localScale.y, obj.transform.localScale.z);
            SelectedEffect.gameObject.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z);
            SelectedEffect.atlas = _UIMsgReceive.SelectedEffect;
            SelectedEffect.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Fills up to 13 show slots from the current tab's id list. On the depot tab the list is
    /// empty, so the slots are only cleared.
    /// </summary>
    private void CreatShowItems()
    {
        List<int> list = new List<int>();
        switch (mPanelState)
        {
            case 0:
                list = ShowEquipItems;
                break;

            case 1:
                list = ShowGemItems;
                break;
        }
        ReSetShowItems();
        for (int i = 0; i < list.Count; i++)
        {
            // Only indexes 0 to 12 have a layout; later ids are ignored.
            if (i > 12)
            {
                return;
            }
            if (mShowItems[i] == null)
            {
                GameObject gameObject = Instantiate(ItemPrefab) as GameObject;
                gameObject.transform.parent = AllItemsTran;
                gameObject.transform.localScale = Vector3.one;
                // Layout is a row of five at y 131, a middle row of three (indexes 5 to 7) at y 0,
                // and a row of five at y -142, with columns 172 apart.
                switch (i)
                {
                    case 0:
                        gameObject.transform.localPosition = new Vector3(-344f, 131f, 0f);
                        break;

                    case 1:
                        gameObject.transform.localPosition = new Vector3(-172f, 131f, 0f);
                        break;

                    case 2:
                        gameObject.transform.localPosition = new Vector3(0f, 131f, 0f);
                        break;

                    case 3:
                        gameObject.transform.localPosition = new Vector3(172f, 131f, 0f);
                        break;

                    case 4:
                        gameObject.transform.localPosition = new Vector3(344f, 131f, 0f);
                        break;

                    case 5:
                        gameObject.transform.localPosition = new Vector3(-172f, 0f, 0f);
                        break;

                    case 6:
                        gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                        break;

                    case 7:
                        gameObject.transform.localPosition = new Vector3(172f, 0f, 0f);
                        break;

                    case 8:
                        gameObject.transform.localPosition = new Vector3(-344f, -142f, 0f);
                        break;

                    case 9:
                        gameObject.transform.localPosition = new Vector3(-172f, -142f, 0f);
                        break;

                    case 10:
                        gameObject.transform.localPosition = new Vector3(0f, -142f, 0f);
                        break;

                    case 11:
                        gameObject.transform.localPosition = new Vector3(172f, -142f, 0f);
                        break;

                    case 12:
                        gameObject.transform.localPosition = new Vector3(344f, -142f, 0f);
                        break;
                }
                mShowItems[i] = gameObject.GetComponent<SevenDayItem>();
            }
            if (mShowItems[i].ItemBG != null)
            {
                // The middle row, indexes 5 to 7, gets a different frame sprite from the outer
                // rows.
                if (i > 4 && i < 8)
                {
                    mShowItems[i].ItemBG.spriteName = "kuang_2";
                }
                else
                {
                    mShowItems[i].ItemBG.spriteName = "dakuang";
                }
                mShowItems[i].ItemBG.MakePixelPerfect();
                mShowItems[i].ItemBG.gameObject.SetActive(true);
            }
            if (mShowItems[i].UpGradeCount != null)
            {
                mShowItems[i].UpGradeCount.text = string.Empty;
            }
            if (mShowItems[i].Tips != null)
            {
                mShowItems[i].Tips.gameObject.SetActive(false);
            }
            if (mShowItems[i].Num != null)
            {
                mShowItems[i].Num.text = string.Empty;
            }
            mShowItems[i].TypeID = list[i];
            // int.MaxValue matches no depot position, so show slots never take part in the depot
            // lookups.
            mShowItems[i].Pos = 2147483647;
            mShowItems[i].init(base.gameObject, 2147483647);
            mShowItems[i].gameObject.SetActive(true);
            mShowItems[i].StartLoading = true;
            // The icon loads asynchronously; see GetItemTexture.
            StartCoroutine(GetItemTexture(mShowItems[i], 0f));
        }
    }

    /// <summary>
    /// Refreshes the one depot slot whose position matches the message. If the item table no longer
    /// holds that position, the slot is cleared. Positions on the other page match no slot and are
    /// ignored.
    /// </summary>
    private void PickOutItem(int P_0)
    {
        if (mPanelState != 2)
        {
            return;
        }
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            for (int i = 0; i < 50; i++)
            {
                if (!(mDepotItems[i] == null))
                {
                    if (mDepotItems[i].Pos == P_0)
                    {
                        if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(P_0))
                        {
                            InterMsg.InterItem interItem = (Global.mInterClient.mMainCharacter.mItems[P_0] as InterMsg.InterItem);
                            mDepotItems[i].TypeID = interItem.mTypeID;
                            if (mDepotItems[i].Num != null)
                            {
                                mDepotItems[i].Num.text = interItem.mZipNum.ToString();
                            }
                            StartCoroutine(GetItemTexture(mDepotItems[i], 0f));
                        }
                        else
                        {
                            mDepotItems[i].ClearItemObj();
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Re-reads every occupied depot slot from the item table, updating type, count and icon, or
    /// clearing it when the position is gone. Slots that were empty are skipped, so a newly filled
    /// position appears only when CreatDepotItems rebuilds the page.
    /// </summary>
    private void FreshDepot()
    {
        if (mPanelState != 2)
        {
            return;
        }
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            for (int i = 0; i < mDepotItems.Count; i++)
            {
                if (!(mDepotItems[i] == null) && mDepotItems[i].TypeID != 0)
                {
                    if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(mDepotItems[i].Pos))
                    {
                        InterMsg.InterItem interItem = (Global.mInterClient.mMainCharacter.mItems[mDepotItems[i].Pos] as InterMsg.InterItem);
                        mDepotItems[i].TypeID = interItem.mTypeID;
                        if (mDepotItems[i].Num != null)
                        {
                            mDepotItems[i].Num.text = interItem.mZipNum.ToString();
                        }
                        StartCoroutine(GetItemTexture(mDepotItems[i], 0f));
                    }
                    else
                    {
                        mDepotItems[i].ClearItemObj();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds or reuses 50 depot slots in a 10-column grid for the current page. Each slot reads
    /// its item, if any, from the character's item table. Afterwards the selection highlight is
    /// hidden and the scroll view is reset to the top.
    /// </summary>
    private void CreatDepotItems()
    {
        if (mPanelState != 2)
        {
            return;
        }
        for (int i = 0; i < 50; i++)
        {
            if (mDepotItems[i] == null)
            {
                GameObject gameObject = Instantiate(ItemPrefab) as GameObject;
                gameObject.transform.parent = DepotItemsTran;
                gameObject.transform.localScale = Vector3.one;
                // Columns are 111 apart and rows 121 down. For i = 23: x = 3 × 111 = 333, and the
                // integer division -23 / 10 = -2 gives y = -242.
                float x = (float)(i % 10) * 111f;
                float y = (float)(-i / 10) * 121f;
                gameObject.transform.localPosition = new Vector3(x, y, 0f);
                mDepotItems[i] = gameObject.GetComponent<SevenDayItem>();
            }
            if (mDepotItems[i].ItemBG != null)
            {
                mDepotItems[i].ItemBG.gameObject.SetActive(true);
                mDepotItems[i].ItemBG.autoResizeBoxCollider = false;
                mDepotItems[i].ItemBG.GetComponent<BoxCollider>().size = new Vector3(150f, 150f, 0f);
            }
            if (mDepotItems[i].Suo != null && i == 49)
            {
                mDepotItems[i].Suo.SetActive(true);
            }
            if (mDepotItems[i].UpGradeCount != null)
            {
                mDepotItems[i].UpGradeCount.text = string.Empty;
            }
            if (mDepotItems[i].Tips != null)
            {
                mDepotItems[i].Tips.gameObject.SetActive(false);
            }
            // Page 2 gives positions 2000 to 2049 and page 3 gives 3000 to 3049. Slot 49 (2049 or
            // 3049) lies outside the ranges that CheckNullPos counts and PutToEquip accepts.
            int num = i + 1000 * CurDepot;
            mDepotItems[i].Pos = num;
            if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(num))
            {
                InterMsg.InterItem interItem = (Global.mInterClient.mMainCharacter.mItems[num] as InterMsg.InterItem);
                mDepotItems[i].TypeID = interItem.mTypeID;
                if (mDepotItems[i].Num != null)
                {
                    mDepotItems[i].Num.text = interItem.mZipNum.ToString();
                }
                StartCoroutine(GetItemTexture(mDepotItems[i], 0f));
            }
            else
            {
                mDepotItems[i].ClearItemObj();
            }
            mDepotItems[i].init(base.gameObject, 2147483647);
        }
        SelectedEffect.gameObject.SetActive(false);
        ReSetDragPanel();
    }

    /// <summary>
    /// Shows the draw result. Exactly one id uses slot 0, and exactly ten ids use slots 1 to 10,
    /// with the unused kind hidden. Any other count returns before any animation, so the
    /// repeat-draw bar never appears.
    /// </summary>
    private void CreatResultItems()
    {
        switch (ResultItems.Count)
        {
            case 10:
                if (mResultItems[0] != null)
                {
                    mResultItems[0].gameObject.SetActive(false);
                }
                for (int i = 0; i < ResultItems.Count; i++)
                {
                    if (mResultItems[i + 1] == null)
                    {
                        GameObject gameObject = Instantiate(ItemPrefab) as GameObject;
                        gameObject.transform.parent = MyItemsTran;
                        gameObject.transform.localScale = Vector3.one;
                        gameObject.transform.localPosition = Vector3.zero;
                        mResultItems[i + 1] = gameObject.GetComponent<SevenDayItem>();
                    }
                    else
                    {
                        mResultItems[i + 1].gameObject.SetActive(true);
                    }
                    if (mResultItems[i + 1].ItemBG != null)
                    {
                        mResultItems[i + 1].ItemBG.gameObject.SetActive(true);
                    }
                    if (mResultItems[i + 1].UpGradeCount != null)
                    {
                        mResultItems[i + 1].UpGradeCount.text = string.Empty;
                    }
                    if (mResultItems[i + 1].Tips != null)
                    {
                        mResultItems[i + 1].Tips.gameObject.SetActive(false);
                    }
                    mResultItems[i + 1].TypeID = ResultItems[i];
                    mResultItems[i + 1].Pos = 2147483647;
                    if (mResultItems[i + 1].Num != null)
                    {
                        mResultItems[i + 1].Num.text = "1";
                    }
                    StartCoroutine(GetItemTexture(mResultItems[i + 1], 0f));
                    mResultItems[i + 1].init(base.gameObject, 2147483647);
                }
                break;

            case 1:
                for (int j = 1; j < 11; j++)
                {
                    if (mResultItems[j] != null)
                    {
                        mResultItems[j].gameObject.SetActive(false);
                    }
                }
                if (mResultItems[0] == null)
                {
                    GameObject gameObject2 = Instantiate(ItemPrefab) as GameObject;
                    gameObject2.transform.parent = MyItemsTran;
                    gameObject2.transform.localScale = Vector3.one;
                    gameObject2.transform.localPosition = Vector3.zero;
                    mResultItems[0] = gameObject2.GetComponent<SevenDayItem>();
                }
                else
                {
                    mResultItems[0].gameObject.SetActive(true);
                }
                if (mResultItems[0].ItemBG != null)
                {
                    mResultItems[0].ItemBG.gameObject.SetActive(true);
                }
                if (mResultItems[0].UpGradeCount != null)
                {
                    mResultItems[0].UpGradeCount.text = string.Empty;
                }
                if (mResultItems[0].Tips != null)
                {
                    mResultItems[0].Tips.gameObject.SetActive(false);
                }
                mResultItems[0].TypeID = ResultItems[0];
                mResultItems[0].Pos = 2147483647;
                if (mResultItems[0].Num != null)
                {
                    mResultItems[0].Num.text = "1";
                }
                StartCoroutine(GetItemTexture(mResultItems[0], 0f));
                mResultItems[0].init(base.gameObject, 2147483647);
                break;

            default:
                return;
        }
        // The grid lays out the active result slots inside the container that Result placed at x
        // 1289.
        mGrid.Reposition();
        // A single result slides in as a whole container, moving from x 1289 to 9 in 0.5 s, and
        // LeftMoveEnd runs when it lands.
        if (ResultItems.Count == 1)
        {
            iTween.MoveTo(MyItemsTran.gameObject, iTween.Hash(new object[]
            {
                "position", new Vector3(9f, 44f, 0f), "islocal", true, "time", 0.5f, "EaseType", iTween.EaseType.easeOutBack, "oncomplete",
                "LeftMoveEnd", "oncompletetarget", base.gameObject
            }));
            return;
        }
        StartCoroutine(ShowAnim(1, 0f));
    }

    /// <summary>
    /// Slides result slot index left by 1289 over 0.25 s, then schedules the next slot 0.1 s later.
    /// Slot 1 starts at 0 s and slot 10 at 0.9 s, landing about 1.15 s after the first. Only slot
    /// 10 carries the LeftMoveEnd callback, so the repeat-draw bar appears after the last item
    /// lands.
    /// </summary>
    private IEnumerator ShowAnim(int index, float wait = 0f)
    {
        yield return new WaitForSeconds(wait);
        if (index == 10)
        {
            iTween.MoveTo(mResultItems[index].gameObject, iTween.Hash(new object[]
            {
                "position", new Vector3(mResultItems[index].transform.localPosition.x - 1289f, mResultItems[index].transform.localPosition.y, mResultItems[index].transform.localPosition.z), "islocal", true, "time", 0.25f, "EaseType", iTween.EaseType.easeOutBack, "oncomplete",
                "LeftMoveEnd", "oncompletetarget", base.gameObject
            }));
        }
        else
        {
            iTween.MoveTo(mResultItems[index].gameObject, iTween.Hash(new object[]
                {
                    "position", new Vector3(mResultItems[index].transform.localPosition.x - 1289f, mResultItems[index].transform.localPosition.y, mResultItems[index].transform.localPosition.z), "islocal", true, "time", 0.25f, "EaseType", iTween.EaseType.easeOutBack, "oncompletetarget",
                    base.gameObject
                }));
            StartCoroutine(ShowAnim(index + 1, 0.1f));
        }
        yield break;
    }

    /// <summary>
    /// Sets up the repeat-draw bar. An active slot 10 means a ten-draw was shown, so the bar shows
    /// the ten-draw cost and handler. Otherwise an active slot 0 means a single draw. The handler
    /// name is what UIButtonMessage calls on click.
    /// </summary>
    private void LeftMoveEnd()
    {
        iTween.Stop(MyItemsTran.gameObject);
        if (mResultItems[10] != null && mResultItems[10].gameObject.activeSelf)
        {
            switch (mPanelState)
            {
                case 0:
                    MoreCoast.text = EquipCoast10.ToString();
                    break;

                case 1:
                    MoreCoast.text = GemCoast10.ToString();
                    break;
            }
            MoreButtonFont.text = "再抽[e1a800]10[-]次";
            MoreButton.functionName = "TenMore_Click";
            JieGuoDown.SetActive(true);
            return;
        }
        if (mResultItems[0] != null && mResultItems[0].gameObject.activeSelf)
        {
            switch (mPanelState)
            {
                case 0:
                    MoreCoast.text = EquipCoast1.ToString();
                    break;

                case 1:
                    MoreCoast.text = GemCoast1.ToString();
                    break;
            }
            MoreButtonFont.text = "再抽[e1a800]1[-]次";
            MoreButton.functionName = "OneMore_Click";
            JieGuoDown.SetActive(true);
        }
    }

    /// <summary>
    /// Loads one slot's icon after an optional delay, skipping a slot that has been destroyed. If
    /// the item description is not cached yet, it is requested and this coroutine retries every 0.5
    /// s until the description exists.
    /// </summary>
    private IEnumerator GetItemTexture(SevenDayItem Item, float waitCount = 0f)
    {
        yield return new WaitForSeconds(waitCount);
        if (!(Item == null))
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                if (!Global.mInterClient.mItemDesp2.ContainsKey(Item.TypeID))
                {
                    Global.mInterClient.GetItemDesp(Item.TypeID, string.Empty);
                    StartCoroutine(GetItemTexture(Item, 0.5f));
                }
                else
                {
                    Items.Add(Item);
                    string iconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[Item.TypeID].mIconID);
                    Item.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
                    Item.ItemEffect.spriteName = string.Empty;
                    Item.OpenEffect = true;
                    Item.StartLoading = true;
                    // The int overload of Random.Range excludes its upper bound, so the effect id
                    // is 0 to 3.
                    Item.mEffectID = UnityEngine.Random.Range(0, 4);
                    int quality = Global.mInterClient.mItemDesp2[Item.TypeID].mQuality;
                    Item.EffectColor = EquipUtil.GetEffectColor(quality);
                    // Qualities with no effect color show no effect.
                    if (Item.EffectColor.Equals(string.Empty))
                    {
                        Item.OpenEffect = false;
                    }
                    // The icon id is turned into a path and loaded through the shared loader.
                    // LoadDone receives the bytes along with this LoadParam, which names the icon
                    // and the target texture.
                    string strUrl = "data/i/" + iconID + ".png";
                    BaoZang.LoadParam lp = new BaoZang.LoadParam();
                    lp.IconID = iconID;
                    lp.ItemTex = Item.ItemTex;
                    Global.netload.LoadData(strUrl, new LoadCallback(LoadDone), lp, false);
                    Item.StartLoading = false;
                }
            }
        }
        yield break;
    }

    /// <summary>
    /// Applies a loaded icon. If a material for the icon is already cached, that material is reused
    /// and the newly decoded texture is unused. Otherwise a material is built with Item_Shader and
    /// cached. Null bytes or a failed decode leave the slot unchanged.
    /// </summary>
    private void LoadDone(object retValue, object param)
    {
        byte[] array = (byte[])retValue;
        BaoZang.LoadParam loadParam = (BaoZang.LoadParam)param;
        if (array != null)
        {
            Texture2D texture2D = Global.byte2texture(array);
            if (texture2D != null)
            {
                if (ItemMat.ContainsKey(loadParam.IconID))
                {
                    loadParam.ItemTex.material = ItemMat[loadParam.IconID];
                }
                else
                {
                    Material material = new Material(Item_Shader);
                    material.mainTexture = texture2D;
                    loadParam.ItemTex.material = material;
                    ItemMat[loadParam.IconID] = material;
                }
                texture2D = null;
            }
            array = null;
        }
    }

    /// <summary>
    /// Counts occupied depot positions 2000 to 2048 and 3000 to 3048, 49 per page, under a lock,
    /// and returns 98 minus that count. With 10 and 5 items it returns 83.
    /// </summary>
    private int CheckNullPos()
    {
        int num = 0;
        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            for (int i = 2000; i < 2049; i++)
            {
                if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
                {
                    num++;
                }
            }
            for (int j = 3000; j < 3049; j++)
            {
                if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(j))
                {
                    num++;
                }
            }
        }
        return 98 - num;
    }

    /// <summary>
    /// Restores the depot scroll view to its starting position, clip region and scrollbar value, so
    /// a rebuilt page starts at the top.
    /// </summary>
    private void ReSetDragPanel()
    {
        DepotItemsTran.localPosition = new Vector3(-65f, -37f, 0f);
        DepotItemsPanel.clipOffset = new Vector2(0f, 11f);
        DepotItemsPanel.baseClipRegion = new Vector4(545f, -125f, 1200f, 400f);
        DepotItemsPanel.clipSoftness = new Vector2(11f, 11f);
        mScrollBar.value = 0f;
    }

    /// <summary>
    /// Sets the help text for the draw tabs; on the depot tab the text is empty.
    /// </summary>
    private void SetHelpLabel()
    {
        switch (mPanelState)
        {
            case 0:
            case 1:
                HelpDespLabel.text = "1、寻宝分为【装备寻宝】和【宝石寻宝】两种，消耗少量的元宝就有机会获得极品装备、高级材料或高级宝石。\n2、【抽取装备】可以获得游戏中各种【高级装备】。\n3、【抽取宝石】可以获得游戏中各种【高级宝石】。";
                break;

            case 2:
                HelpDespLabel.text = string.Empty;
                break;
        }
    }

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }

    /// <summary>
    /// Carries the icon id and the destination texture through the asynchronous load into LoadDone.
    /// </summary>
    private class LoadParam
    {
        public string IconID;

        public UITexture ItemTex;
    }
}
