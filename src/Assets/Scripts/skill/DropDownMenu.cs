/*
 * Builds collapsible menus whose sub-entries are DropDownSubMenu items created from a list of ids.
 * A menu with index 2 and no "submenus" key instead creates one child DropDownMenu per gem level,
 * each with its own sub-items. Children report to their parent through SendMessage on mTarget:
 * clicks, opening, layout shifts and output counts go up the chain. The parent closes other open
 * children, moves later children down, and forwards clicks to its own target. SetMenuParam must
 * run before Click_Main does anything.
 */
using UnityEngine;
using System.Collections.Generic;
using InterMsg;


public class DropDownMenu : MonoBehaviour
{

    public UILabel mMainMenuLabel;
    public Transform mClickArrow;
    public UIGrid SubMenuGrid;

    public GameObject SCMenuPrefab;
    public GameObject SubMenuPrefab;
    /// <summary>
    /// Replaced by the list passed in "submenus"; ChangeMenuPos in the parent uses its Count to
    /// work out how far to shift sibling menus.
    /// </summary>
    public List<int> SubMenuID = new List<int>();
    /// <summary>
    /// Base row height for the sub-item grid; gem-level menus use 3 less, see Reposition.
    /// </summary>
    private int CellHeight = 57;
    public bool CurIsShow;
    public int mIndex = 0;

    private int GemLevelNum = 0;
    private int OutPutNum = 0;
    private string mTitle = string.Empty;
    private bool Inited = false; //标记脚本是否被调用初始化
    private bool IsSCGem = false;//标记脚本是否为宝石类型
    private GameObject mTarget;
    private List<DropDownMenu> allGemMenu = new List<DropDownMenu>();
    private List<DropDownSubMenu> mSubMenuObj = new List<DropDownSubMenu>();
    private DropDownSubMenu ClickedSub;

    void Test()
    {
        Dictionary<string, object> mDic = new Dictionary<string, object>();
        mDic.Add("menuname", "测试测试");
        List<int> mTestID = new List<int>();
        for (int i = 130001; i < 130009; i++)
        {
            mTestID.Add(i);
        }
        mDic.Add("submenus", mTestID);

        SetMenuParam(mDic, 0);
    }

    /// <summary>
    /// Stores index, target and gem flag before any checks, so a null or non-dictionary param still
    /// updates them but leaves Inited false, and clicks are then ignored.
    /// </summary>
    public void SetMenuParam(object param, int index, GameObject target = null, bool scgem = false)
    {
        mIndex = index;
        mTarget = target;
        IsSCGem = scgem;
        if (param == null)
        {
            return;
        }
        Dictionary<string, object> dic = param as Dictionary<string, object>;
        if (dic == null)
        {
            return;
        }

        if (dic.ContainsKey("menuname"))
        {
            mTitle = (string)dic["menuname"];
            mMainMenuLabel.text = mTitle;
        }
        if (dic.ContainsKey("submenus"))
        {
            SubMenuID.Clear();
            mSubMenuObj.Clear();
            SubMenuID = dic["submenus"] as List<int>;
            if (SubMenuID.Count > 0)
            {
                CreatSubMenus();
            }
        }
        else
        {
            // Without a submenus list, only index 2 builds the gem-level children. These are
            // hidden at first and shown by SetSubs.
            if (mIndex == 2)
            {
                allGemMenu.Clear();
                // Levels run from 2 up to and including mGemStoneMaxLevel; each child gets that
                // level as its mIndex, which ChangeMenuPos compares.
                for (int i = 2; i < Global.mInterClient.mGemStoneMaxLevel + 1; i++)
                {
                    GameObject obj = Instantiate(SCMenuPrefab) as GameObject;
                    obj.transform.parent = SubMenuGrid.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                    DropDownMenu item = obj.GetComponent<DropDownMenu>();
                    SetGemMenuDate(item, i);
                    allGemMenu.Add(item);
                    obj.SetActive(false);
                }
            }
        }

        Inited = true;
    }

    private void SetGemMenuDate(DropDownMenu main, int index)
    {
        Dictionary<string, object> mDic = new Dictionary<string, object>();
        List<int> mIDList = new List<int>();

        string color = string.Empty;
        // Levels share NGUI color tags in pairs (2–3, 4–5, 6–7, 8–9), and any other level gets the
        // default tag; the "[-]" at the end closes the tag.
        switch (index)
        {
            case 2:
            case 3:
                color = "[00b1ff]";
                break;
            case 4:
            case 5:
                color = "[f100ff]";
                break;
            case 6:
            case 7:
                color = "[fffa00]";
                break;
            case 8:
            case 9:
                color = "[ff8400]";
                break;
            default:
                color = "[ffffff]";
                break;
        }
        mDic.Add("menuname", color + index + "级宝石[-]");
        for (int i = 0; i < Global.mInterClient.mGemStoneTypeMax; ++i)
        {
            // One sub-item per gem type. For example, level 3 with type i = 2 gives 129999 + 3 +
            // 200 = 130202.
            mIDList.Add(129999 + index + 100 * i);
        }
        mDic.Add("submenus", mIDList);

        // Passes this object as the target, so the child's clicks, counts and layout changes come
        // back to this menu's handlers.
        main.SetMenuParam(mDic, index, this.gameObject, true);
    }

    public void Click_Main()
    {
        if (!Inited) return;
        SetSubs(!CurIsShow);
    }


    private void SetSubs(bool show)
    {
        if (show)
        {
            // The arrow is flipped and nudged to show the open state; the closed branch below
            // restores it.
            mClickArrow.localEulerAngles = new Vector3(180, 0, 0);
            mClickArrow.localPosition = new Vector3(114, 2, 0);

            if (mTarget != null)
            {
                // Lets the parent close any other open gem-level menu, so only one level stays
                // open at a time.
                mTarget.SendMessage("HideOtherMenu", this, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            mClickArrow.localEulerAngles = new Vector3(0, 0, 0);
            mClickArrow.localPosition = new Vector3(114, -2, 0);

            // Closing the top gem menu also closes any open level menus first. Their ChangeMenuPos
            // callbacks then run before every child is reset to zero below.
            if (mIndex == 2 && mTitle == "宝石")
            {
                foreach (DropDownMenu item in allGemMenu)
                {
                    if (item.CurIsShow)
                    {
                        item.Click_Main();
                    }
                }
            }
        }

        if (mIndex == 2 && mTitle == "宝石")
        {
            foreach (DropDownMenu item in allGemMenu)
            {
                item.transform.localPosition = Vector3.zero;
                item.gameObject.SetActive(show);
            }
        }
        else
        {
            foreach (DropDownSubMenu item in mSubMenuObj)
            {
                item.transform.localPosition = Vector3.zero;
                item.gameObject.SetActive(show);
                item.IsShowIcon(show);
            }
        }

        // Must be set before ChangeMenuPos is sent, because the parent reads CurIsShow to decide
        // whether to shift siblings up or down.
        CurIsShow = show;
        if (mTarget != null)
        {
            mTarget.SendMessage("ChangeMenuPos", this, SendMessageOptions.DontRequireReceiver);
        }

        if (show)
        {
            // Delayed so that the newly activated objects exist before the grid lays them out.
            Invoke("Reposition", 0.05f);
        }
    }

    //初始化并保存3级子菜单
    private void CreatSubMenus()
    {
        foreach (int id in SubMenuID)
        {
            GameObject obj = Instantiate(SubMenuPrefab) as GameObject;
            obj.transform.parent = SubMenuGrid.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            DropDownSubMenu item = obj.GetComponent<DropDownSubMenu>();
            if (item != null)
            {
                item.SetSubMenuParam(id, this.gameObject);
                mSubMenuObj.Add(item);
            }
            obj.SetActive(false);
        }
    }

    /// <summary>
    /// Called by a child through SendMessage; Click_Main toggles each other open child, which
    /// closes it.
    /// </summary>
    void HideOtherMenu(DropDownMenu clicked)
    {
        foreach (DropDownMenu item in allGemMenu)
        {
            if (item != clicked && item.CurIsShow)
            {
                item.Click_Main();
            }
        }
    }

    /// <summary>
    /// Only menus after the clicked level move. For example, when 5 sub-items open with a cell
    /// height of 54, each later level moves down by 270, and it moves back up by the same amount
    /// when closed.
    /// </summary>
    void ChangeMenuPos(DropDownMenu clicked)
    {
        foreach (DropDownMenu item in allGemMenu)
        {
            if (item.mIndex > clicked.mIndex)
            {
                if (clicked.CurIsShow)
                {
                    item.transform.localPosition = item.transform.localPosition -
                        new Vector3(0, clicked.SubMenuID.Count * clicked.SubMenuGrid.cellHeight, 0);
                }
                else
                {
                    item.transform.localPosition = item.transform.localPosition +
                        new Vector3(0, clicked.SubMenuID.Count * clicked.SubMenuGrid.cellHeight, 0);
                }
            }
        }
    }

    /// <summary>
    /// A gem-level child passes the click up to its parent unchanged; the top menu turns it into
    /// Item_Click for its own target.
    /// </summary>
    void mSub_Clicked(DropDownSubMenu sub)
    {
        if (sub != null)
        {

            ClickedSub = sub;

            if (mTarget != null)
            {
                if (IsSCGem)
                {
                    mTarget.SendMessage("mSub_Clicked", sub, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    mTarget.SendMessage("Item_Click", sub, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>
    /// Each sub-item reports its output through this method. A gem-level menu shows its own total
    /// and also forwards the amount, so the top gem menu's label adds up every level.
    /// </summary>
    void AddNum(int add)
    {
        if (IsSCGem)
        {
            GemLevelNum += add;
            if (GemLevelNum > 0)
            {
                mMainMenuLabel.text = mTitle + " [00ff00](" + GemLevelNum + ")[-]";
            }
            else
            {
                mMainMenuLabel.text = mTitle;
            }
            if (mTarget != null)
            {
                mTarget.SendMessage("AddNum", add, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            OutPutNum += add;
            if (OutPutNum > 0)
            {
                mMainMenuLabel.text = mTitle + " [00ff00](" + OutPutNum + ")[-]";
            }
            else
            {
                mMainMenuLabel.text = mTitle;
            }
        }
    }

    /// <summary>
    /// Counts are zeroed and then rebuilt: each sub-item's GetmNum sends AddNum again. The top gem
    /// menu recurses into its levels instead.
    /// </summary>
    public void FreshNum()
    {
        OutPutNum = 0;
        GemLevelNum = 0;
        if (mIndex == 2 && mTitle == "宝石")
        {
            foreach (DropDownMenu item in allGemMenu)
            {
                item.FreshNum();
            }
        }
        else
        {
            foreach (DropDownSubMenu item in mSubMenuObj)
            {
                item.GetmNum();
                // Only the sub-item last clicked through mSub_Clicked has its slider refreshed by
                // the target.
                if (ClickedSub != null && ClickedSub.mID == item.mID)
                {
                    if (mTarget != null)
                    {
                        mTarget.SendMessage("FreshSlider", item, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }


    private void Reposition()
    {
        if (IsSCGem)
        {
            // Gem-level grids use rows of 54 and others use 57; animateSmoothly makes NGUI tween
            // the items into place.
            SubMenuGrid.cellHeight = CellHeight - 3;
        }
        else
        {
            SubMenuGrid.cellHeight = CellHeight;
        }
        SubMenuGrid.animateSmoothly = true;
        SubMenuGrid.Reposition();
    }

    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }

}
