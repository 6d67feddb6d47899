/*
 * Builds the vertical list of menu buttons for a full-screen window and lays out its decorative
 * frame. Menu data is read from JSON under Resources. Show rebuilds the buttons and highlights
 * one, and clicks come back through ClickHandler, which updates the title and highlight and
 * forwards the item name to afFullShield. Lists of more than seven entries get a clipped scroll
 * view. Reshape stretches the frame pieces to afFullShield.size. A static Instance, set in Start,
 * backs the static title helpers.
 */
using UnityEngine;
using AFEngine;
using System.Collections.Generic;

public class AfMenuController : MonoBehaviour {

	/// <summary>
	/// Buttons in creation order; its Count gives each new button its row, so it must be cleared
	/// before every rebuild.
	/// </summary>
	private List<GameObject> _itemList = new List<GameObject>();
	private Dictionary<GameObject, string> _panel_path_map = new Dictionary<GameObject, string>();

    public GameObject leftTop;
    public GameObject rightTop;
    public GameObject leftDown;
    public GameObject rightDown;
    public UISprite top;
    public UISprite down;
    public UISprite right;
    public UISprite left;
    public UISprite top2;
    public UISprite hengfuLeft;
    public UISprite hengfuRight;
    public GameObject closeBtn;
    public GameObject huawen2Left;
    public GameObject huawen2Right;
    public UISprite di;
    public ItemSize itemSize;
	public GameObject itemPref;
	public GameObject items;
	public UILabel titleLbl;
	public GameObject listBorader;
	public AfWindow afFullShield;
	public GameObject closeBtnSprite;
	public GameObject ScrollPref;
	/// <summary>
	/// Layout variant: 0 is the narrow list, any other value the wide one. Show stores it, and
	/// ChangeButtonSelect passes it to ButtonSelect.
	/// </summary>
	public int type = 0;

    /// <summary>
    /// Assigned in Start, so InstanceSetTitle and SetTitleLabelSpacingX fail if called before any
    /// instance has started.
    /// </summary>
    private static AfMenuController Instance;

    /// <summary>
    /// Leaves only the window background: old buttons are destroyed and the list border is hidden.
    /// </summary>
    public void ShowBg(string title) {
        DestoryMenuItems();
        _itemList.Clear();
        listBorader.SetActive(false);
    }

    public void Show(Menu menus, AfMenuItem menuSelected,int type = 0) {
        DestoryMenuItems();
        _itemList.Clear();
        listBorader.SetActive(true);

        initMenu(menus, type);

        for (int i = 0; i < _itemList.Count; i++) {
            // Matching is by Name and stops at the first hit; menuSelected must be non-null
            // whenever any button exists.
            if (_itemList[i].GetComponent<MenuInfo>().Item.Name == menuSelected.Name) {
                _itemList[i].SendMessage("ButtonSelect",type);
                break;
            }
        }
		this.type = type;
    }

    /// <summary>
    /// Returns the first button whose item Name matches, or null when none does.
    /// </summary>
    public Transform GetBtnTransform(string name) {
        for (int i = 0; i < _itemList.Count; i++) {
            if (_itemList[i].GetComponent<MenuInfo>().Item.Name == name) {
                return _itemList[i].transform;
            }
        }

        return null;
    }

    /// <summary>
    /// Using Resources.load read Json String
    /// </summary>
    /// <returns>The json string.</returns>
    /// <param name="url">URL.</param>
    public static string GetJsonString(string url) {
        TextAsset textAsset = Resources.Load(url, typeof(TextAsset)) as TextAsset;
        if (textAsset == null)
            throw new System.Exception("Load TextAsset Fail  " + url);

        return textAsset.text;
    }

    public Menu ReadJson(string fileName) {
        // Loads the JSON text from Resources/AfMenu/<fileName>; a missing asset throws from
        // GetJsonString.
        string oneAxisString = GetJsonString("AfMenu/" + fileName);
        Menu one = CreateMenu(oneAxisString);
        return one;
    }

    void initMenu(Menu menu, int type = 0) {
		// The border width is set before the null check, so an empty menu still leaves a 150- or
		// 196-wide border with no buttons.
		if (type == 0) {
			listBorader.GetComponent<UISprite>().width = 150;
		} else {
			listBorader.GetComponent<UISprite>().width = 196;
		}

        if (menu == null || menu.menus == null) {
            Debug.LogError("No Menu Info ");
            return ;
        }

        foreach (AfMenuItem item in menu.menus) {
            GameObject menuItem = GameObject.Instantiate(itemPref) as GameObject;
            // The button is added before ChangeItemTransform runs, because that method takes the
            // row from _itemList.Count.
            _itemList.Add(menuItem);
            SetMenuInfo(menuItem, item);
            SetMenuTransform(menuItem, items);
			ChangeItemTransform(menuItem,_itemList,type);
        }

		// More than seven buttons get a clipping panel and a vertical scroll view; the border
		// grows by 15 only when the UIPanel is first added.
		if(_itemList.Count > 7) {
			UIPanel panel = items.GetComponent<UIPanel>();
			if (panel == null)
			{
				listBorader.GetComponent<UISprite>().width += 15;
				panel = items.AddComponent<UIPanel>();
			}
			panel.depth = 91;
			panel.clipping = UIDrawCall.Clipping.SoftClip;
			panel.clipOffset = new Vector2(0,-33);
			panel.baseClipRegion = new Vector4(135,-245,200,590);

			UIScrollView scrollView = items.GetComponent<UIScrollView>();
			if (scrollView == null) scrollView = items.AddComponent<UIScrollView>();
			scrollView.movement = UIScrollView.Movement.Vertical;
			scrollView.showScrollBars =  UIScrollView.ShowCondition.Always;

			// Reuses the scroll view's existing bar if it has one, otherwise creates one from
			// ScrollPref.
			GameObject scrollBarTemp = scrollView.verticalScrollBar != null ? scrollView.verticalScrollBar.gameObject : GameObject.Instantiate(ScrollPref) as GameObject;
			scrollBarTemp.transform.parent = items.transform.parent;
			scrollBarTemp.transform.localScale = Vector3.one;
			scrollBarTemp.transform.localPosition = new Vector3(-436,256,0);

			UIScrollBar scrollBar = scrollBarTemp.GetComponent<UIScrollBar>();

			scrollView.verticalScrollBar = scrollBar;
			// A value of 0 starts the list at the top.
			scrollBar.value = 0;
			scrollBar.barSize = 0.08136f;
			scrollBar.Karl_IsChange = true;

			foreach (GameObject ctrlItem in _itemList) {
				// Lets a drag that starts on a button scroll the list.
				ctrlItem.AddComponent<UIDragScrollView>();
			}
		}
    }

	public void SetBgTransparent(float value){
		di.alpha = value;
	}

	public void SetBgSpriteName(string spriteName){
		di.spriteName = spriteName;
	}

    public static void InstanceSetTitle(string title) {
        Instance.SetTitle(title);
    }

    public void SetTitle(string title) {
        titleLbl.text = title;

        // Titles with ASCII digits or letters use no spacing. Otherwise a 4-character title gets
        // 20, a 5-character one gets 0, and any other length gets 48; a 2-character Chinese title,
        // for example, gets 48.
        if (CheckTitle(title)) {
            titleLbl.spacingX = 0;
        } else if (title.Length == 4) {
            titleLbl.spacingX = 20;
        } else if (title.Length == 5) {
            titleLbl.spacingX = 0;
        } else {
            titleLbl.spacingX = 48;
        }
    }

	public void SetTitle(AfMenuItem item){
		// The item's title is preferred, with its Name as fallback.
		if (!string.IsNullOrEmpty(item.title)) {
			SetTitle(item.title);
		} else {
			SetTitle(item.Name);
		}
	}

    //判断字符串里面是否有数字或者英文字母。
    bool CheckTitle(string title) {
        char[] chars = title.ToCharArray();
        foreach (char i in chars) {
            // The ranges are ASCII 48–57, 65–90 and 97–122; full-width digits and letters do not
            // count.
            if ((i > 47 && i < 58) || (i > 64 && i < 91) || (i > 96 && i < 123)) {
                return true;
            }
        }
        return false;
    }

	void Start(){
		Instance = this;
	}

    public static void SetTitleLabelSpacingX(int spaceX) {
		Instance.titleLbl.spacingX = spaceX;
	}

    void ChangeItemTransform(GameObject mItem, List<GameObject> _itemListm,int type = 0) {
		// Row y = -23.6 - (n-1)*84.6, where n is the current list count; the third button gets
		// -192.8.
		int nCount = _itemList.Count;

		Vector3 pos = mItem.transform.localPosition;
		if (type == 0) {
			mItem.transform.localPosition = new Vector3(104.98f, (-23.60f - (nCount - 1) * 84.6f), pos.z);
			mItem.GetComponent<UISprite>().width = 122;
		} else {
			mItem.transform.localPosition = new Vector3(126f, (-23.60f - (nCount - 1) * 84.6f), pos.z);
			mItem.GetComponent<UISprite>().width = 165;
		}
    }


    void SetMenuTransform(GameObject mItem, GameObject parent) {
        // Position is reset here and then overwritten by ChangeItemTransform.
        mItem.transform.parent = parent.transform;
        mItem.transform.localPosition = Vector3.zero;
        mItem.transform.localScale = Vector3.one;
    }

    void SetMenuInfo(GameObject mItem, AfMenuItem item) {
        MenuInfo info = mItem.GetComponent<MenuInfo>();
        info.Item = item;
        info.Controller = this;
    }

	public void UpdateActivityMenuCount(){
		// Every child of items must carry a MenuInfo, or RefreshCount is called on null.
		for(int i = 0 ; i < items.transform.childCount ; i++){
			MenuInfo each = items.transform.GetChild(i).GetComponent<MenuInfo>();
			each.RefreshCount();
		}
	}

    Menu CreateMenu(string json) {
        JsonParse parse = new JsonParse();
        return parse.Parse<Menu>(json);
    }

    /// <summary>
    /// Plays the sound, sets the title, moves the highlight, then tells afFullShield which item was
    /// chosen.
    /// </summary>
    public void ClickHandler(AfMenuItem item, GameObject go) {
        Global.OpenCloseSound();

        SetTitle(item);
        ChangeButtonSelect(go);
        afFullShield.ClickMenuItem(item.Name);
    }

    void ChangeButtonSelect(GameObject go) {
        // Buttons are compared by object reference, which is why the existing note rules out
        // names.
        foreach (GameObject each in _itemList) {
            // 不能使用name或者ToString进行比较
            if (go != each) {
                each.SendMessage("ButtonUnselect");
            } else {
                each.SendMessage("ButtonSelect", type);
            }
        }
    }

    public void Close() {
		// When the shop menu is open, its content's close handler runs first, before the window is
		// torn down.
		if (afFullShield != null && afFullShield.curMainMenu == "商城" && afFullShield.afContent != null && afFullShield.afContent.curContent != null) {
			Mall mall = afFullShield.afContent.curContent.GetComponent<Mall>();
			mall.CloseButton_Click();
		}
        DestoryMenuItems();
        gameObject.SetActive(false);
        _itemList.Clear();
        afFullShield.Close();
    }

    void DestoryMenuItems() {
        // Destroy is deferred to the end of the frame, so the children still exist right after
        // this loop.
        foreach (Transform each in items.transform) {
            Destroy(each.gameObject);
        }
    }

	public void DestroyPanel(GameObject panel) {
		if (panel == null) {
			return;
		}
		panel.SetActive(false);
		// Null is ignored; the panel is hidden at once because Destroy only takes effect later.
		this._panel_path_map.Remove(panel);
		Destroy(panel);
	}

	public void Reshape() {
        // For size (800, 600): width 780 and height 600 give di 828x630, corners at ±390, bottom
        // corners (428, -599) and (-430, -599), close button at 360, top2 855 and each banner half
        // 427. Halves use integer division.
        int width = (int)afFullShield.size.x - 20;
        int height = (int)afFullShield.size.y;


        di.width = width + 48;
        di.height = height + 30;

        Vector3 pos = leftTop.transform.localPosition;
        pos.x = width / 2 * -1;
        leftTop.transform.localPosition = pos;

        pos = rightTop.transform.localPosition;
        pos.x = width / 2;
        rightTop.transform.localPosition = pos;

        pos = rightDown.transform.localPosition;
        pos.x = width / 2 + 38;
        pos.y = (height - 1) * -1;
        rightDown.transform.localPosition = pos;

        pos = leftDown.transform.localPosition;
        pos.x = width / 2 * -1 - 40;
        pos.y = (height - 1) * -1;
        leftDown.transform.localPosition = pos;

        down.transform.localPosition = new Vector3(down.transform.localPosition.x, height * -1, down.transform.localPosition.z);
        left.transform.localPosition = new Vector3(width / 2 * -1 - 1, left.transform.localPosition.y, left.transform.localPosition.z);
        right.transform.localPosition = new Vector3((width / 2) + 39, right.transform.localPosition.y, right.transform.localPosition.z);

        closeBtn.transform.localPosition = new Vector3(width / 2 - 30, closeBtn.transform.localPosition.y, closeBtn.transform.localPosition.z);

        huawen2Left.transform.localPosition = new Vector3((width / 2 - 13) * -1, huawen2Left.transform.localPosition.y, huawen2Left.transform.localPosition.z);
        huawen2Right.transform.localPosition = new Vector3((width / 2 - 13), huawen2Right.transform.localPosition.y, huawen2Right.transform.localPosition.z);

        top.width = width;

        top2.width = top.width + 75;
        hengfuLeft.width = top2.width / 2;
        hengfuRight.width = top2.width / 2;

        down.width = width;
        // Side strips are 100 shorter than the height, for example 500 for a height of 600.
        right.width = height - 100;
        left.width = height - 100;
    }
}
