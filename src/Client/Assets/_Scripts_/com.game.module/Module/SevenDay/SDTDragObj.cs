/*
 * Builds one row of a list from a comma separated message. The row holds a description split into
 * three labels around an [i]...[/i] marked part, up to four reward icons filtered by the player's
 * job and gender, and the request text sent when the claim button is pressed. The SuitPos
 * coroutine places the labels once their fonts are ready, and ReGrid lays out the reward grid a
 * moment after the icons are created. GetItemTexture first waits for each item's description to
 * reach the client cache, then loads the icon file and hands it to LoadDone. ChangeRBState
 * switches the claim button between its states, and Selected_Click, reached by message from
 * SevenDayItem, shows an item tip with an animated highlight.
 */
using UnityEngine;
using System.Collections;
using InterMsg;
using AFEngine;

public class SDTDragObj : MonoBehaviour {

    public UILabel Label1;
    public UILabel Label2;
    public UILabel Label3;
    public UILabel LQButtonFont;
    public UILabel ButtonLabel;

    public UISprite LQButtonBG;
    public UISprite SelectedEffect;

    public ButtonEffect mEffect;

    public Transform ItemTran;
    public GameObject ItemPrefab;

    public GameObject LQButton;
    public GameObject YLQ;

    public UIGrid mGrid;
    /// <summary>
    /// Frame counter for the highlight animation; SetSelectedEffect cycles it from 1 to 4.
    /// </summary>
    int SelectedState = 1;

    public string ButtonMSG = string.Empty;

    /// <summary>
    /// Set to 1 by state "D" and to 2 by state "O"; state "E" leaves it unchanged.
    /// </summary>
    public int isYLQ = 0;

	/// <summary>
	/// A message without a comma is ignored. Field 0 is the description, field 1 the reward list
	/// and field 2 the claim request.
	/// </summary>
	public void SetDate (string msg) {
	    if (!string.IsNullOrEmpty(msg) && msg.Contains(","))
        {
            string[] sd_data = msg.Split(',');
            if(sd_data.Length > 0)
            {
                // For "Kill [i]50[/i] foes", str1 is "Kill " and str3 is " foes", and after
                // removing both and the markers Label2 shows "50". The 4 skips the length of
                // "[/i]".
                int I_Start = sd_data[0].IndexOf("[i]");
                string str1 = sd_data[0].Substring(0, I_Start);

                int I_End = sd_data[0].IndexOf("[/i]");
                int length = sd_data[0].Length - I_End - 4;

                string str3 = sd_data[0].Substring(I_End + 4, length);

                string str2 = sd_data[0];
                if (!string.IsNullOrEmpty(str1))
                {
                    str2 = sd_data[0].Replace(str1, string.Empty);
                }
                if (!string.IsNullOrEmpty(str3))
                {
                    str2 = str2.Replace(str3, string.Empty);
                }

                Label1.text = str1;
                Label2.text = str2.Replace("[i]",string.Empty).Replace("[/i]", string.Empty);
                Label3.text = str3;

                StartCoroutine(SuitPos());

                if(sd_data.Length > 1)
                {
                    CreatItems(sd_data[1]);

                    if (sd_data.Length > 2)
                    {
                        ButtonMSG = sd_data[2];
                    }
                }
            }
        }
	}

    /// <summary>
    /// Tries again every 0.05 seconds until all three labels have a bitmap font, because
    /// printedSize is needed to place each label 10 units right of the one before it.
    /// </summary>
    IEnumerator SuitPos(float wait = 0f)
    {
        yield return new WaitForSeconds(wait);

        if (Label1.bitmapFont != null && Label2.bitmapFont != null && Label3.bitmapFont != null)
        {
            Label1.UpdateNGUIText();
            Label2.UpdateNGUIText();
            Label3.UpdateNGUIText();

            Label1.transform.localPosition = new Vector3(-465, -2f, 0f);
            Label2.transform.localPosition = new Vector3(Label1.transform.localPosition.x + Label1.printedSize.x + 10, 4f, 0f);
            Label3.transform.localPosition = new Vector3(Label2.transform.localPosition.x + Label2.printedSize.x + 10, -2f, 0f);

            ItemTran.localPosition = new Vector3(-150, 0);

            StopCoroutine("SuitPos");
        }
        else
        {
            StartCoroutine(SuitPos(0.05f));
        }
    }

    public void ChangeRBState(string msg)
    {
        if (!string.IsNullOrEmpty(msg) && msg.Contains(";"))
        {
            string[] SD_RBState = msg.Split(';');
            if (SD_RBState.Length > 0)
            {
                // "E" shows an active button with its effect, "D" a grey button, and "O" hides the
                // button and shows the YLQ object. An optional second field replaces the button
                // text.
                switch (SD_RBState[0])
                {
                    case "E":
                        LQButton.SetActive(true);
                        LQButtonFont.color = Color.white;
                        LQButtonBG.spriteName = "anniu";

                        YLQ.SetActive(false);
                        mEffect.SetActive(true);
                        break;
                    case "D":
                        LQButton.SetActive(true);
                        LQButtonFont.color = Color.gray;
                        LQButtonBG.spriteName = "huianniu";

                        YLQ.SetActive(false);
                        mEffect.SetActive(false);
                        isYLQ = 1;
                        break;
                    case "O":
                        LQButton.SetActive(false);
                        YLQ.SetActive(true);
                        mEffect.SetActive(false);
                        isYLQ = 2;
                        break;
                }
                if (SD_RBState.Length > 1)
                {
                    if (!string.IsNullOrEmpty(SD_RBState[1]))
                    {
                        ButtonLabel.text = SD_RBState[1];
                    }
                }
            }
        }
    }

    void CreatItems(string msg)
    {
        if (!string.IsNullOrEmpty(msg))
        {
            // Appending '_' to a single entry leaves an empty trailing entry, which the loop
            // skips.
            if (!msg.Contains("_")) msg += "_";
            string[] sd_items = msg.Split(new char[] { '_' });
            for (int i = 0; i < sd_items.Length; i++)
            {
                // Only the first four entries are used. Each needs "type;count;job;sex" and is
                // created only when its job and gender fields match the main character or are
                // "all".
                if (!string.IsNullOrEmpty(sd_items[i]) && i < 4)
                {
                    string[] item_info = sd_items[i].Split(';');
                    if (item_info.Length > 3 && PathJob(item_info[2]) && PathSex(item_info[3]))
                    {
                        GameObject sdt_ItemObj = (GameObject)Instantiate(ItemPrefab);
                        sdt_ItemObj.transform.parent = ItemTran;
                        sdt_ItemObj.transform.localScale = Vector3.one;
                        sdt_ItemObj.transform.localPosition = Vector3.zero;

                        SevenDayItem daySevenItem = sdt_ItemObj.GetComponent<SevenDayItem>();
                        // The row becomes the icon's message target, so clicks on the icon reach
                        // this row's handlers such as Selected_Click.
                        daySevenItem.init(this.gameObject);
                        int.TryParse(item_info[0], out daySevenItem.TypeID);
                        daySevenItem.Num.text = item_info[1];

                        StartCoroutine(GetItemTexture(daySevenItem));
                    }
                }
            }

            // The grid is repositioned after a short delay so the newly parented icons are in
            // place.
            Invoke("ReGrid", 0.1f);
        }
    }

    private void Selected_Click(GameObject obj)
    {
        SevenDayItem item = obj.GetComponent<SevenDayItem>();
        if (item != null && item.TypeID != 0)
        {
            ItemTipPanel.Instance.Init(null, item.TypeID, "", true);
            // The highlight moves onto the clicked icon's parent and position, restarts by being
            // switched off and on, and animates every 0.2 seconds; cancelling first keeps a single
            // animation running.
            ItemTipPanel.Instance.mTargetTip = SelectedEffect.gameObject;
            SelectedEffect.gameObject.transform.parent = obj.transform.parent;
            SelectedEffect.gameObject.transform.localScale = new Vector3(obj.transform.localScale.x, obj.transform.localScale.y, obj.transform.localScale.z);
            SelectedEffect.gameObject.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z);
            SelectedEffect.atlas = Global.uiMsgReceive.SelectedEffect;
            SelectedEffect.gameObject.SetActive(false);
            SelectedEffect.gameObject.SetActive(true);
            CancelInvoke("SetSelectedEffect");
            InvokeRepeating("SetSelectedEffect", 0f, 0.2f);
        }
    }

    public void LingQu_Click()
    {
        if (!string.IsNullOrEmpty(ButtonMSG))
        {
            Global.mInterClient.IconTalk("daygoals", "", ButtonMSG);
        }
    }

    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }

    IEnumerator GetItemTexture(SevenDayItem Item, float waitCount = 0f)
    {
        yield return new WaitForSeconds(waitCount);

        if (Item != null)
        {
            lock(Global.mInterClient.mItemDesp2)
            {
                // When the description is not cached yet, it is requested and this coroutine tries
                // again in half a second, repeating until the entry appears.
                if (!Global.mInterClient.mItemDesp2.ContainsKey(Item.TypeID))
                {
                    Global.mInterClient.GetItemDesp(Item.TypeID, "");
                    StartCoroutine(GetItemTexture(Item, 0.5f));
                }
                else
                {
                    Item.ItemEffect.atlas = Global.uiMsgReceive.Res_ItemEffect;
                    Item.ItemEffect.spriteName = string.Empty;
                    Item.OpenEffect = true;

                    Item.StartLoading = true;
                    // Random.Range with int arguments excludes the upper bound, so one of four
                    // effect variants, 0 to 3, is chosen.
                    Item.mEffectID = Random.Range(0, 4);

                    int nQuality = Global.mInterClient.mItemDesp2[Item.TypeID].mQuality;
                    Item.EffectColor = EquipUtil.GetEffectColor(nQuality);

                    // An empty colour for the item's quality means no effect is shown.
                    if (Item.EffectColor.Equals(string.Empty))
                    {
                        Item.OpenEffect = false;
                    }

                    string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[Item.TypeID].mIconID);
                    string iconUrl = "data/i/" + IconID + ".png";
                    // The icon bytes load asynchronously and are passed, together with the item,
                    // to LoadDone.
                    Global.netload.LoadData(iconUrl, new AFEngine.LoadCallback(LoadDone), Item);
                }
            }
        }
    }

    // 加载图标回调
    void LoadDone(object retValue, object param)
    {
        // The param is the SevenDayItem given to LoadData, so the decoded texture lands on the
        // icon that asked for it.
        byte[] buffer = (byte[])retValue;
        if (buffer != null)
        {
            Texture2D ttemp = Global.byte2texture(buffer);
            if (ttemp != null)
            {
                if (param != null)
                {
                    SevenDayItem item = (SevenDayItem)param;
                    if (item != null)
                    {
                        item.ItemTex.mainTexture = ttemp;
                    }
                }

                ttemp = null;
            }
            buffer = null;
        }
    }

    void ReGrid()
    {
        mGrid.cellWidth = 122f;
        mGrid.Reposition();
    }

    void SetSelectedEffect()
    {
        SelectedState += 1;
        if (SelectedState > 4)
        {
            SelectedState = 1;
        }

        SelectedEffect.spriteName = "000" + SelectedState.ToString();
    }

    /// <summary>
    /// Maps the character's job code to a name; an unknown code gives an empty string, so only
    /// "all" matches then.
    /// </summary>
    bool PathJob(string job)
    {
        string part = string.Empty;
        switch (Global.mInterClient.mMainCharacter.mJob)
        {
            case 100:
                part = "warrior";
                break;
            case 101:
                part = "wizard";
                break;
            case 102:
                part = "taoist";
                break;
        }

        if (part == job || job == "all")
            return true;
        return false;
    }

    /// <summary>
    /// Matches like PathJob, but on the gender code.
    /// </summary>
    bool PathSex(string sex)
    {
        string part = string.Empty;
        switch (Global.mInterClient.mMainCharacter.mGender)
        {
            case 200:
                part = "male";
                break;
            case 201:
                part = "female";
                break;
        }

        if (part == sex || sex == "all")
            return true;
        return false;
    }
}
