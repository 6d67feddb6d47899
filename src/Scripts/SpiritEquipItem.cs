/*
 * Drives one equipment slot in the spirit panel. The owner switches its state with NoEquip,
 * LoadingImage or ShowEquipImage, and supplies data with SetQuality and SetInterItem. Each frame,
 * Update animates the selection sprite and loading circle, refreshes the quality effect and item
 * markers, and fits the image. A click goes to the Spirit component on spiritPanel, along with
 * this slot's identifier.
 */
using UnityEngine;
using System.Collections.Generic;
using InterMsg;

public class SpiritEquipItem : MonoBehaviour
{
		public  UITexture equipImage;              // 灵气装备贴图
		public UISprite particleSelected;           // 粒子选中效果图片
		public int equipIdentifier = 0;            // 装备的标识符
		public GameObject spiritPanel = null;     // Spirit脚本挂载的GameObject

		public GameObject loadCircle;              // 读取条
		public GameObject empty;                  // 空心
		private float mTime = 0f;                 // 時間
		private float loadingTime = 0f;           // 读取时间
		public UITexture uiTexture;                      // 正常背景贴图
		
		/// <summary>
		/// Start gives every non-null sprite in this list the Global.ItemAtlas atlas.
		/// </summary>
		public List<UISprite> mItemSprite = new List<UISprite> (); // 物品Sprite
		
		public  UILabel upGradeCount;             // 强化号
		public  GameObject spriteX;               // 灵异灵宝的X号
		
		/// <summary>
		/// Stored by SetInterItem and read every frame by EquipUtil and EquipTagAdder, so a new
		/// item shows without further calls.
		/// </summary>
		private InterItem it = null;             // 装备的物品数据
		
		private int ShinePicState = 1;
		public  UISprite ItemEffect;   
		/// <summary>
		/// Empty means no quality effect; SetQuality fills it and NoEquip clears it.
		/// </summary>
		private string EffectColor = string.Empty;
		
		void Start ()
		{
				ItemEffect.gameObject.SetActive (false);
				foreach (UISprite mItem in mItemSprite) {
						if (mItem != null) {
								mItem.atlas = Global.ItemAtlas;
						}
				}
				
				UIEventListener.Get (this.gameObject).onClick = OnEquipClick; 
				
				if (uiTexture != null) {
					Texture texture = Resources.Load ("CommonTex/wupingk", typeof(Texture)) as Texture;
					uiTexture.mainTexture = texture;
				}
		}
		
		void Update ()
		{
				// 装备时改变选中效果
				if (particleSelected.gameObject.activeSelf) {
						// Dividing by timeScale cancels game speed, so the frame (names 0001 to
						// 0004) steps every 0.2 real seconds, a 0.8 second loop.
						mTime += Time.deltaTime / Time.timeScale;
						if (mTime >= 0.2f) {
								mTime = 0.0f;
								++ShinePicState;
								if (ShinePicState > 4) {
										ShinePicState = 1;
								}
			
								if (particleSelected != null) {
										particleSelected.spriteName = "000" + ShinePicState;
								}
						}
				}
		
				// 加载条旋转，达成读条效果
				if (loadCircle.activeSelf == true) {
						loadingTime += Time.deltaTime;
						// The timer resets to 0 instead of subtracting, so at most one 8 degree
						// step happens per frame; at 60 frames per second that is about 480
						// degrees a second.
						if (loadingTime >= 0.01f) {
								loadingTime = 0;
				
								loadCircle.transform.Rotate (new Vector3 (0f, 0f, -8f)); // 绕z轴旋转
						}		 
				}
				// 设置品质特效
				StartItemEffect ();
				EquipUtil.SetSpriteXActive (spriteX, it);      // 修正栏位上装备时，灵灵宝宝上是否显示X字

                EquipTagAdder.AddTag(equipImage, it);
				
				// 纹理大小与材质大小相匹配
				if (equipImage != null && equipImage.material != null) {
						equipImage.MakePixelPerfect ();
				}
		}
		
		private void OnClickTest (GameObject obj)
		{
				Debug.Log ("click test");
		}
		
		// 显示的图片为空
		public void NoEquip ()
		{
				EffectColor = string.Empty;
				loadCircle.SetActive (false);
				equipImage.gameObject.SetActive (false);
				empty.SetActive (true);
		}
		
		// 先读条，然后显示图片
		public void LoadingImage ()
		{
				loadCircle.SetActive (true);
				equipImage.gameObject.SetActive (false);
				empty.SetActive (false);
		}
		
		// 装备穿戴到宠物或人身上时传入的Item
		public void SetInterItem (InterItem it)
		{
				this.it = it;
		}
		
		/// <summary>
		/// 设置特效颜色
		/// </summary>
		/// <param name="quality">物品质量</param>
		public void SetQuality (int quality)
	 {
				EffectColor = EquipUtil.GetEffectColor (quality);
				// StartItemEffect needs both this atlas and a non-empty color before it shows
				// anything.
				ItemEffect.atlas = Global.uiMsgReceive.Res_ItemEffect;
		}
		
		// 显示图片
		public void ShowEquipImage (Material mat, Texture2D tex, int upgradecount = -1)
		{
				equipImage.material = mat;
				equipImage.mainTexture = tex;
				loadCircle.SetActive (false);
				equipImage.gameObject.SetActive (true);
				empty.SetActive (false);
				
				// 强化大于0才显示
				if (upgradecount > 0) {
						upGradeCount.text = "+" + upgradecount;
				} else {
						upGradeCount.text = string.Empty;
				}
		}
		
		// 打开下一个装备的选中效果
		public void OpenParticleSelected ()
		{
		}
		
		// 关闭自己的选中效果
		public void CloseParticleSelected ()
		{
		}
		
		// 装备点击
		void OnEquipClick (GameObject obj)
		{
				// Relies on spiritPanel being set and carrying a Spirit component.
				spiritPanel.GetComponent<Spirit> ().OnEquipItemClick (equipIdentifier, this.gameObject);
		}
		
		void StartItemEffect ()
		{
				// Shows the effect only when it has an atlas and a color; the next check hides it
				// once either is missing.
				if (ItemEffect != null && ItemEffect.atlas != null && EffectColor != string.Empty) {
						EquipUtil.AddItemEffect (ItemEffect, EffectColor);
						if (!ItemEffect.gameObject.activeSelf) {
								ItemEffect.gameObject.SetActive (true);
						}
						if (ItemEffect.color.a < 98 || ItemEffect.color.a > 102) {
								ItemEffect.color = Color.white;
						}
				}
				if (ItemEffect.atlas == null || EffectColor == string.Empty) {
						
						if (ItemEffect != null && ItemEffect.gameObject.activeSelf) {
								ItemEffect.gameObject.SetActive (false);
						}
				}
		}
}
