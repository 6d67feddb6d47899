/*
 * Fills one task row from tagged text, where the part between "[item]" and "[-]" reads
 * "title:id,id,...". The title gets a colour tag, each id becomes a RewardItem added to the grid
 * at 0.7 scale, and the grid is then laid out.
 */
using System;
using UnityEngine;

public class FBTaskItemRow : FBTaskWidget
{
    public UILabel labelTitle;

    public RewardItem itemPrefab;
    public UIGrid itemGrid;

    public override void SetData(String content)
    {
        int index = content.IndexOf("[item]");
        // Global.INT_SIX steps past the "[item]" marker.
        index += Global.INT_SIX;
        content = content.Substring(index);

        index = content.IndexOf("[-]");
        content = content.Substring(0, index);

        String[] contentArray = Global.SplitString(content, ':');

        labelTitle.text = "[deb608]" + contentArray[0] + ":" + "[-]";

        String[] IDArray = Global.SplitString(contentArray[1], ',');

        for (int i = 0; i < IDArray.Length; i++)
        {
            // A non-numeric id throws here.
            int ID = int.Parse(IDArray[i]);
            RewardItem item = MakeItem(ID);
        }

        // Lays out the children that MakeItem added.
        itemGrid.Reposition();
    }

    private RewardItem MakeItem(int typeID)
    {
        RewardItem item = GameObject.Instantiate(itemPrefab) as RewardItem;
        item.gameObject.SetActive(true);
        itemGrid.AddChild(item.transform);
        TransformUtil.SetScale(item.transform, 0.7f);
        item.AutoSetData(typeID, "0");
        return item;
    }


}
