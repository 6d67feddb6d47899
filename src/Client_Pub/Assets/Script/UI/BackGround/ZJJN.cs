/*
 * Shows a gift panel. Start calls IconTalk with "zjjn". On message 16279 the itemname string
 * "money#id1xN,id2,..." fills Money and spawns one SevenDayItem per non-empty entry under Item,
 * which its UIGrid lays out. Entries are numeric type ids: GetItemTexture waits until mItemDesp2
 * holds each id's definition, then sets the item's effect and starts the icon download that
 * LoadDone finishes. Clicking an item opens its tip and starts a repeating four-frame selection
 * animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AFEngine;
using InterMsg;

public class ZJJN : MonoBehaviour {

    public GameObject ItemPrefab;
    public Transform Item;
    public UILabel Name;
    public UILabel Money;
    public ButtonEffect mEffect;
		public UISprite SelectedEffect;
		
    private int type;
    private int SelectedState = 1;
		
    void OnEnable()
    {
        MsgDispatch.AddListener(16279, RecieveMessage);
    }

    void OnDisable()
    {
        MsgDispatch.RemoveListener(16279, RecieveMessage);
    }

    void Start()
    {
			  Global.mInterClient.IconTalk("zjjn", string.Empty, "100");
		}
		
	  /// <summary>
	  /// Called every 0.2 s by InvokeRepeating from Selected_Click; shows sprites 0002, 0003, 0004,
	  /// 0001 and then repeats.
	  /// </summary>
	  private void SetSelectedEffect()
		{
			 SelectedState++;
			  if (SelectedState > 4)
					SelectedState = 1;
			 SelectedEffect.spriteName = "000" + SelectedState;
		}
			
    private void ClearDate()
    {
			  // Keeps the child named Selected; everything else is destroyed before the new items
			  // are built.
			  foreach (Transform t in Item.transform)
					  if (t.name != "Selected")
						    Destroy(t.gameObject);
    }
    
    private void RecieveMessage(object msg)
    {
        ClearDate();
        Dictionary<object,object> ReceiveDictionary = (Dictionary<object,object>)msg;
        type = (int)ReceiveDictionary["type"];
			  Money.text = ((string)ReceiveDictionary["itemname"]).Split('#')[0];
			  // Requires a second '#' field. Its entries are comma-separated, and empty ones, such
			  // as from a trailing comma, are skipped.
			  string[] ItemNames = ((string)ReceiveDictionary["itemname"]).Split('#')[1].Split(',');
			  
			  for (int i = 0; i < ItemNames.Length;i++)
			  {
					  if (string.IsNullOrEmpty(ItemNames[i]))
						    continue;
					
            GameObject go = GameObject.Instantiate(ItemPrefab) as GameObject;
            go.transform.parent = Item.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
				    SevenDayItem SD = go.GetComponent<SevenDayItem>();
            SD.init(gameObject, int.MaxValue);

            string id = ItemNames[i];
            string num = "1";
            // An entry "1001x3" gives id 1001 and count 3; without 'x' the whole entry is the id
            // and the count is 1.
            if (ItemNames[i].Contains("x"))
            {
                id = ItemNames[i].Split('x')[0];
                num = ItemNames[i].Split('x')[1];
            }
            // A non-numeric id makes TryParse leave TypeID at 0.
            int.TryParse(id, out SD.TypeID);
            SD.Num.text = num;

            // The index lets only the first entry fill the Name label.
            StartCoroutine(GetItemTexture(SD, i, 0));
        }
				// Destroy takes effect at the end of the frame, so the grid is repositioned 0.05 s
				// later, when only the new items remain under Item.
				Invoke("Reposition", 0.05f);
    }

		void Reposition()
		{
				Item.GetComponent<UIGrid>().Reposition();
		}
		
    /// <summary>
    /// Polls for the item's definition. If mItemDesp2 lacks TypeID, it requests it and starts a new
    /// run of itself with a 0.5 s wait; once the definition is present, it sets the name, the
    /// effect and the icon load. A destroyed item compares equal to null and ends the chain.
    /// </summary>
    IEnumerator GetItemTexture(SevenDayItem Item,  int index, float waitCount = 0f)
    {
        yield return new WaitForSeconds(waitCount);
        if (Item != null)
        {
            lock (Global.mInterClient.mItemDesp2)
            {
                if (!Global.mInterClient.mItemDesp2.ContainsKey(Item.TypeID))
                {
                    Global.mInterClient.GetItemDesp(Item.TypeID, string.Empty);
                    StartCoroutine(GetItemTexture(Item, index, 0.5f));
                }
                else
                {
                    if (index == 0)
                        Name.text = Global.mInterClient.mItemDesp2[Item.TypeID].mName.Replace(".", string.Empty);
                    Item.ItemEffect.atlas = Global.uiMsgReceive.Res_ItemEffect;
                    Item.ItemEffect.spriteName = string.Empty;
                    Item.OpenEffect = true;
                    Item.StartLoading = true;
                    Item.mEffectID = UnityEngine.Random.Range(0, 4);
                    int Quality = Global.mInterClient.mItemDesp2[Item.TypeID].mQuality;
                    Item.EffectColor = EquipUtil.GetEffectColor(Quality);
                    if (Item.EffectColor.Equals(string.Empty))
                        Item.OpenEffect = false;                      
                    string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[Item.TypeID].mIconID);
                    string path = "data/i/" + IconID + ".png";
                    Global.netload.LoadData(path, new LoadCallback(LoadDone), Item, false);
                }
            }
        }
    }

    /// <summary>
    /// The param is the SevenDayItem itself, and its texture is set directly from the decoded
    /// bytes; a null buffer or undecodable data leaves it unchanged.
    /// </summary>
    private void LoadDone(object retValue, object param)
    {
        byte[] buf = (byte[])retValue;
        if (buf != null)
        {
            Texture2D ItemTex = Global.byte2texture(buf);
            if (ItemTex != null)
            {
                if (param != null)
                {
                    SevenDayItem Item = (SevenDayItem)param;
                    if (Item != null)
                    {
                        Item.ItemTex.mainTexture = ItemTex;
                    }
                }
                ItemTex = null;
            }
            buf = null;
        }
    }

		/// <summary>
		/// Claims the gift for the type from the last message.
		/// </summary>
		public void LQ()
		{
		    Global.mInterClient.GetGift(type);
		}
		
    /// <summary>
    /// Opens the tip by TypeID and moves SelectedEffect onto the clicked item's position and scale.
    /// </summary>
    void Selected_Click(GameObject obj)
    {
        SevenDayItem itemcontent = obj.GetComponent<SevenDayItem>();
				ItemTipPanel.Instance.Init(null, itemcontent.TypeID, string.Empty, true, true, -1);
			  ItemTipPanel.Instance.mTargetTip = SelectedEffect.gameObject;
        SelectedEffect.gameObject.transform.parent = obj.transform.parent;
        SelectedEffect.gameObject.transform.localScale = new Vector3(obj.transform.localScale.x,
                obj.transform.localScale.y, obj.transform.localScale.z);
        SelectedEffect.gameObject.transform.localPosition = new Vector3(obj.transform.localPosition.x,
                obj.transform.localPosition.y, obj.transform.localPosition.z);
				SelectedEffect.atlas = Global.uiMsgReceive.SelectedEffect;
			  // Turning it off and on again restarts it even when it is already shown.
			  SelectedEffect.gameObject.SetActive(false);
        SelectedEffect.gameObject.SetActive(true);
			  // Cancelling first leaves a single repeating animation, however many times items are
			  // clicked.
			  CancelInvoke("SetSelectedEffect");
			  InvokeRepeating("SetSelectedEffect", 0, 0.2f);
    }
		
		  public void PlaySound()
		{
        Global.OpenCloseSound();
    }
}
