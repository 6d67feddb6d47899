/*
 * Lists gem title tiers from the player's current gem level up to the server's maximum, one
 * XiangQianDisplayItem per level. It then sizes the background and border to fit the rows.
 */
using UnityEngine;
using InterMsg;
using System.Collections.Generic;

public class XiangQianDisplayItem : MonoBehaviour
{
    public UILabel label;
    public tk2dSprite sprite;

    public void Init(string name, string spriteName)
    {
        label.text = name;
        // A null sprite name hides the icon, as for the no-title row.
        if (spriteName == null)
        {
            sprite.gameObject.SetActive(false);
            return;
        }
        sprite.SetSprite(DisplayMap.GameItem, spriteName);
    }
}

public class XiangQianDisplayPanel : MonoBehaviour 
{
    public XiangQianDisplayItem itemPrefab;
    public UIGrid grid;

    public UISprite bg;
    public UISprite bound;

    Dictionary<int, string> spriteNameDic;
    
    public XiangQianDisplayPanel()
    {
        // Only levels 5 to 10 have title sprites. ShowItems looks up every level above 4, so a
        // level outside this map throws.
        var d = new Dictionary<int, string>();
        d.Add(5, "wumang");
        d.Add(6, "liuhe");
        d.Add(7, "qiyao");
        d.Add(8, "bamianweifeng");
        d.Add(9, "jiutianlanyue");
        d.Add(10, "shifangjumie");
        spriteNameDic = d;
    }

    void Start()
    {
        int nowLevel = (Global.mInterClient.mMainCharacter as InterGhost).mGemStone;

        int maxLevel = Global.mInterClient.mGemStoneMaxLevel;

        // 最少显示到 level = 4, 即无称号
        ShowItems(nowLevel, maxLevel);

        SetBgSize(nowLevel, maxLevel);
    }

    void ShowItems(int nowLevel, int maxLevel)
    {
        // 多余的数组越界检查
        if (nowLevel < 4)
        {
            // Levels below 4 are raised to 4, the no-title row. With a current level of 6 and a
            // max of 10, the rows show 6 as current and then 7 to 10.
            nowLevel = 4;
        }
        // 最少显示无称号的状态, level = 4. 备用server配置， 当前为 [5, 10]
        for (int i = nowLevel; i <= maxLevel; ++i)
        {
            XiangQianDisplayItem item = Instantiate(itemPrefab) as XiangQianDisplayItem;
            grid.AddChild(item.transform);
            item.transform.localScale = Vector3.one;
            if (i == 4) // not name
            {
                item.Init("当前进度     无称号", null);
            }
            else if (i == nowLevel)
            {
                item.Init("当前进度", spriteNameDic[i]);
            }
            else
            {
                item.Init("全身" + i, spriteNameDic[i]);
            }

        }
        grid.Reposition();
    }

    void SetBgSize(int nowLevel, int maxLevel)
    {
        if (nowLevel < 4)
        {
            nowLevel = 4;
        }
        // There are extraNum + 1 rows, each 60 high. From level 4 to 10, extraNum is 6 and the
        // height is 534; from 10 to 10, the height is 534 - 360 = 174.
        int extraNum = maxLevel - nowLevel;
        int height = 534 - (6 - extraNum ) * 60;

        bg.SetDimensions(324, height);
        bound.SetDimensions(324, height);
    }
}
