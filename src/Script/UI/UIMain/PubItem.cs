/*
 * ItemParam carries what is needed to place and show an item icon: parent, position, scale, stack
 * count, bag slot or item, type id and an optional message callback. PubItemInit.Creat parents the
 * object under mParent, shows the stack count, and finds the item either in the main character's
 * bag by slot or in mItem. It then requests the type definition, and GetDespCallBack picks the
 * quality colour and starts the icon download. LoadDone sets the texture, stops the spinner and
 * adds the frame effect. On_Click opens the item tip, passes the ItemParam to the callback target,
 * and moves one shared selection effect onto this item.
 */
using AFEngine;
using System.IO.Compression;
using InterMsg;
using UnityEngine;
using System;

public class ItemParam
{
	/// <summary>
	/// int.MaxValue means the item is not in the bag, so Creat falls back to mItem.
	/// </summary>
	public int mPos = int.MaxValue;
	
	public int mTypeID = -1;
	
	/// <summary>
	/// Stack count; only values above zero are shown.
	/// </summary>
	public int mZipNum = 0;
	
	public Vector3 mLocalPos = Vector3.zero;
	
	public Vector3 mLocalScale = Vector3.one;
	
	public Transform mParent;
	
	public InterMsg.InterItem mItem;
	
	/// <summary>
	/// Name of the method that SendMessage calls on CallBackTarget when the item is clicked, with
	/// the ItemParam as its argument.
	/// </summary>
	public string CallBackMethod = string.Empty;
	
	public GameObject CallBackTarget = null;
}

public class PubItemInit : MonoBehaviour
{
	public UILabel Num;
	
	public UILabel UpGradeCount;
	
	public UISprite ItemBG;
	
	public UISprite ItemEffect;
	
	public UITexture ItemTex;
	
	public Transform Loading;
	
	public GameObject SpriteX;
	
	private string EffectColor = string.Empty;

	void Awake ()
	{
		ItemEffect.spriteName = string.Empty;
		// The spinner turns 6 degrees on each call, requested every 0.01 s, until LoadDone cancels
		// it.
		InvokeRepeating ("StartLoading", 0, 0.01f);
	}

	void StartLoading ()
	{
		Loading.Rotate (new Vector3 (0, 0, -6));
	}

	public ItemParam mParam;
	
	public void Creat (object param)
	{
		if (param == null) {
			Debug.Log ("CreatNullItem");
			return;
		}
		ItemParam p = (ItemParam)param;
		mParam = p;
		if (p != null) {
			if (p.mParent != null) {
				//              指定父物体，并且初始化缩放大小，和位置
			
				transform.parent = p.mParent;
				
				transform.localScale = p.mLocalScale;
				transform.localPosition = p.mLocalPos;
				//               确定是否堆叠
			
				
//                不是所有的道具都有这个参数
			if (p.mZipNum > 0) {
					Num.text = p.mZipNum.ToString ();
				}
				
				InterMsg.InterItem item = null;
				//              道具可能存在于背包栏，也可能没有，需要区分对待
			
				if (p.mPos != int.MaxValue) {
					
					// The bag dictionary is locked while it is read, so this read does not overlap
					// with any other code that locks the same object.
					lock (Global.mInterClient.mMainCharacter.mItems) {
						if (Global.mInterClient.mMainCharacter.mItems.ContainsKey (p.mPos)) {
							InterMsg.InterItem tempItem = (InterMsg.InterItem)Global.mInterClient.mMainCharacter.mItems [p.mPos];				
							if (tempItem != null && tempItem != null) {
								item = tempItem;
							}
						}
					}
					
				} else if (p.mItem != null) {					
					item = p.mItem;
				}

				// The upgrade count and the equip marker come only from an item that was found.
				// The icon request that follows uses mTypeID in either case.
				if (item != null) {
					SetByInterItem (item);
				}
				//通过typeid获得对应的名称，进而获得路径，加载icon，同时获得品质颜色，构成一个物品
			
				EquipUtil.GetDesp (p.mTypeID, GetDespCallBack, null);

			} else {
				Debug.Log ("NullParent");
			}
		} else {
			Debug.Log ("NullItemParam");
		}
	}
	
	private void GetDespCallBack (InterMsg.InterItemDef itemDef, System.Object param)
	{
		EffectColor = EquipUtil.GetEffectColor (itemDef.mQuality);
		string itemName = ToolsID2String.tran (itemDef.mIconID);
		string mIconUrl = "data/i" + "/" + itemName + ".png";
		Global.netload.LoadData (mIconUrl, new LoadCallback (LoadDone), null, false);
	}
	
	void LoadDone (System.Object bytes, System.Object param)
	{
		byte[] bs = (byte[])bytes;
 
		// If the download returns null or the bytes do not decode, the spinner keeps running and
		// no icon appears.
		if (bs != null) {
			Texture2D texIcon = Global.byte2texture (bs);
			if (texIcon != null) {
				if (ItemTex != null) {
					ItemTex.mainTexture = texIcon;
					EquipTagAdder.AddTag (ItemTex, mParam.mTypeID);
				}			 
				//               转轮隐藏
				if (Loading != null) {
					CancelInvoke ("StartLoading");
					Loading.gameObject.SetActive (false);
				}
				//物品边框光效
				if (!string.IsNullOrEmpty (EffectColor)) {
					EquipUtil.AddItemEffect (ItemEffect, EffectColor);
				}
				texIcon = null;
			}
			
			bs = null;
		}
	}
	
	///设置强化等级和装备标记的显示 
	void SetByInterItem (InterMsg.InterItem it)
	{
		// An upgrade level of zero or below leaves the label unchanged.
		if (it.mUpgradeCount > 0) {	
			UpGradeCount.text = it.mUpgradeCount.ToString ();
		}
		if (SpriteX != null) {
			EquipUtil.SetSpriteXActive (SpriteX, it);
		}

		
	}
		
	// 点击道具面板中的物品按钮
	public void On_Click ()
	{
		if (mParam != null) {
			if (mParam.mItem != null) {
				// The tip uses the carried item when there is one, and otherwise only the type id.
				ItemTipPanel.Instance.Init (mParam.mItem, 0, string.Empty, true);
			} else {				
				ItemTipPanel.Instance.Init (null, mParam.mTypeID, string.Empty, true);
			}
			if (mParam.CallBackTarget != null) {
				mParam.CallBackTarget.SendMessage (mParam.CallBackMethod, this.mParam, SendMessageOptions.DontRequireReceiver);
			}
		}
		// One selection effect is created on the first click and kept in Global. Each click then
		// moves it under this item's parent, copying this item's scale and position.
		if (Global.SelectItemEffect == null) {
			Global.SelectItemEffect = GameObject.Instantiate (Resources.Load ("ItemPrefab/SelectEffect", typeof(GameObject)) 
		                                                  as GameObject) as GameObject;
		} 
		ItemTipPanel.Instance.mTargetTip = Global.SelectItemEffect;
		Global.SelectItemEffect.gameObject.transform.parent = transform.parent;
		Global.SelectItemEffect.gameObject.transform.localScale = new Vector3 (transform.localScale.x, transform.localScale.y, transform.localScale.z);
		Global.SelectItemEffect.gameObject.transform.localPosition = new Vector3 (transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
		Global.SelectItemEffect.SetActive (true);
	}
	
	public void ClickSound ()
	{
		Global.OpenCloseSound ();
	}
}
