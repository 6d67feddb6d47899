/*
 * Decides which items may be broken down and sends the request. CheckCanBreakDown rejects null
 * items, equipped items, non-hero equipment and several special item kinds. BreakDown turns a list
 * of items in one bag area into a string of '0' and '1' flags, one per slot, prefixed with the
 * area number, and sends it through IconTalk. Positions are grouped into areas of 1000; area 1
 * holds 100 slots and the others 50.
 */
using System.Collections.Generic;
using System.Text;
using InterMsg;

public class EquipBreakDowner
{
	public static bool CheckCanBreakDown(InterItem item)
	{
		if (item == null || EquipUtil.IsItemEquiping(item))
		{
			return false;
		}
		int typeID = item.mTypeID;
		return EquipUtil.IsHeroEquip(typeID)
			&& !InterItemDef.IsMedalItems(typeID)
			&& !InterItemDef.IsWingEquip(typeID)
			&& !InterItemDef.IsfashionCloth(typeID)
			&& !InterItemDef.IsfashionWeapon(typeID)
			&& !InterItemDef.IsFaBao(typeID)
			&& !InterItemDef.IsMountEquip(typeID)
			&& !InterItemDef.Isshenqi(typeID);
	}

	public void BreakDown(InterItem item)
	{
		if (item == null)
		{
			return;
		}
		// A single item takes its area and slot count from its own position.
		int bigPosition = BigPositionOf(item.mPosition);
		BreakDown(bigPosition, CapacityOf(bigPosition), new List<InterItem> { item });
	}

	public void BreakDown(int bigPosition, int allCount, List<InterItem> items)
	{
		if (items == null || allCount <= 0)
		{
			return;
		}
		int basePosition = BasePositionOf(bigPosition);
		// Starts with every slot unflagged; for example, allCount 5 gives "00000".
		char[] flags = new string('0', allCount).ToCharArray();
		bool any = false;
		foreach (InterItem item in items)
		{
			// For example, area 1 has base 1000, so an item at 1003 sets slot 3 and the message
			// becomes "1_00010".
			int slot = item.mPosition - basePosition;
			// Items that are not allowed, or whose slot falls outside 0 to allCount-1, are skipped
			// without notice.
			if (CheckCanBreakDown(item) && slot >= 0 && slot < allCount)
			{
				flags[slot] = '1';
				any = true;
			}
		}
		// When nothing was flagged, an alert is shown and no request is sent.
		if (!any)
		{
			Global.Alert("没有可以分解的装备");
			return;
		}
		StringBuilder msg = new StringBuilder();
		msg.Append(bigPosition).Append('_').Append(new string(flags));
		Global.mInterClient.IconTalk("equipbreakdown", string.Empty, msg.ToString());
	}

	private static int BigPositionOf(int position)
	{
		// Every position of 3000 and above maps to area 3.
		if (position >= 3000)
		{
			return 3;
		}
		if (position >= 2000)
		{
			return 2;
		}
		if (position >= 1000)
		{
			return 1;
		}
		return 0;
	}

	private static int BasePositionOf(int bigPosition)
	{
		return bigPosition * 1000;
	}

	private static int CapacityOf(int bigPosition)
	{
		return bigPosition == 1 ? 100 : 50;
	}
}
