/*
 * Static helpers for showing equipment in the UI. They classify item type IDs, read item
 * positions, check level and rebirth requirements, look up gem info for the player or a ghost seen
 * on the map, and set up sprites for tags, quality effects and new-item marks. Description lookups
 * go through the static helper field. SetEquipTag falls back to that helper asynchronously when a
 * definition is not already cached in mItemDesp2. Effect animations share one static frame
 * counter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using InterMsg;

public class EquipUtil
{
	/// <summary>
	/// Must be assigned before any GetDesp call, since it is dereferenced without a null check.
	/// </summary>
	public static EquipUtilHelper helper = null;

	/// <summary>
	/// Shared start-frame counter that GetFrame cycles through 1, 2, 3, 0.
	/// </summary>
	private static int frame = 0;

	/// <summary>
	/// A type ID of 0 returns at once, and the callback is never invoked.
	/// </summary>
	public static void GetDesp(int typeID, EquipUtilHelper.GetDespCallBack callback, object param = null)
	{
		if (typeID == 0)
			return;

		helper.HelpGetDesp(typeID, callback, param);
	}

	public static void GetDesp(string name, EquipUtilHelper.GetDespCallBack callback, object param)
	{
		helper.HelpGetDesp(name, callback, param);
	}

	public static bool CheckHasStone(InterItem it)
	{

		return false;
	}

	/// <summary>
	/// A positive position or a target of -2 yields an empty EquipGemInfo. A target of -1 or the
	/// main character's ID uses the main character's job; any other target takes its job from a
	/// ghost already seen on the map.
	/// </summary>
	public static EquipGemInfo GetEquipGemInfo(int position, int targetID)
	{
		if (targetID == -2 || position > 0)
		{
			return new EquipGemInfo();
		}
		int pro = -1;
		if (targetID == Global.mInterClient.mMainCharacter.mID || targetID == -1)
		{
			pro = Global.mInterClient.mMainCharacter.mJob;
		}
		else if (null != Global.mInterClient && null != Global.mInterClient.mMap && Global.mInterClient.mMap.mMiniGhosts.ContainsKey((uint)targetID))
		{
			pro = Global.mInterClient.mMap.mMiniGhosts[(uint)targetID].mGhostJob;
		}

		//如果还是等于-1，说明该目标既不是自己，也没有看到过
		if (pro == -1)
		{
			return new EquipGemInfo();
		}
		// The key packs job and slot together; for example, job 2 at position -5 gives 2*100 + 5 =
		// 205.
		int key = pro * 100 + position * -1;
		return GetEquipGemInfo(key, targetID, true);
	}

	/// <summary>
	/// Builds the same key as the two-argument overload, but always for the main character.
	/// </summary>
	public static EquipGemInfo GetEquipGemInfo(int position)
	{
		int pro = Global.mInterClient.mMainCharacter.mJob;
		int key = pro * 100 + position * -1;
		return GetEquipGemInfo(key, -1, true);
	}

	/// <summary>
	/// Reads from the main character's gem dictionary when targetID is -1 or its own ID, otherwise
	/// from the ghost's dictionary under a lock on mMiniGhosts. A missing entry returns a new empty
	/// EquipGemInfo rather than null.
	/// </summary>
	private static EquipGemInfo GetEquipGemInfo(int pos, int targetID, bool isPrivate)
	{
		if (targetID == Global.mInterClient.mMainCharacter.mID || targetID == -1)
		{
			if (Global.mInterClient.mMainCharacter.mEquipGemInfoDic.ContainsKey(pos))
			{
				return Global.mInterClient.mMainCharacter.mEquipGemInfoDic[pos];
			}

		}
		else
		{
			lock (Global.mInterClient.mMap.mMiniGhosts)
			{
				uint id = (uint)targetID;
				if (Global.mInterClient.mMap.mMiniGhosts.ContainsKey(id))
				{
					InterGhost gh = Global.mInterClient.mMap.mMiniGhosts[id];
					if (gh.mEquipGemInfoDic.ContainsKey(pos))
					{
						return gh.mEquipGemInfoDic[pos];
					}
				}
			}
		}
		return new EquipGemInfo();
	}



	/// <summary>
	/// 判断是不是英雄装备
	/// </summary>
	public static bool IsHeroEquip(int typeID)
	{
		if (InterItemDef.IsEquipment(typeID)
			 && !InterItemDef.IsMagicEquipment(typeID)
			 && !InterItemDef.IsGemStone(typeID)
			 && !InterItemDef.IsYuanShenEquip(typeID))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gem-capable items are hero equipment, excluding medals and wings.
	/// </summary>
	public static bool IsCanGemEquip(int typeID)
	{
		if (IsHeroEquip(typeID)
			&& !InterItemDef.IsMedalItems(typeID)
			&& !InterItemDef.IsWingEquip(typeID))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 判断物品是不是处于穿戴状态
	/// </summary>
	public static bool IsItemEquiping(InterItem it)
	{
		return IsItemEquiping(it.mPosition);
	}
	/// <summary>
	/// 判断物品是不是处于穿戴状态
	/// </summary>
	public static bool IsItemEquiping(int position)
	{
		// Negative positions are equipped slots, which is why gem keys negate the position.
		return position < 0;
	}
	/// <summary>
	/// 判断物品是不是处于背包状态
	/// </summary>
	public static bool IsItemInBag(InterItem it)
	{
		return IsItemInBag(it.mPosition);
	}
	/// <summary>
	/// 判断物品是不是处于背包状态
	/// </summary>
	public static bool IsItemInBag(int position)
	{
		// Bag slots run from 0 through 48; positions of 49 and above count as neither bagged nor
		// equipped.
		return position >= 0 && position < 49;
	}


	/// <summary>
	/// A higher rebirth level passes whatever the level, while an equal rebirth level also needs
	/// level &gt;= required. For example, rebirth 1 at level 10 meets a rebirth 0, level 80 item,
	/// but not a rebirth 1, level 20 item.
	/// </summary>
	public static bool IsEnoughLevelToEquip(InterItemDef itemDef)
	{
		int level = Global.mInterClient.mMainCharacter.mLevel;
		int reborn = Global.mInterClient.mMainCharacter.mRebornLevel;
		int reqLevel = itemDef.mNeedParam;
		int reqReborn = itemDef.mNeedParam2;

		if (reborn > reqReborn)
		{
			return true;
		}
		else if (reborn == reqReborn && level >= reqLevel)
		{
			return true;
		}
		return false;
	}

	public static void SetSpriteXActive(GameObject go, InterItem item)
	{
		if (go == null)
		{
			return;
		}
		// The sprite is hidden first, so a null item or a non-matching type leaves it hidden. For
		// the listed types it is shown only when mDuration is zero or less.
		go.SetActive(false);
		if (item == null)
		{
			return;
		}
		if (InterItemDef.IsGemStone(item.mTypeID)
			|| InterItemDef.IsEquipment(item.mTypeID)
			|| InterItemDef.IsWingEquip(item.mTypeID)
			|| InterItemDef.Isshenqi(item.mTypeID))
		{
			go.SetActive(item.mDuration <= 0);
		}
	}

	public static void SetEquipTag(UISprite sprite, InterItem item)
	{
		if (sprite == null)
		{
			return;
		}

		if (item == null)
		{
			sprite.gameObject.SetActive(false);
		}
		else
		{

			int id = item.mTypeID;
			if (Global.mInterClient.mItemDesp2.ContainsKey(id))
			{
				InterItemDef itemDef = Global.mInterClient.mItemDesp2[id];
				SetEquipTag(sprite, itemDef);
			}
			else
			{
				// When the definition is not cached, the tag is applied later through
				// AuToSetSpriteTag, with the sprite passed as param.
				GetDesp(item.mTypeID, AuToSetSpriteTag, sprite);
			}

		}
	}

	private static void AuToSetSpriteTag(InterItemDef itemDef, object param)
	{
		UISprite sprite = (UISprite)param;
		SetEquipTag(sprite, itemDef);
	}

	public static void SetEquipTag(UISprite sprite, InterItemDef itemDef)
	{
		if (sprite == null)
		{
			return;
		}

		if (itemDef == null)
		{

			sprite.gameObject.SetActive(false);
		}
		else
		{
			string tag = string.Empty;
			// mTeXiao values 1 to 6 become "1jie" through "6jie"; for example, 3 gives "3jie". Any
			// value not listed hides the sprite.
			switch (itemDef.mTeXiao)
			{
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
					tag = itemDef.mTeXiao + "jie";
					break;
				case 10:
					tag = "yuanshen";
					break;
				case 100:
					tag = "zuoqi";
					break;
				case 1000:
					tag = "jipin";
					break;
				case 1003:
					tag = "3tian";
					break;
				case 1007:
					tag = "7tian";
					break;
				case 1030:
					tag = "30tian";
					break;
				default:
					sprite.gameObject.SetActive(false);
					return;
			}
			sprite.spriteName = tag;
			sprite.gameObject.SetActive(true);
			sprite.MakePixelPerfect();
		}
	}

	public static void AddItemEffect(UISprite ItemEffect, int quality)
	{
		// A quality with no color, or whose display flag is off, gives an empty string, and that
		// removes the effect.
		AddItemEffect(ItemEffect, GetEffectColor(quality));
	}
	public static void AddItemEffect(UISprite ItemEffect, string EffectColor)
	{
		if (ItemEffect == null)
		{
			return;
		}
		// An empty color removes any TipsEffectUV animation and hides the sprite.
		if (EffectColor == null || EffectColor.Equals(string.Empty))
		{

			TipsEffectUV UV = ItemEffect.GetComponent<TipsEffectUV>();
			if (UV != null)
			{
				GameObject.Destroy(UV);
			}
			ItemEffect.gameObject.SetActive(false);
			return;
		}
		if (!ItemEffect.gameObject.activeSelf)
			ItemEffect.gameObject.SetActive(true);
		if (ItemEffect.atlas == null)
			ItemEffect.atlas = Global.uiMsgReceive.Res_ItemEffect;
		ItemEffect.SetDimensions(96, 96);
		// The component is created only once. Later calls change only mHead and mSpeed, so the
		// first sprite name and start frame stay as set. The first frame is the color plus "0",
		// for example "Blue0", with 4 frames.
		TipsEffectUV effCom = ItemEffect.GetComponent<TipsEffectUV>();
		if (effCom == null)
		{
			ItemEffect.spriteName = EffectColor + "0";
			effCom = ItemEffect.gameObject.AddComponent<TipsEffectUV>();
			effCom.mEffectSprites = new List<UISprite>();
			effCom.mEffectSprites.Add(ItemEffect);
			effCom.mCount = 4;
			effCom.mEffectFrame = GetFrame();

		}
		effCom.mHead = EffectColor;
		effCom.mSpeed = 0.15f;

	}

	/// <summary>
	/// Qualities 1 to 5 map to a prefix only while that color's DisplayMap flag is on; any other
	/// value returns an empty string.
	/// </summary>
	public static string GetEffectColor(int quality)
	{
		string EffectColor = string.Empty;
		switch (quality)
		{
			case 1:
				if (DisplayMap.mBlueEffectFlag)
					EffectColor = "Blue";
				break;
			case 2:
				if (DisplayMap.mPurpleEffectFlag)
					EffectColor = "Purple";
				break;
			case 3:
				if (DisplayMap.mGoldenEffectFlag)
					EffectColor = "Yellow";
				break;
			case 4:
				if (DisplayMap.mOrangeEffectFlag)
					EffectColor = "Orange";
				break;
			case 5:
				if (DisplayMap.mRedEffectFlag)
					EffectColor = "Red";
				break;
		}
		return EffectColor;
	}

	/// <summary>
	/// Follows the same quality and flag rules as GetEffectColor, with white as the fallback.
	/// </summary>
	public static Color GetEffectLabelColor(int quality)
	{
		Color color = Color.white;
		switch ((int)quality)
		{
			case 1:
				if (DisplayMap.mBlueEffectFlag)
					color = new Color(0, 177.0f / 255.0f, 1);
				break;
			case 2:
				if (DisplayMap.mPurpleEffectFlag)
					color = new Color(241.0f / 255.0f, 0, 1);
				break;
			case 3:
				if (DisplayMap.mGoldenEffectFlag)
					color = new Color(1, 250.0f / 255.0f, 0);
				break;
			case 4:
				if (DisplayMap.mOrangeEffectFlag)
					color = new Color(1, 132.0f / 255.0f, 0);
				break;
			case 5:
				if (DisplayMap.mRedEffectFlag)
					color = new Color(1, 0, 0);
				break;
		}
		return color;
	}

	/// <summary>
	/// Returns 1, 2, 3, 0, 1, and so on, so that consecutive effects start on staggered frames.
	/// </summary>
	private static int GetFrame()
	{
		frame++;
		frame = frame > 3 ? 0 : frame;
		return frame;
	}

    /// <summary>
    /// 显示新获得物品的标识
    /// </summary>
    public static void SetEquipNewTip(UISprite sprite, InterItem item)
    {
        if (sprite == null)
        {
            return;
        }

        // The "newget" mark shows only for a non-null item flagged as newly obtained.
        if (item == null || !item.mIsNewGet)
        {
            sprite.gameObject.SetActive(false);
        }
        else
        {
                if (item.mIsNewGet)
                {
                    sprite.spriteName = "newget";
                    sprite.MakePixelPerfect();
                    sprite.gameObject.SetActive(true);
                }
        }
    }

}
