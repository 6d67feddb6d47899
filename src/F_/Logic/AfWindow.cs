/*
 * Builds and drives one menu window. Static helpers load menu definitions from JSON text assets
 * under Resources/AfMenu, and CheckValid rewrites a FullShieldWindowMsg so that its menu, submenu
 * and json file name all name entries that exist, handing back the matching Menu. Show takes that
 * rewritten message and menu and sets up the title, the main list or background, the submenu
 * strip, the content panel, the shield and the scale. Menu and submenu clicks build a new message
 * and route it back through AfWindowMgr.Instance.Show, which replaces this window with a new one.
 * Closing destroys the GameObject and schedules one delayed asset unload and GC pass, guarded by a
 * flag.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public class AfWindow : MonoBehaviour
{
    /// <summary>
    /// Used only by RealReshape. AfWindowMgr.InitHalfShiled fills it from a "w*h" string or uses
    /// 920x630.
    /// </summary>
    public Vector2 size;
    public AfMenuController afMenuBg;
    public AfSubMenu afSubMenu;
    public AfMenuContent afContent;
    public GameObject shiled;
    public GameObject whole;
    /// <summary>
    /// Read by AfWindowMgr.isOpen and SetScaleSize to tell which menu and submenu are showing.
    /// </summary>
    public string curMainMenu = string.Empty;
    public string curSubMenu = string.Empty;
    string assetbundleName;
    /// <summary>
    /// Set by Show. UpdateTipCount, SwitchMenu and ClickSub read its option.jsonFileName, so they
    /// rely on Show having run first.
    /// </summary>
    FullShieldWindowMsg curShowMsg = null;
    int curActivityMenuKey = 0;
    /// <summary>
    /// Set while a delayed RealGCCollect is pending, so repeated close or show calls schedule only
    /// one collection.
    /// </summary>
    bool isGCCollecting = false;

    public Transform GetBtnTransform(string name)
    {
        return afMenuBg.GetBtnTransform(name);
    }
    public Transform GetCloseTransform()
    {
        return afMenuBg.closeBtnSprite.transform;
    }
    public Transform GetSubBtnTransform(string name)
    {
        return afSubMenu.GetBtnTransform(name);
    }

    public void SetTransparent(float value)
    {
        GetComponent<UIPanel>().alpha = value;    
    }
    public void SetBgTransparent(float value)
    {
        afMenuBg.SetBgTransparent(value);
    }

    public void SetBgSpriteName(string spriteName)
    {
        afMenuBg.SetBgSpriteName(spriteName);
    }
    
    /// <summary>
    /// Destroys the window without Close's extra steps (PubHelp.Instance.Close and hiding
    /// Global.uiMsgReceive.JiaZai). AfWindowMgr uses it before opening a replacement window.
    /// </summary>
    public void CloseWithoutRollback()
    {
        Destroy(this.gameObject);
        CallGCCollect();
    }
    public void Close()
    {
        Destroy(this.gameObject);
        PubHelp.Instance.Close();
        Global.uiMsgReceive.JiaZai.SetActive(false);
        
        CallGCCollect();
    }

    /// <summary>
    /// These are the file names CheckMenuAndJsonFile accepts. An unknown name is replaced by index
    /// 0, and a menu given without a file name is searched for in this order. Show uses membership
    /// here to pick style 0.
    /// </summary>
    static string[] filenames = new string[] {
        "menu_csby_character",
        "menu_csby_skill",
        "menu_csby_equip",
        "menu_csby_chat",
        "menu_csby_guild",
        "menu_csby_mount",
        "menu_csby_wing",
        "menu_csby_rank",
        "menu_nolist",
        "menu_activity"
    };
    /// <summary>
    /// Copies each item's Name in order. This is the list of labels handed to the submenu strip.
    /// </summary>
    private string[] GetNames(AfMenuItem[] item)
    {
        string[] names = new string[item.Length];
        for (int i = 0; i < names.Length; i++)
        {
            names[i] = item[i].Name;
        }
        return names;
    }

    static Menu CreateMenu(string json)
    {
        JsonParse parse = new JsonParse();
        Menu menu = parse.Parse<Menu>(json);
        return menu;
    }
    /// <summary>
    /// Loads Resources/AfMenu/&lt;fileName&gt; as a TextAsset and maps its JSON onto Menu through
    /// LitJson. If the asset is missing, ta is null and ta.text throws.
    /// </summary>
    static Menu ReadJson(string fileName)
    {
        TextAsset ta = Resources.Load("AfMenu/" + fileName, typeof(TextAsset)) as TextAsset;
        Menu menu = CreateMenu(ta.text);
        return menu;
    }
    //解析menu_others.json的内容
    static Menu[] ReadOthersMenu()
    {
        TextAsset ta = Resources.Load("AfMenu/" + "menu_others", typeof(TextAsset)) as TextAsset;
        Menu[] menu = ParseJson(ta.text);
        return menu;
    }
    /// <summary>
    /// Collects groups until the first missing index. For example, with keys menu0, menu1 and
    /// menu3, two groups are returned and menu3 is ignored.
    /// </summary>
    static Menu[] ParseJson(string json)
    {
        JsonData jd = JsonMapper.ToObject(json);
        int index = 0;
        List<Menu> list = new List<Menu>();
        while (true)
        {
            if (jd.Contains("menu" + index))
            {
                JsonData tempJd = jd["menu" + index];
                Menu menu = new Menu();
                menu.nolist = JsonDataGetBool(tempJd, "nolist");
                menu.title = JsonDataGetString(tempJd, "title");
                menu.menus = ParseAfMenuJson(tempJd["menus"]);
                list.Add(menu);
            }
            else
                break;
            index++;
        }
        return list.ToArray();
    }
    /// <summary>
    /// Builds items recursively. A null JsonData returns null, which HasSub treats as "no
    /// submenus".
    /// </summary>
    static AfMenuItem[] ParseAfMenuJson(JsonData menuItemsDic)
    {
        if (menuItemsDic == null)
            return null;
        List<AfMenuItem> list = new List<AfMenuItem>();
        for (int i = 0; i < menuItemsDic.Count; i++)
        {
            JsonData tempJd = menuItemsDic[i];
            AfMenuItem tempAfItem = new AfMenuItem();
            tempAfItem.Name = JsonDataGetString(tempJd, "Name");
            tempAfItem.Path = JsonDataGetString(tempJd, "Path");
            tempAfItem.SubMenus = ParseAfMenuJson(tempJd["SubMenus"]);
            list.Add(tempAfItem);
        }
        return list.ToArray();
    }
    /// <summary>
    /// An absent key gives false. A present key is cast directly, so it must hold a JSON boolean.
    /// </summary>
    static bool JsonDataGetBool(JsonData jsonData, string key)
    {
        if (jsonData.Contains(key))
        {
            bool val = (bool)jsonData[key];
            return val;
        }
        return false;
    }
    /// <summary>
    /// An absent key gives null, which the callers treat like an empty field.
    /// </summary>
    static string JsonDataGetString(JsonData jsonData, string key)
    {
        if (jsonData.Contains(key))
        {
            string val = (string)jsonData[key];
            return val;
        }
        return null;
    }

    //menu和jsonFile同时制定时，验证是否合法
    static FullShieldWindowMsg CheckMenuOthers(FullShieldWindowMsg msg, out Menu curMenuInfo)
    {
        Menu[] menuOthers = ReadOthersMenu();
        if (string.IsNullOrEmpty(msg.menu))
            msg.menu = menuOthers[0].menus[0].Name;
        for (int i = 0; i < menuOthers.Length; i++)
        {
            if (menuOthers[i].Contain(msg.menu))
            {
                curMenuInfo = menuOthers[i];
                msg.option.showMainList = !curMenuInfo.nolist;
                return msg;
            }
        }
        msg.menu = menuOthers[0].menus[0].Name;
        curMenuInfo = menuOthers[0];
        msg.option.showMainList = !curMenuInfo.nolist;
        msg.option.jsonFileName = "menu_others";
        return msg;
    }
    /// <summary>
    /// First resolves menu_others separately, then replaces an unknown file name with filenames[0].
    /// It then picks one of four cases, depending on whether menu and file name are empty, so both
    /// end up non-empty and consistent.
    /// </summary>
    static FullShieldWindowMsg CheckMenuAndJsonFile(FullShieldWindowMsg msg, out Menu curMenuInfo)
    {
        if (!string.IsNullOrEmpty(msg.option.jsonFileName) && msg.option.jsonFileName == "menu_others")
        {
            return CheckMenuOthers(msg, out curMenuInfo);
        }
        if (!string.IsNullOrEmpty(msg.option.jsonFileName))
        {
            int i = 0;
            for (i = 0; i < filenames.Length; i++)
            {
                if (msg.option.jsonFileName == filenames[i])
                {
                    break;
                }
            }
            if (i == filenames.Length)
            {
                msg.option.jsonFileName = filenames[0];
            }
        }

        //需要设置menu和filename
        Menu tempMenu = null;
        // Neither is given: the "Menu" asset's first item is used and the file name becomes
        // "menu". Because "menu" is not in filenames, Show later gives it style 3.
        if (string.IsNullOrEmpty(msg.menu) && string.IsNullOrEmpty(msg.option.jsonFileName))
        {
            Menu menu = ReadJson("Menu");
            msg.menu = menu.menus[0].Name;
            msg.option.jsonFileName = "menu";
            tempMenu = menu;
        }
        else if (string.IsNullOrEmpty(msg.menu) && !string.IsNullOrEmpty(msg.option.jsonFileName))
        {
            Menu menu = ReadJson(msg.option.jsonFileName);
            msg.menu = menu.menus[0].Name;
            tempMenu = menu;
        }
        else if (!string.IsNullOrEmpty(msg.menu) && string.IsNullOrEmpty(msg.option.jsonFileName))
        {
            int i = 0;
            Menu menu = null, defaultMenu = null;
            // Only a menu name is given: files are read in filenames order until one contains it.
            // For example, a name found only in menu_csby_skill stops at i = 1. After a break,
            // menu holds that file.
            for (i = 0; i < filenames.Length; i++)
            {
                menu = ReadJson(filenames[i]);
                if (i == 0)
                {
                    defaultMenu = menu;
                }
                if (menu.Contain(msg.menu))
                {
                    break;
                }
            }
            if (i != filenames.Length)
            {
                tempMenu = menu;
                msg.option.jsonFileName = filenames[i];
            }
            else
            {
                // No file contains the name, so the first file's first item is used instead of the
                // requested menu.
                tempMenu = defaultMenu;
                msg.menu = tempMenu.menus[0].Name;
                msg.option.jsonFileName = filenames[0];
            }
        }
        else
        {
            // Both are given: the file is kept, and a menu it does not contain is replaced with
            // its first item.
            Menu menu = ReadJson(msg.option.jsonFileName);
            tempMenu = menu;
            if (!menu.Contain(msg.menu))
            {
                msg.menu = menu.menus[0].Name;
            }
        }
        // This overwrites any showMainList the caller set; it always follows the chosen Menu's
        // nolist.
        msg.option.showMainList = !tempMenu.nolist;
        curMenuInfo = tempMenu;
        return msg;
    }

    //验证消息是否合法
    //可以合法时，不做修改
    //合法化为： menu和subname对，jsonfile可用
    //不合法时：
    //不传menu，初始menu为jsonfile文件里的首个menu和首个subname，jsonfile不可用时，则为Menu.json的首个menu和首个subname 
    public static FullShieldWindowMsg CheckValid(FullShieldWindowMsg msg, out Menu menuInfo)
    {
        if (msg == null)
        {
            msg = new FullShieldWindowMsg();
            msg.option = new FullShieldOption();
            msg.option.jsonFileName = "menu";
        }
        if (msg.option == null)
        {
            msg.option = new FullShieldOption();
            msg.option.jsonFileName = string.Empty;
        }
        //文件名和menu进行有效性验证
        msg = CheckMenuAndJsonFile(msg, out menuInfo);
        AfMenuItem menuItem = menuInfo.Get(msg.menu);
        if (!menuItem.HasSub())
        {
            msg.submenu = null;
        }
        else
        {
            if (menuItem.ContainSub(msg.submenu))
            {

            }
            else
            {
                msg.submenu = menuItem.SubMenus[0].Name;
            }
        }
        return msg;
    }
    /// <summary>
    /// Expects a message already passed through CheckValid and AfWindowMgr.MenuFilter. Style is 1
    /// for menu_activity, 2 for menu_nolist, 0 for the other filenames, and 3 for anything else,
    /// such as "menu" or "menu_others".
    /// </summary>
    public void Show(FullShieldWindowMsg msgValid, Menu menuInfo)
    {
        //open menu
        //name 主菜单名称
        //path 路径
        //subMenu 为NULL，没有子菜单
        CallGCCollect();
        string path = string.Empty;
        AfMenuItem menuItem = menuInfo.Get(msgValid.menu);
        curShowMsg = msgValid;
        curMainMenu = msgValid.menu;
        curSubMenu = msgValid.submenu;
        int style = 0;
        if (msgValid.option.jsonFileName.Equals("menu_activity"))
        {
            style = 1;
        }
        else if (msgValid.option.jsonFileName.Equals("menu_nolist"))
        {
            style = 2;
        }
        else if (CheckMenuInArray(msgValid.option.jsonFileName))
        {
            style = 0;
        }
        else
        {
            style = 3;
        }

        // A group-level title takes priority over the selected item's own title.
        if (!string.IsNullOrEmpty(menuInfo.title))
        {
            afMenuBg.SetTitle(menuInfo.title);
        }  //为界面添加title
        else
        {
            afMenuBg.SetTitle(menuItem);
        }
        if (msgValid.option.showMainList)
        {
            //菜单场景
            afMenuBg.Show(menuInfo, menuItem, style);
        }
        else
        {
            //空菜单场景, 只显示背景图
            afMenuBg.ShowBg(msgValid.menu);
        }
        //子菜单场景
        if (msgValid.submenu == null)
        {
            // With no submenu, the strip is hidden and the content comes from the item's own Path.
            // Otherwise it comes from the chosen submenu's Path.
            afSubMenu.Close();
            path = menuItem.Path;
        }
        else
        {
            if (menuItem.Style == "fullshield")
            {
                afSubMenu.Show(GetNames(menuItem.SubMenus), msgValid.submenu, style);
            }
            else if (menuItem.Style != null && menuItem.Style.Contains("little"))
            {
                afSubMenu.LittleWindowShow(GetNames(menuItem.SubMenus), msgValid.submenu);
            }
            else
            {
                afSubMenu.Show(GetNames(menuItem.SubMenus), msgValid.submenu, style);
            }
            afSubMenu.SetCurMenu(msgValid.menu);
            path = menuItem.GetSubPath(msgValid.submenu);
        }
        //打开界面
        afContent.SetWhichMenu(msgValid);
        if (msgValid != null)
        {
            afContent.ShowPanel(path, msgValid.param);
        }
        else
        {
            afContent.ShowPanel(path, null);
        }
        
        afContent.SetWhichMenu(msgValid);

        // hasShiled can be turned off earlier by AfWindowMgr.Show for "noblackbg" or "noshield"
        // styles.
        if (msgValid.option.hasShiled)
        {
            shiled.SetActive(true);
        }
        else
        {
            shiled.SetActive(false);
        }
        //窄屏时缩小界面
        if ((float)Screen.width / Screen.height < 1.7777778f)
        {
            // Screens narrower than 16:9 shrink the layout to fit the width. For example, at
            // 1280x800 the ratio is 1.6, untitScale = 800/720*1280 ≈ 1422.2, and cameraScale ≈
            // 0.9. Both factors multiply the prefab's current scale, so Show is meant to run once
            // per window.
            float untitScale = Screen.height / 720f * 1280f;
            float cameraScale = (Screen.width / untitScale);
            whole.transform.localScale = whole.transform.localScale * cameraScale;
        }
        whole.transform.localScale = whole.transform.localScale * msgValid.option.scale;
    }
    private bool CheckMenuInArray(string name)
    {
        for (int i = 0; i < filenames.Length; i++)
        {
            if (filenames[i].Equals(name))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Goes through the manager, which destroys this window and instantiates a new one for msg.
    /// </summary>
    public void Show(FullShieldWindowMsg msg = null)
    {
        AfWindowMgr.Instance.Show(msg);
    }
    
    /// <summary>
    /// Only windows opened from menu_others or menu_activity refresh their activity counts.
    /// </summary>
    public void UpdateTipCount()
    {
        if (curShowMsg.option.jsonFileName == "menu_others" ||
            curShowMsg.option.jsonFileName == "menu_activity")
        {
            afMenuBg.UpdateActivityMenuCount();
        }
    }

    /// <summary>
    /// Keeps menu_others as the file so the target is looked up among its groups. For any other
    /// file the option stays null, and CheckValid then searches every file for menuName.
    /// </summary>
    void SwitchMenu(string menuName)
    {
        FullShieldWindowMsg msg = new FullShieldWindowMsg(menuName,null,null);
        if (curShowMsg.option.jsonFileName == "menu_others")
        {
            msg.option = new FullShieldOption();
            msg.option.jsonFileName = "menu_others";
        }
        Show(msg);
    }
    public void ClickSub(string menu, string submenu)
    {
        FullShieldWindowMsg msg = new FullShieldWindowMsg(menu, submenu, null);
        if (curShowMsg.option.jsonFileName == "menu_others")
        {
            msg.option = new FullShieldOption();
            msg.option.jsonFileName = "menu_others";
        }
        Show(msg);
    }
    public void ClickMenuItem(string name)
    {
        SwitchMenu(name);
    }

    [ContextMenu("Reshape")]
    void Reshape()
    {
        RealReshape();
    }
    /// <summary>
    /// For example, size 920x630 gives y = 51 - (720 - 630)/2 = 6 and a submenu x of -460, which
    /// puts the strip at the window's left edge.
    /// </summary>
    public void RealReshape()
    {
        Vector3 tempPos = whole.transform.localPosition;
        tempPos.y = 51 - (720 - size.y) / 2;//重新计算y坐标
        whole.transform.localPosition = tempPos;
        afMenuBg.Reshape();
        tempPos = afSubMenu.transform.localPosition;
        tempPos.x = size.x / 2 * -1;
        afSubMenu.transform.localPosition = tempPos;
    }

    /// <summary>
    /// Scans DisplayGround.FunctionLevel for an exact key match and returns -1 when the name is
    /// absent.
    /// </summary>
    public static int GetLimitLevel(string name)
    {
        foreach (string key in DisplayGround.FunctionLevel.Keys)
        {
            if (key == name)
            {
                int limit = DisplayGround.FunctionLevel[key];
                return limit;
            }
        }
        return -1;
    }

    /// <summary>
    /// The first call schedules RealGCCollect 0.2 s later. Calls made while it is pending return
    /// early.
    /// </summary>
    void CallGCCollect()
    {
        if (isGCCollecting)
        {
            return;
        }
        isGCCollecting = true;
        Invoke("RealGCCollect", 0.2f);
    }

    void RealGCCollect()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        isGCCollecting = false;
    }

    /// <summary>
    /// The window is often destroyed right after scheduling the collection, so the pending unload
    /// and GC run here instead of being left to the Invoke.
    /// </summary>
    void OnDestroy()
    {
        if (isGCCollecting)
        {
            RealGCCollect();
        }
    }
}
