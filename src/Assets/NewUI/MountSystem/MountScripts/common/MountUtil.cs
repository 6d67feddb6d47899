/*
 * Static helpers that read the global client state for the mount UI: loading appearance textures,
 * sending talk events, counting bag items, colouring have/need labels, and checking upgrades,
 * king-guild membership, war state and the equipped mount.
 */
using System;
using System.Collections.Generic;

public class MountUtil
{
	public static UnityEngine.Texture2D LoadMountTexture(int ID)
	{
		// Returns null when there is no texture at "Mount/Appearance/<ID>".
		return UnityEngine.Resources.Load("Mount/Appearance/" + ID, typeof(UnityEngine.Texture2D)) as UnityEngine.Texture2D;
	}

	public static void TalkLua(string eventStr)
	{
		Global.mInterClient.IconTalk("MountSystem", string.Empty, eventStr);
	}

	public static int CountItemNumber(int typeId)
	{
		int num = 0;
		// Holds the item dictionary's lock while enumerating. Only positions 0 to 48 count, and
		// stack sizes are summed, so stacks of 3 and 4 give 7.
		lock (Global.mInterClient.mMainCharacter.mItems)
		{
			global::System.Collections.Generic.Dictionary<object, object>.ValueCollection values = Global.mInterClient.mMainCharacter.mItems.Values;
			using (global::System.Collections.Generic.Dictionary<object, object>.ValueCollection.Enumerator enumerator = values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					InterMsg.InterItem interItem = (InterMsg.InterItem)enumerator.Current;
					if (interItem.mTypeID == typeId && interItem.mPosition >= 0 && interItem.mPosition < 49)
					{
						num += interItem.mZipNum;
					}
				}
			}
		}
		return num;
	}

	public static void ShowItemNum(int haveNumber, int needNumber, UILabel label)
	{
		// For example, have 2 and need 5 gives "[ff0000]2[-]/[ffffff]5[-]".
		string color = (haveNumber < needNumber) ? "ff0000" : "ffffff";
		label.text = string.Concat(new object[]
		{
			"[",
			color,
			"]",
			haveNumber,
			"[-]/[ffffff]",
			needNumber,
			"[-]"
		});
	}

	public static bool CanGradeup(InterMsg.MountShopInfo info)
	{
		// Returns true at the first good that is not yet activated, has need type 1, and has
		// mParam1 at or below the current mount level.
		foreach (InterMsg.MountShopGood current in info.goodList)
		{
			if (!Global.mInterClient.mMainCharacter.IsMountActivated(current.mMountDefID))
			{
				if (current.mNeedType == 1)
				{
					InterMsg.MountSystem mMountSystem = Global.mInterClient.mMainCharacter.mMountSystem;
					if (mMountSystem.mLevel >= current.mParam1)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public static bool IsMainCharacterInKingGuild()
	{
		string mGuildName = ((InterMsg.InterGhost)Global.mInterClient.mMainCharacter).mGuildName;
		string mKingGuild = Global.mInterClient.mKingGuild;
		// A null or empty guild name never matches, even when mKingGuild is also empty.
		return !string.IsNullOrEmpty(mGuildName) && mGuildName.Equals(mKingGuild);
	}

	public static bool IsInKingWar()
	{
		return Global.mInterClient.mWarState == 1;
	}

	public static bool IsEquipingMount(int mountDefID)
	{
		return Global.mInterClient.mMainCharacter.mMountSystem.mActivatedMount == mountDefID;
	}
}
