/*
 * Renders one day row of a top-up panel from a '_'-separated string. The last field is the claim
 * key, the one before it is the claim state, and the leading fields are "id*count" rewards.
 * SetData sets the day sprites and state sprite and spawns the reward items, pointing each item's
 * UIButtonMessage at this object. LingQu sends the claim only while the state sprite shows the
 * claimable image, and SuccessLq switches it to the claimed image.
 */
using UnityEngine;
using InterMsg;

public class SevenDayCzObj : MonoBehaviour
{
    public UIMsgReceive _UIMsgReceive;
    public Transform m_ItemTransform;
    public GameObject m_ItemPrefab;
    public UISprite m_DaySp;
    public UISprite m_DaySpRight;
    public UISprite m_LqStateSp;

    int mIndex;

    /// <summary>
    /// Claim key from the last field, sent to the server by LingQu.
    /// </summary>
    string mLqStr = string.Empty;

    public string mDay = string.Empty;

    void Start()
    {
        _UIMsgReceive = Global.mUIReceive.GetComponent<UIMsgReceive>();
    }

	public void SetData(string msg, int index, string day)
	{
        mIndex = index;
        mDay = day;
        // Both day sprites are named after the index, so index 3 uses sprite "3".
        m_DaySpRight.spriteName = m_DaySp.spriteName = mIndex.ToString();
        m_DaySp.MakePixelPerfect();
        m_DaySpRight.MakePixelPerfect();
        string[] m_param = msg.Split('_');

        // A string with no '_' creates nothing and leaves the state sprite unchanged.
        if (m_param.Length > 1)
        {
            // The loop runs from the last field down, so the key and state are read before any
            // item is created.
            for (int i = m_param.Length - 1; i >= 0; i--)
            {
                if (i == m_param.Length - 1)
                {
                    mLqStr = m_param[i];
                }
                else if (i == m_param.Length - 2)
                {
                    string state = m_param[i];
                    switch (state)
                    {
                        case "1":
                            m_LqStateSp.spriteName = "weikaiqi";
                        break;

                        case "2":
                            m_LqStateSp.spriteName = "lingqu_b";
                            break;

                        case "3":
                            m_LqStateSp.spriteName = "yijisu";
                            break;      

                        case "4":
                        m_LqStateSp.spriteName = "lingqu_a";
                        break; 

                        case "5":
                        m_LqStateSp.spriteName = "yilingqu";
                        break;
                    }
                    m_LqStateSp.MakePixelPerfect();
                }
                else
                {
                    // Because i counts down, this break ends the whole loop. With more than 11
                    // fields, the first item index is above 8, so no item is created at all.
                    if (i > 8)
                    {
                        //不显示物品
                        break;
                    }
                    GameObject item = Instantiate(m_ItemPrefab) as GameObject;
                    item.transform.parent = m_ItemTransform;
                    // Spacing and scale follow the total field count: fewer than 8 fields use 110
                    // at full scale, 8 use 90 at 0.8, 9 use 80 at 0.7, and 10 use 70 at 0.6. For
                    // example, 8 fields hold 6 items at x 0 to 450. With 11 fields no branch
                    // matches, so the item keeps its instantiated transform.
                    if (m_param.Length < 8)
                    {
                        item.transform.localPosition = new Vector3(110 * i, 0, 0);
                        item.transform.localScale = Vector3.one;
                    }
                    else if (m_param.Length == 8)
                    {
                        item.transform.localPosition = new Vector3(90 * i, -10, 0);
                        item.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                    }
                    else if (m_param.Length == 9)
                    {
                        item.transform.localPosition = new Vector3(80 * i, -15, 0);
                        item.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                    }
                    else if (m_param.Length == 10)
                    {
                        item.transform.localPosition = new Vector3(70 * i, -20, 0);
                        item.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                    }
                    UIButtonMessage uibm = item.GetComponent<UIButtonMessage>();
                    if (uibm != null)
                    {
                        uibm.target = gameObject;
                    }
                    RewardItem itemdata = item.GetComponent<RewardItem>();
                    if (itemdata != null)
                    {

                        // Each reward field is "id*count"; the id is parsed, failing to 0, and the
                        // second part is passed on as text.
                        string[] m_param1 = m_param[i].Split('*');

                        if (m_param1.Length == 0)
                        {
                            continue;
                        }

                        int itemId = 0;

                        int.TryParse(m_param1[0], out itemId);

                        itemdata.AutoSetData(itemId, m_param1[1]);
                    }
                }
            }
        }
    }

    void ShowItemTips(GameObject go)
    {
        if (go != null)
        {
            RewardItem item = go.GetComponent<RewardItem>();
            if (item != null)
            {
                ItemTipPanel.Instance.Init(null, item.mTypeID, item.mName, true, true);
            }
        }
    }

    /// <summary>
    /// The state sprite doubles as the state: only the sprite that state "4" sets allows a claim.
    /// </summary>
    void LingQu()
    {
        if (m_LqStateSp.spriteName == "lingqu_a")
        {
            Global.OpenCloseSound();
            Global.mInterClient.IconTalk("qtcz", string.Empty, this.mLqStr);
        }
    }

    /// <summary>
    /// Shows the claimed image directly, without a new server reply; MakePixelPerfect resizes the
    /// sprite to it.
    /// </summary>
    public void SuccessLq()
    {
        this.m_LqStateSp.spriteName = "yilingqu";

        this.m_LqStateSp.MakePixelPerfect();

        Vector3 a = this.m_LqStateSp.transform.localScale;

        this.m_LqStateSp.transform.localScale = new Vector3(a.x, a.y, a.z);
    }
}
