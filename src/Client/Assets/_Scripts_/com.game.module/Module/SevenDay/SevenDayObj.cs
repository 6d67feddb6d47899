/*
 * Shows one reward row whose kind is named by mType. SetData lays out up to nine reward items,
 * shrinking them and tightening their spacing as the count grows. SetNeedParam writes the
 * requirement text around a number, and LingQu sends the claim request for that kind with BTMSG.
 * Items are not created here: each one's type, count, parent, scale and position are packed into
 * an ItemParam and sent through MsgDispatch. Text positions are adjusted a moment after the
 * requirement is set.
 */
using UnityEngine;
using AFEngine;

public class SevenDayObj : MonoBehaviour
{
    public UILabel LQButtonFont;
    public UILabel Font1;
    public UILabel Font2;
    public UILabel Font3;

    public UISprite LQButtonBG;

    public ButtonEffect mEffect;

    public GameObject ItemPanel;
    public GameObject LQButton;

    public string mType;
    public string mParam;

    public string BTMSG = "";

    public void SetData(string msg)
    {
        // Items are comma separated, and each one is written as "typeId*count".
        string[] sd_item = msg.Split(new char[] { ',' });

        float itemScale = 1f;
        float itemSpace = 130f;

        // More items mean a smaller scale and spacing. With 6 items the scale is 0.8 and the items
        // sit at x = 0, 84, 168, 252, 336 and 420.
        switch (sd_item.Length)
        {
            case 0:
            case 1:case 2:case 3:case 4:
                itemScale = 1f;
                itemSpace = 130f;
                ItemPanel.transform.localPosition = new Vector3(-170, 0, 0);
                break;
            case 5:
                itemScale = 0.9f;
                itemSpace = 101f;
                ItemPanel.transform.localPosition = new Vector3(-174, 0, 0);
                break;
            case 6:
                itemScale = 0.8f;
                itemSpace = 84f;
                ItemPanel.transform.localPosition = new Vector3(-180, 0, 0);
                break;
            case 7:
                itemScale = 0.7f;
                itemSpace = 71f;
                ItemPanel.transform.localPosition = new Vector3(-184, 0, 0);
                break;
            case 8:
                itemScale = 0.6f;
                itemSpace = 63f;
                ItemPanel.transform.localPosition = new Vector3(-188, 0, 0);
                break;

            default:
                itemScale = 0.5f;
                itemSpace = 55f;
                ItemPanel.transform.localPosition = new Vector3(-192, 0, 0);
                break;
        }

		for (int x = 0; x < sd_item.Length; x++)
		{
			// An empty entry ends the loop and drops later entries; index 8 is the last one sent,
			// so a row holds at most nine items.
			if (string.IsNullOrEmpty (sd_item [x]) || x > 8)
				return;

			int TypeID = 0;
			int ZipNum = 0;

			string[] str_type = sd_item [x].Split (new char[]{ '*' });

			if (str_type.Length > 0) {
				// A field that fails to parse stays 0.
				int.TryParse (str_type [0], out TypeID);
				if (str_type.Length > 1) {
					int.TryParse (str_type [1], out ZipNum);
				}
			}

            ItemParam itemParam = new ItemParam();
            itemParam.mParent = ItemPanel.transform;
            itemParam.mLocalScale = new Vector3(itemScale, itemScale, 1f);
            itemParam.mLocalPos = new Vector3(itemSpace * x, 0);
            itemParam.mTypeID = TypeID;
            itemParam.mZipNum = ZipNum;
            MsgDispatch.SendMsg(32798, itemParam);
		}
    }

    public void SetNeedParam(int param)
    {
        // Both mParam and the middle label receive the number as text.
        mParam = Font2.text = param.ToString();
        // Each known kind sets the text before and after the number; any other kind keeps the
        // earlier text.
        switch (mType)
        {
            case "七日豪礼":
            case "七日充值":
                Font1.text = "第";
                Font3.text = "天";
                break;
            case "等级礼包":
            case "成长基金":
                Font1.text = "等级达到";
                Font3.text = "级";
                break;
            case "累充豪礼":
                Font1.text = "累充";
                Font3.text = "元";
                break;
            case "在线奖励":
                Font1.text = "在线";
                Font3.text = "分钟";
                break;
        }

        // Positions are set after a short delay so that printedSize reflects the new texts.
        Invoke("SetFontPos", 0.1f);
    }

    private void SetFontPos()
    {
        // Each label is placed 7 units right of the printed end of the label before it.
        Font2.transform.localPosition = new Vector3(Font1.transform.localPosition.x + Font1.printedSize.x + 7, Font2.transform.localPosition.y);
        Font3.transform.localPosition = new Vector3(Font2.transform.localPosition.x + Font2.printedSize.x + 7, Font3.transform.localPosition.y);
    }


    public void LingQu()
    {
        // Each kind maps to its own request name; an unknown kind sends nothing.
        switch (mType)
        {
            case "七日豪礼":
                Global.mInterClient.IconTalk("qrhl", "", BTMSG);
                break;
            case "等级礼包":
                Global.mInterClient.IconTalk("djlb", "", BTMSG);
                break;
            case "战力提升":
                Global.mInterClient.IconTalk("zlts", "", BTMSG);
                break;
            case "累充豪礼":
                Global.mInterClient.IconTalk("jfdh", "", BTMSG);
                break;
            case "七日充值":
                Global.mInterClient.IconTalk("qtcz", "", BTMSG);
                break;
            case "在线奖励":
                Global.mInterClient.IconTalk("newcountdown", "", BTMSG);
                break;
            case "成长基金":
                Global.mInterClient.IconTalk("foundation", "", BTMSG);
                break;
        }
    }
    public void PlaySound()
    {
        Global.OpenCloseSound();
    }
}
