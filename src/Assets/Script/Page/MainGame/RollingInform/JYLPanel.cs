/*
 * Shows up to ten queued rows, each built from a '#'-separated string, and runs a fixed cancel
 * link text when the panel closes without a row being clicked. Entries live in a static list
 * filled by AddParam, so they can be queued before the panel exists. Start and AddMsg rebuild one
 * JYLItem per entry, newest first. Clicking a row marks the panel as clicked, runs the row's link
 * text with its seed and closes the panel; OnDestroy then skips the cancel text and empties the
 * list.
 */
using System.Collections.Generic;

public class JYLItem : UnityEngine.MonoBehaviour
{
    //头像
    public UISprite spriteHead;
    //名字
    public UILabel labelName;
    //描述
    public UILabel labelDesc;

    //管理类
    private JYLPanel panel;

    //按钮点击后的事件
    private string buttonEvent;

    private int seed;

    //初始化
    //content的格式： 头像#名字#等级#转数#描述#按钮事件
    public void Init(JYLPanel panel, string content, int seed)
    {
        this.panel = panel;

        HandleContent(content);
        // The seed is kept for the ParseLinkText call made on click.
        this.seed = seed;
    }

    //解析传过来的数据
    private void HandleContent(string content)
    {
        // Empty fields are removed, so an empty field shifts the later ones; six non-empty fields
        // are needed or indexing throws. Example: "h#Name#30#2#hi#event:x" shows "Name" and
        // "Lv.30[2转]" and stores "event:x".
        string[] strSplit = content.Split(new char[] { '#' }, System.StringSplitOptions.RemoveEmptyEntries);
        spriteHead.spriteName = strSplit[0];
        labelName.text = strSplit[1] + "\nLv." + strSplit[2] + "[" + strSplit[3] + "转]";
        labelDesc.text = strSplit[4];
        buttonEvent = strSplit[5];
    }

    //item被点击后
    public void OnItemClick()
    {
        // The flag must be set before Close, because closing destroys the panel and OnDestroy
        // checks it.
        panel.ClickItem();
        XmlDataParse.mInstance.ParseLinkText(buttonEvent, string.Empty, false, seed, false);
        AFUIManager.GetInstance().Close("jylpanel");
    }
}


public class JYLPanel : UnityEngine.MonoBehaviour
{                                                                           
    public class LoadJYLPanelParam
    {
        //带按钮事件的对话字符串，用来显示提醒
        public string content;

        public int seed;

        public LoadJYLPanelParam() { }
    }

    public static JYLPanel Instance;

    public JYLItem itemPrefab;

    //item列表的父节点
    public UnityEngine.Transform itemTransform;

    public UILabel labelNumber;

    public UIScrollBar slider;

    //是否点击了item
    private bool isClickItem;

    /// <summary>
    /// Static, so entries outlive panel instances until OnDestroy clears them.
    /// </summary>
    private static List<LoadJYLPanelParam> paramList = new List<LoadJYLPanelParam>();

    //存储item
    private List<JYLItem> itemList = new List<JYLItem>();

    //生成LoadJYLPanelParam的方法，用来解析传过来的数据
    public static LoadJYLPanelParam MakeJYLPanelParam(System.Collections.Generic.Dictionary<object, object> MSG, string data)
    {
        // Throws if MSG has no "seed" key or its value is not a boxed int.
        int seed = (int)MSG["seed"];
        return new LoadJYLPanelParam()
        {
            content = data,
            seed = seed,
        };
    }

    //添加参数
    public static void AddParam(LoadJYLPanelParam param)
    {
        //如果已经含有相同的玩家，先移除掉之前的记录

        for (int i = 0; i < paramList.Count; i++)
        {
            LoadJYLPanelParam fp = paramList[i];
            string[] strSplit1 = fp.content.Split(new char[] { '#' }, System.StringSplitOptions.RemoveEmptyEntries);
            string[] strSplit2 = param.content.Split(new char[] { '#' }, System.StringSplitOptions.RemoveEmptyEntries);

            // Rows are matched on the second field, and only the first earlier entry with that
            // field is removed.
            if (strSplit1[1].Equals(strSplit2[1]))
            {
                paramList.Remove(fp);
                break;
            }
        }

        //如果数量大于上限
        if (paramList.Count == 10)
        {
            // Together with the removal above, this keeps at most ten entries: the oldest is
            // dropped before an eleventh is added.
            paramList.RemoveAt(0);
        }

        paramList.Add(param);
    }

    //clear
    public static void ClearParam()
    {
        paramList.Clear();
    }

    void Start()
    {
        Instance = this;
        slider.barSize = 0.16f;
        slider.Velvovan_IsChange = true;
        RefreshView();
    }

    void OnDestroy()
    {
        //关闭界面的时候，没有点击任何按钮
        if (isClickItem == false)
        {
            //要把所有按钮的内容发送去服务器，说明客户端已经撤销
            XmlDataParse.mInstance.ParseLinkText("event:clienttalk_cancel10112", string.Empty);
        }

        // Clearing the static list here means the next opening starts empty.
        Instance = null;
        ClearParam();
    }

    //添加新的信息
    public void AddMsg(LoadJYLPanelParam param)
    {
        AddParam(param);

        //把已有的item全部清掉
        ClearAll();
        RefreshView();
    }

    void ClearAll()
    {
        foreach (JYLItem item in itemList)
        {
            UnityEngine.Object.Destroy(item.gameObject);
        }
        itemList.Clear();
    }

    //点击item了，设置标志
    public void ClickItem()
    {
        isClickItem = true;
    }

    void RefreshView()
    {
        // Walks from newest to oldest, so the latest entry is created first and placed at the top.
        for (int i = paramList.Count - 1; i >= 0; i--)
        {
            LoadJYLPanelParam p = paramList[i];
            HandleParam(p.content, p.seed);
        }

        labelNumber.text = "[ff0000]" + paramList.Count + "[-]/10";
        slider.value = 0.0f;
    }

    void HandleParam(string content, int seed)
    {
        JYLItem item = MakeItem();

        item.Init(this, content, seed);

        itemList.Add(item);
    }

    //创建Item
    JYLItem MakeItem()
    {
        //按钮列表+1(创建第几条数据)
        int index = itemList.Count + 1;

        JYLItem jylItem = UnityEngine.Object.Instantiate(itemPrefab) as JYLItem;
        jylItem.transform.parent = itemTransform;
        // Rows stack downward 90 units apart by list length, with the first at y = -90 and the
        // second at -180. This relies on ClearAll emptying itemList before a rebuild.
        jylItem.transform.localPosition = new UnityEngine.Vector3(0.0f, 0 - index * 90, 0.0f);
        jylItem.transform.localScale = UnityEngine.Vector3.one;
        return jylItem;
    }

    //关闭
    public void OnCloseClick()
    {
        AFUIManager.GetInstance().Close("jylpanel");
    }
}
