/*
 * Singleton that tracks one current AfWindow in curWindow and opens windows from
 * FullShieldWindowMsg requests. Show validates the request with AfWindow.CheckValid and filters
 * activity menus against the server's enabled window keys. It then closes the current window,
 * instantiates the full or half prefab chosen by the item's Style, wires and scales it, and passes
 * control to AfWindow.Show. Static helpers map activity menu names to integer keys and decide
 * which activity menus are visible and what tip count they carry. These helpers read
 * Global.mInterClient.mEnable_Window under a lock. The file also defines the data types the menu
 * JSON maps onto, plus small size holders and a LitJson wrapper.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using LitJson;
using INTF;

public class AfWindowMgr : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. Menu windows and static callers reach the manager through it.
    /// </summary>
    public static AfWindowMgr Instance;

    public GameObject fullShieldPref;
    public GameObject halfShieldPref;

    public AfWindow curWindow;

    /// <summary>
    /// True only while the current window came from the full-shield prefab. FullshieldShowing also
    /// requires curWindow to be non-null.
    /// </summary>
    bool isFullshield = false;

    static Dictionary<string, int> activityKeyMap;

    float scaleSize = 1f;
    /// <summary>
    /// When false, Show still closes the current window but opens nothing except the "选择服务器" menu.
    /// </summary>
    bool openAbility = true;
    
    void Awake()
    {
        Instance = this;
        SetScaleSize(DisplayMap.UICameraSize);
    }

    public void SetOpenAbility(bool openAbility)
    {
        this.openAbility = openAbility;
    }

    /// <summary>
    /// Stores the scale for later windows and applies it to the current one, unless that window is
    /// "选择服务器" or "公告". Those two keep the prefab scale here and in Show.
    /// </summary>
    public void SetScaleSize(float size)
    {
        scaleSize = size;
        if (curWindow != null)
        {
            if (curWindow.curMainMenu == "选择服务器" || curWindow.curMainMenu == "公告")
            {
                return;
            }
            curWindow.transform.localScale = scaleSize * Vector3.one;
        }
    }
    public void CloseGuide()
    {
        GuideTip.Instance.CloseGuide(true);
    }
    public bool isOpen(string menu)
    {
        if (curWindow == null)
        { 
            return false; 
        }
        if(curWindow.curMainMenu!=menu)
        { 
            return false; 
        }
        return true;
    }
    /// <summary>
    /// True only when both names match and the current submenu is non-empty, so a window without a
    /// submenu never matches.
    /// </summary>
    public bool isOpen(string menu , string submenu)
    {
        if (curWindow == null)
        {
            return false;
        }
        if (curWindow.curMainMenu != menu)
        {
            return false;
        }
        if (!string.IsNullOrEmpty(curWindow.curSubMenu) &&
            curWindow.curSubMenu == submenu)
        {
            return true;
        }
        return false;
    }
    public bool FullshieldShowing()
    {
        if (curWindow == null)
        {
            return false;
        }
        return isFullshield;
    }
    public Transform GetBtnTranform(string btnName)
    {
        if (curWindow != null)
        {
            return curWindow.GetBtnTransform(btnName);
        }
        return null;
    }
    public Transform GetSubBtnTransform(string btnName)
    {
        if (curWindow != null)
        {
            return curWindow.GetSubBtnTransform(btnName);
        }
        return null;
    }
    public Transform GetCloseTransform()
    {
        if (curWindow != null)
        {
            return curWindow.GetCloseTransform();
        }
        return null;
    }
    /// <summary>
    /// Clamps to the UIPanel alpha range. For example, 1.5 becomes 1 and -0.2 becomes 0.
    /// </summary>
    public void ChangeTransparent(float value)
    {
        if (value < 0f)
        {
            value = 0f;
        }
        else if (value > 1f)
        {
            value = 1f;
        }

        if (curWindow != null)
        {
            curWindow.SetTransparent(value);
        }
    }

    /// <summary>
    /// Validation and filtering run before the old window is closed, so a menu that is not allowed
    /// leaves the current window untouched. The openAbility check comes after closing, so a blocked
    /// request still clears the screen.
    /// </summary>
    public void Show(FullShieldWindowMsg msg)
    {
        Menu menuInfo;
        //检查msg的menu和menufilename是否合法,合法的情况下,修改合法点menuInfo
        FullShieldWindowMsg msgValid = AfWindow.CheckValid(msg,out menuInfo);
        // Filtering can remove the item CheckValid chose, so the chosen menu is checked again
        // here.
        menuInfo = MenuFilter(menuInfo, msgValid.option.jsonFileName);
        if (!menuInfo.Contain(msgValid.menu))
        {
            Debug.Log("error, 菜单未允许打开");
            return; 
        }
        CloseWithoutRollback();
        //逻辑开关
        if (!msgValid.menu.Equals("选择服务器") && !openAbility)
        {
            return;
        }
        AfMenuItem menuItem = menuInfo.Get(msgValid.menu);
        // An empty Style is written back as "fullshield" on the parsed item. AfWindow.Show
        // compares Style against that exact value.
        if (string.IsNullOrEmpty(menuItem.Style))
        {
            menuItem.Style = "fullshield";
        }
        if (menuItem.Style.Contains("fullshield"))
        {
            isFullshield = true;
            // The full-shield prefab gets its AfWindow added here and wired by child names. The
            // half-shield prefab already carries the component and is only sized.
            GameObject go = Instantiate(fullShieldPref) as GameObject;
            go.transform.parent = this.transform;
            go.transform.localScale = Vector3.one;
            curWindow = go.AddComponent<AfWindow>();
            InitFullShiled(curWindow);
            if (menuItem.Style.Contains("noblackbg"))
            {
                msgValid.option.hasShiled = false;
            }
        }
        else if (menuItem.Style.Contains("little"))
        {
            isFullshield = false;
            GameObject go = Instantiate(halfShieldPref) as GameObject;
            go.transform.parent = this.transform;
            go.transform.localScale = Vector3.one;
            curWindow = go.GetComponent<AfWindow>();
            InitHalfShiled(curWindow,menuItem.Size);
            if (menuItem.Style.Contains("noshield"))
            { 
                msgValid.option.hasShiled = false; 
            }
        }
        if (msgValid.menu != "选择服务器" && msgValid.menu != "公告")
        {
            curWindow.transform.localScale = scaleSize * Vector3.one;
        }
        // The chat window gets a background at alpha 215/255 ≈ 0.84 and a different sprite.
        if (msgValid.menu == "聊天")
        {
            curWindow.SetBgTransparent(215f / 255f);
            curWindow.SetBgSpriteName("di");
        }
        curWindow.Show(msgValid,menuInfo);
    }
    /// <summary>
    /// Looks up Whole and Shield as direct children, and the three menu parts under Whole. It then
    /// gives the controller and the submenu strip a reference back to the window so their clicks
    /// can reach it.
    /// </summary>
    void InitFullShiled(AfWindow afWindow)
    {
        afWindow.whole = FindChild(afWindow.gameObject, "Whole");
        afWindow.afContent = FindChild(afWindow.whole, "AfMenuContent").GetComponent<AfMenuContent>();
        afWindow.afMenuBg = FindChild(afWindow.whole, "AfMenuBg").GetComponent<AfMenuController>();
        afWindow.afSubMenu = FindChild(afWindow.whole, "AfSubMenu").GetComponent<AfSubMenu>();
        afWindow.shiled = FindChild(afWindow.gameObject, "Shield"); 

        afWindow.afMenuBg.afFullShield = afWindow;
        afWindow.afSubMenu.afFullShiled = afWindow;
    }
    /// <summary>
    /// Size is "width*height". For example, "800*600" gives 800x600, and an empty value gives
    /// 920x630. int.Parse throws on non-numeric parts.
    /// </summary>
    void InitHalfShiled(AfWindow afWindow, string size)
    {
        if (!string.IsNullOrEmpty(size))
        {
            string[] temp = size.Split('*');
            int w = int.Parse(temp[0]);
            int h = int.Parse(temp[1]);
            afWindow.size = new Vector2(w,h);
            afWindow.RealReshape();
        }
        else
        {
            afWindow.size = new Vector2(920, 630);
            afWindow.RealReshape();
        }
    }

    public void UpdateActivitCount()
    {
        if (curWindow != null)
        { 
            curWindow.UpdateTipCount(); 
        }
    }
   
    /// <summary>
    /// Used before opening a replacement window. Close also runs AfWindow.Close's extra cleanup.
    /// </summary>
    public void CloseWithoutRollback()
    {
        if (curWindow != null)
        {
            curWindow.CloseWithoutRollback();
            curWindow = null;
        }
    }
    public void Close()
    {
        if (curWindow != null)
        {
            curWindow.Close();
            curWindow = null;
        }
    }

    /// <summary>
    /// Returns null instead of throwing when the named child is absent.
    /// </summary>
    public static GameObject FindChild(GameObject obj, string name)
    {
        Transform tran = obj.transform.FindChild(name);
        if (tran != null)
        {
            return tran.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Maps activity menu names to integer keys. Unknown names return false with key 0.
    /// </summary>
    public static bool ActivitMenuKey(string name, out int key)
    {
        bool result = true;
        key = 0;
        switch (name)
        {
            case "在线奖励":
                key = 112;
                break;
            case "每日签到":
                key = 143;
                break;
            case "等级礼包":
                key = 144;
                break;
            case "战力提升":
                key = 163;
                break;
            case "累充豪礼":
                key = 145;
                break;
            case "七日豪礼":
                key = 141;
                break;
            case "聚宝八卦":
                key = 142;
                break;
            case "开服活动":
                key = 201;
                break;
            case "限时活动":
                key = 139;
                break;
            case "邮件":
                key = 138;
                break;
            case "首充礼包":
                key = 135;
                break;
            case "强化礼包":
                key = 146;
                break;
            case "珠光宝气":
                key = 126;
                break;
            case "至尊会员":
                key = 119;
                break;
            case "神器":
                key = 120;
                break;
            case "终极技能":
                key = 121;
                break;
            case "成长基金":
                key = 136;
                break;
            case "元神大礼包":
                key = 123;
                break;
            case "七日充值":
                key = 140;
                break;
            case "活跃度":
                key = 148;
                break;
            case "定时活动":
                key = 147;
                break;
            case "8元神兵":
                key = 149;
                break;
            case "离线经验":
                key = 150;
                break;
            case "神翼大礼包":
                key = 151;
                break;
            case "坐骑大礼包":
                key = 152;
                break;
            case "宝石大礼包":
                key = 153;
                break;
            case "充值送神戒":
                key = 154;
                break;
            case "皇城争霸":
                key = 156;
                break;
            case "升级必备":
                key = 159;
                break;
            case "七日目标":
                key = 160;
                break;
            case "充值豪礼":
                key = 161;
                break;
            default:
                result = false;
                break;
        }
        return result;
    }


    //要精确获取数量, 使用这个方法
    public static bool GetActivityCount(string name, out int count)
    { 
        lock (Global.mInterClient.mEnable_Window)
        { 
            if (Global.mInterClient.mEnable_Window.ContainsKey("windownid"))
            {
                // The as cast yields null if the stored value is not a List<int>.
                List<int> list = Global.mInterClient.mEnable_Window["windownid"] as List<int>;
                AfMenuItem menuItemTemp = new AfMenuItem();
                menuItemTemp.Name = name;
                bool flag = CheckActivityMenuValid(menuItemTemp, list);
                if (flag)
                {
                    count = menuItemTemp.TipCount;
                    return true;
                }
            }
        }                                              
        count = 0;
        return false;
    }

    /// <summary>
    /// Some names pass without a key. "离线经验" counts 1 when LittleMap.OffDeadTime &gt; 0. Mail takes
    /// its count from EmailController.mEmailNum whether or not its key is enabled. Other keyed
    /// names must be in validKeys, and show a count only when both LittleMap.mActivityNum and
    /// mDisposeFlag hold the key.
    /// </summary>
    static bool CheckActivityMenuValid(AfMenuItem menuItem, List<int> validKeys)
    {
        string name = menuItem.Name;
        if (name == "离线经验")
        {
            menuItem.TipCount = LittleMap.OffDeadTime > 0 ? 1 : 0;
            return true;
        }
        if (name == "激活码" && DisplayMap.ShowJHM)
        {
            return true;
        }
        if (name == "每日必做")
        {
            return true;
        }
        if (name == "充值")
        {
            return true;
        }
        if (name == "我要变强")
        {
            return true;
        }
        int key = 0;
        bool result = ActivitMenuKey(name, out key);
        if (!result)
        {
            return false;
        }
        if (name == "邮件")
        {
            menuItem.TipCount = EmailController.mEmailNum;
            menuItem.activityKey = key;
            return true;
        }
        else
        {
            if (validKeys.Contains(key))
            {
                if (LittleMap.mActivityNum.ContainsKey(key) && Global.uiMsgReceive.mDisposeFlag.ContainsKey(key))
                {
                    menuItem.TipCount = LittleMap.mActivityNum[key];
                }
                else
                {
                    menuItem.TipCount = 0;
                }
                menuItem.activityKey = key;
                return true;
            }
        }
        return false;
    }
   
    /// <summary>
    /// Uses the string overload, which sets no tip count.
    /// </summary>
    public static bool CouldOpenActivityMenu(string menuName)
    {
        List<int> list = Global.mInterClient.mEnable_Window["windownid"] as List<int>;
        return CheckActivityMenuValid(menuName, list);
    }

    /// <summary>
    /// Differs from the item overload: "活跃度" always passes here, while "离线经验" and mail need their
    /// keys in validKeys.
    /// </summary>
    public static bool CheckActivityMenuValid(string menuName, List<int> validKeys)
    {
        string name = menuName;
        if (name == "激活码" && DisplayMap.ShowJHM)
        {
            return true;
        }
        if (name == "活跃度")
        {
            return true;
        }
        if (name == "每日必做")
        {
            return true;
        }
        if (name == "我要变强")
        {
            return true;
        }
        if (name == "充值")
        {
            return true;
        }
        int key = 0;
        bool result = ActivitMenuKey(name, out key);
        if (!result)
        {
            return false;
        }
        if (validKeys.Contains(key))
        {
            return true;
        }
        return false;
    }
   
    /// <summary>
    /// Only menu_activity and menu_others are filtered; other files pass through unchanged. If
    /// "windownid" is absent, menus becomes empty and Show rejects every item. Passing items keep
    /// the TipCount and activityKey set during the check.
    /// </summary>
    public static Menu MenuFilter(Menu menu, string jsonFile)
    {
        if (jsonFile == "menu_activity" || jsonFile == "menu_others")
        {
            List<AfMenuItem> list = new List<AfMenuItem>();
            lock (Global.mInterClient.mEnable_Window)
            {
                if (Global.mInterClient.mEnable_Window.ContainsKey("windownid"))
                {
                    List<int> keys = Global.mInterClient.mEnable_Window["windownid"] as List<int>;
                    for (int i = 0; i < menu.menus.Length; i++)
                    {
                        bool result = CheckActivityMenuValid(menu.menus[i], keys);
                        if (result)
                        {
                            list.Add(menu.menus[i]);
                        }
                    }
                }
            }
            menu.menus = list.ToArray();
        }
        return menu;
    }

    /// <summary>
    /// Replaces each element in place and returns the same array.
    /// </summary>
    public static Menu[] MenuFilter(Menu[] menus, string jsonFile)
    {
        for (int i = 0; i < menus.Length; i++)
        {
            menus[i] = MenuFilter(menus[i], jsonFile);
        }
        return menus;
    }
}


/// <summary>
/// Plain holder pairing two map name strings with a Size. It has no logic of its own.
/// </summary>
public class MapSize
{
    //地图fath.t，比如3003
    public string mapName;
    public Size size;

    //地图文件名xxx3003.t里的3003
    public string lastFindMapName;
    public MapSize(string name, string lastFindMapName, Size size)
    {
        this.size = size;
        this.mapName = name;
        this.lastFindMapName = lastFindMapName;
    }
    public MapSize()
    {

    }
}
public class Size
{
    public int w;
    public int h;
    public Size(int w, int h)
    {
        this.w = w;
        this.h = h;
    }
    public Size()
    {

    }
}

/// <summary>
/// Thin wrapper over LitJson's JsonMapper. ToObject&lt;T&gt; fills public members whose names match
/// the JSON keys.
/// </summary>
public class JsonParse
{
    public JsonParse()
    { 
    }
    public T Parse<T>(string json)
    {
        return JsonMapper.ToObject<T>(json);
    }
    public string toJson(object menu)
    {
        return JsonMapper.ToJson(menu);
    }
}



/// <summary>
/// Name, Path, SubMenus, Style and Size come from the menu JSON. TipCount and activityKey are
/// filled at runtime by CheckActivityMenuValid.
/// </summary>
public class AfMenuItem
{
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Path { get; set; }
    public AfMenuItem[] SubMenus
    {
        get;set;
    }
    public string Style
    { 
        get;set;
    }
    public string Size
    {
        get;set;
    }

    public bool HasSub()
    {
        if (SubMenus != null && SubMenus.Length > 0)
            return true;
        return false;
    }
    /// <summary>
    /// Compares names with ==, and returns false when there are no submenus.
    /// </summary>
    public bool ContainSub(string name)
    {
        if (HasSub())
        {
            for (int i = 0; i < SubMenus.Length; i++)
            {
                if (SubMenus[i].Name == name)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the first matching submenu's Path, or null when none matches.
    /// </summary>
    public string GetSubPath(string name)
    {
        if (HasSub())
        {
            for (int i = 0; i < SubMenus.Length; i++)
            {
                if (SubMenus[i].Name == name)
                {
                    return SubMenus[i].Path;
                }
            }
        }
        return null;
    }

    public int TipCount;
    public int activityKey;
    public string title;
}
public class Menu
{
    public AfMenuItem[] menus
    {
        get;set;
    }
    public bool nolist;
    public string title;

    /// <summary>
    /// Empty names, a null array and null entries all count as "not found", so callers can pass
    /// unvalidated names.
    /// </summary>
    public bool Contain(string Name)
    {
        if (string.IsNullOrEmpty(Name))
        {
            return false;
        }
        if (menus == null)
        {
            return false;
        }
        if (menus.Length == 0)
        {
            return false;
        }
        for (int i = 0; i < menus.Length;i++)
        {
            if (menus[i] != null && Name == menus[i].Name)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the first item whose Name matches, or null when Contain fails.
    /// </summary>
    public AfMenuItem Get(string name)
    {
        if (Contain(name))
        {
            for (int i = 0; i < menus.Length; i++)
            {
                if (menus[i].Name == name)
                {
                    return menus[i];
                }
            }
        }
        return null;
    }
}
