/*
 * Builds a reward-offer panel from message 16279. The itemname string is split on '#' into a cost
 * text, a value text, a sprite name and a comma list of reward entries. One SevenDayItem per entry
 * is spawned under Item, 140 units apart. Each entry is matched by name against
 * Global.mInterClient.mItemDesp2: when found, its icon is fetched through Global.netload and given
 * a material cached per icon id; when missing, the definition is requested and UpdataInterDef with
 * RefreshItemDef retries every half second. Update animates SelectedEffect once RecieveMessage has
 * given it an atlas, and Item_Click moves that effect onto the clicked item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AFEngine;
using InterMsg;

public class ZGBQ : MonoBehaviour {

    public UITexture Nv;
		public UITexture BG;
		public int mFromID = -1;
		public UISprite SelectedEffect;
		public UISprite HuaFei;
		public UISprite JiaZhi;
		public UISprite WuPin;
		public GameObject ItemPrefab;
		public Transform Item;
		public UILabel Coast;
		public UILabel Value;
		public Shader Item_Shader;
		public UIMsgReceive _UIMsgReceive;
		
		/// <summary>
		/// Carries the icon id and target texture through the asynchronous load, so the callback
		/// knows which widget to fill and which cache key to use.
		/// </summary>
		private class LoadParam
		{
				public string IconID;
				public UITexture ItemTex;
		}
		/// <summary>
		/// Materials keyed by icon id, so items that share an icon reuse one material; emptied by
		/// ClearDate on each new message.
		/// </summary>
		private Dictionary<string, Material> ItemMat = new Dictionary<string, Material>();
		/// <summary>
		/// SevenDayItems whose definition was found by name; reset by ClearDate.
		/// </summary>
		private List<SevenDayItem> Items = new List<SevenDayItem>();
		private int type;
		/// <summary>
		/// Current frame of the selected-effect animation, from 1 to 4.
		/// </summary>
		private int SelectedState = 1;
		private float mTime;
		
    void OnEnable()
    {
        // Listens only while the panel is enabled, so a disabled panel ignores message 16279.
        MsgDispatch.AddListener(16279, RecieveMessage);
    }

    void OnDisable()
    {
        MsgDispatch.RemoveListener(16279, RecieveMessage);
    }

    void Start()
    {
        Nv.mainTexture = Global.TextAssetToTexture("Women/nv_1");
        Nv.MakePixelPerfect();
        if (config.SongShen)
        {
            Nv.transform.localPosition = new Vector3(-521f, -336f, 0);
        }
        BG.mainTexture = Global.TextAssetToTexture("HuoDongKuang/huodong_kuang");
        BG.MakePixelPerfect();
        // Stays hidden until an item is clicked.
        SelectedEffect.gameObject.SetActive(false);
    }

		void Update ()
		{
				// The atlas is only assigned in RecieveMessage, so the animation does not run
				// before the first message arrives.
				if (SelectedEffect.atlas != null)
				{
						// Dividing by Time.timeScale undoes game-speed scaling, so while timeScale
						// is nonzero the effect's frame rate follows real time.
						mTime += Time.deltaTime / Time.timeScale;
						if (mTime >= 0.2f)
						{
								mTime = 0;
								// Every 0.2 s the frame advances 1, 2, 3, 4 and wraps: from 4 it
								// becomes 5, resets to 1 and shows sprite "0001".
								SelectedState++;
								if (SelectedState > 4)
										SelectedState = 1;
								SelectedEffect.spriteName = "000" + SelectedState;
						}          
				}
		}
		
    private void ClearDate()
    {
				ItemMat.Clear();
				Items.Clear();
				// Every child is destroyed except one named Selected, which survives the rebuild.
				foreach (Transform t in Item.transform)
						if (t.name != "Selected")
								Destroy(t.gameObject);
    }
    
    private void RecieveMessage(object msg)
    {
        ClearDate();
        SelectedEffect.atlas = _UIMsgReceive.SelectedEffect;

        Dictionary<object, object> ReceiveDictionary = (Dictionary<object, object>)msg;

        // Needs at least cost, value and sprite fields; with fewer than three '#' fields the
        // method returns right after clearing, before JiaZai is hidden at the end.
        if(((string)ReceiveDictionary["itemname"]).Split('#').Length < 3)
            return;
        type = (int)ReceiveDictionary["type"];
        Coast.text = ((string)ReceiveDictionary["itemname"]).Split('#')[0];
        // HuaFei is placed at Coast's x minus Coast's width minus 4, so it follows the length of
        // the cost text; JiaZhi is placed the same way against Value.
        HuaFei.transform.localPosition = new Vector3(Coast.transform.localPosition.x - Coast.localSize.x - 4, 20, 0);
        Value.text = ((string)ReceiveDictionary["itemname"]).Split('#')[1];
        JiaZhi.transform.localPosition = new Vector3(Value.transform.localPosition.x - Value.localSize.x - 4, -93, 0);
        WuPin.spriteName = ((string)ReceiveDictionary["itemname"]).Split('#')[2];
        WuPin.MakePixelPerfect();
        
        // The optional fourth field is the reward list: "a#b#c#Swordx2,Shield" gives entries
        // Swordx2 and Shield. Without it the list is empty and no items are built.
        string[] ItemNames = ((string)ReceiveDictionary["itemname"]).Split('#').Length > 3 ? ((string)ReceiveDictionary["itemname"]).Split('#')[3].Split(',') : new string[0];

        // Centres the row on x = 0 with 140-unit spacing: for 3 entries start is -(2*140)/2 =
        // -140, giving x = -140, 0 and 140.
        float start = -1 * (ItemNames.Length - 1) * 140/2;
				for (int i = 0; i < ItemNames.Length; i++)
        {
            GameObject go = GameObject.Instantiate(ItemPrefab) as GameObject;
            go.transform.parent = Item.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(start + i * 140, 0, 0);
						SevenDayItem SD = go.GetComponent<SevenDayItem>();
						SD.init(gameObject, int.MaxValue);
						
            string ItemName = string.Empty;
            string ItemNum = "1";
            ItemName = ItemNames[i];
            // An entry "Namex5" splits at 'x' into name Name and count 5; without 'x' the count
            // stays 1. Only the first two pieces are used.
            if (ItemNames[i].Contains("x"))
            {
                ItemName = ItemNames[i].Split('x')[0];
                ItemNum = ItemNames[i].Split('x')[1];
            }
            SD.Num.text = ItemNum;
						
						bool finded = false;
						// Holds the lock on mItemDesp2 while scanning it and while requesting a
						// missing definition.
						lock(Global.mInterClient.mItemDesp2)
						{
								foreach (InterItemDef zbDef in Global.mInterClient.mItemDesp2.Values)
								{
										// Every definition whose mName matches is applied, so
										// duplicate names add the item to Items and start a load
										// once for each match.
										if (ItemName == zbDef.mName)
										{
												finded = true;
												SD.TypeID = zbDef.mTypeID;
												Items.Add(SD);
												string IconID = ToolsID2String.tran(zbDef.mIconID);
												SD.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
												SD.OpenEffect = true;
												SD.StartLoading = true;
												// One of four effect variants is picked at random
												// for each item.
												SD.mEffectID = UnityEngine.Random.Range(0, 4);
												SD.EffectColor = EquipUtil.GetEffectColor(zbDef.mQuality);
												// A quality with no effect colour turns the effect
												// off.
												if (SD.EffectColor.Equals(string.Empty))
														SD.OpenEffect = false;

			                  string path = "data/i/" + IconID + ".png";
			                  LoadParam sParam = new LoadParam();
			                  sParam.IconID = IconID;
			                  sParam.ItemTex = SD.ItemTex;
			                  Global.netload.LoadData(path, new LoadCallback(LoadDone), sParam, false);
										}
								}
								if (!finded)
								{
										// Requests the definition by name with id 0, then
										// UpdataInterDef checks again after 0.5 s.
										Global.mInterClient.GetItemDesp(0, ItemName);
										Dictionary<string, object> DicTemp = new Dictionary<string, object>();
										DicTemp.Add("name", ItemName);
										DicTemp.Add("mItem", SD);
										StartCoroutine("UpdataInterDef", DicTemp);
								}
						}
        }
				// Hides JiaZai once every entry has been built or queued for a retry.
				_UIMsgReceive.JiaZai.SetActive(false);
    }
    
    /// <summary>
    /// Turns the downloaded bytes into a texture and gives the target widget a material; a null
    /// buffer or an undecodable texture leaves the widget unchanged. When a material already exists
    /// for the icon id it is reused, and the newly decoded texture goes unused.
    /// </summary>
    private void LoadDone(object retValue, object param)
    {
        byte[] buf = (byte[])retValue;
        LoadParam sParam = (LoadParam)param;
        if (buf != null)
        {
            Texture2D ItemTex = Global.byte2texture(buf);
            if (ItemTex != null)
            {
                if (ItemMat.ContainsKey(sParam.IconID))
                {
                    sParam.ItemTex.material = ItemMat[sParam.IconID] as Material;
                }
                else
                {
                    Material ItemMat = new Material(Item_Shader);
                    ItemMat.mainTexture = ItemTex;
                    sParam.ItemTex.material = ItemMat;
                    this.ItemMat[sParam.IconID] = ItemMat;
                }
                ItemTex = null;
            }
            buf = null;
        }
    }

    /// <summary>
    /// Waits half a second so the requested definition has time to arrive, then checks again.
    /// </summary>
    private IEnumerator UpdataInterDef(object param)
    {
        yield return new WaitForSeconds(0.5f);
        RefreshItemDef(param);
    }
		
		/// <summary>
		/// Runs the same lookup as the RecieveMessage loop, for one item. While the name is still
		/// missing it requests it again and reschedules itself, so it retries every 0.5 s until a
		/// definition with that name appears.
		/// </summary>
		private void RefreshItemDef(object tmp)
		{
				Dictionary<string, object> DIc = (Dictionary<string, object>)tmp;
				string name = (string)DIc["name"];
				SevenDayItem SD = (SevenDayItem)DIc["mItem"];
				bool finded = false;
				lock(Global.mInterClient.mItemDesp2)
				{
						foreach (InterItemDef zbDef in Global.mInterClient.mItemDesp2.Values)
						{
								if (name == zbDef.mName)
								{
										finded = true;
										SD.TypeID = zbDef.mTypeID;
										Items.Add(SD);
										string IconID = ToolsID2String.tran(zbDef.mIconID);
										SD.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
										SD.OpenEffect = true;
										SD.StartLoading = true;
										SD.mEffectID = UnityEngine.Random.Range(0, 4);
										SD.EffectColor = EquipUtil.GetEffectColor(zbDef.mQuality);
										if (SD.EffectColor.Equals(string.Empty))
												SD.OpenEffect = false;
										
			              string path = "data/i/" + IconID + ".png";
			              LoadParam sParam = new LoadParam();
			              sParam.IconID = IconID;
			              sParam.ItemTex = SD.ItemTex;
			              Global.netload.LoadData(path, new LoadCallback(LoadDone2), sParam, false);
								}	
						}
						if (!finded)
						{
								Global.mInterClient.GetItemDesp(0, name);
								Dictionary<string, object> DicTemp = new Dictionary<string, object>();
								DicTemp.Add("name", name);
								DicTemp.Add("mItem", SD);
								StartCoroutine("UpdataInterDef", DicTemp);
						}
				}
		}

		/// <summary>
		/// Same steps as LoadDone; used for the icons of items resolved by RefreshItemDef.
		/// </summary>
		private void LoadDone2(object retValue, object param)
    {
        byte[] buf = (byte[])retValue;
        LoadParam sParam = (LoadParam)param;
        if (buf != null)
        {
            Texture2D ItemTex = Global.byte2texture(buf);
            if (ItemTex != null)
            {
                if (ItemMat.ContainsKey(sParam.IconID))
                {
                    sParam.ItemTex.material = ItemMat[sParam.IconID] as Material;
                }
                else
                {
                    Material ItemMat = new Material(Item_Shader);
                    ItemMat.mainTexture = ItemTex;
                    sParam.ItemTex.material = ItemMat;
                    this.ItemMat[sParam.IconID] = ItemMat;
                }
                ItemTex = null;
            }
            buf = null;
        }
    }

    /// <summary>
    /// Plays the click sound and claims the gift for the type from the last message.
    /// </summary>
    void LQ()
    {
        PlaySound();
        Global.mInterClient.GetGift(type);
    }

		/// <summary>
		/// Opens the tip for SD.Pos, then parents SelectedEffect to the clicked item's parent with
		/// the same scale. It is offset 48 times the item's x scale to the right, so it sits beside
		/// the item at any scale.
		/// </summary>
		void Item_Click(GameObject obj)
		{
        SevenDayItem SD = obj.GetComponent<SevenDayItem>();
				ItemTipPanel.Instance.Init(null, SD.Pos, string.Empty, true, true, -1);
			  ItemTipPanel.Instance.mTargetTip = SelectedEffect.gameObject;
        SelectedEffect.gameObject.transform.parent = obj.transform.parent;
        SelectedEffect.gameObject.transform.localScale = new Vector3(obj.transform.localScale.x,
                obj.transform.localScale.y, obj.transform.localScale.z);
        SelectedEffect.gameObject.transform.localPosition = new Vector3(obj.transform.localPosition.x + 48 * obj.transform.localScale.x, obj.transform.localPosition.y, obj.transform.localPosition.z);
        SelectedEffect.gameObject.SetActive(true);
		}
		
	  void PlaySound()
		{
		    Global.OpenCloseSound();
		}
}
