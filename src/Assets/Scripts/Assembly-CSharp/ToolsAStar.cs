/*
 * Finds a walking path on a grid with A*. A true cell in the bool table is blocked, and cells
 * holding a mini-map NPC are avoided as well. A caller sets the grid and endpoints with TheInit,
 * calls findPath, then calls DestroyTheEnd to unlink the nodes and empty the lists, because
 * findPath appends to openList without clearing it. findPath runs search2 toward the target; when
 * that fails or the target is an NPC cell, it retries toward each free neighbouring cell. NPC
 * cells come from a static list that SetupMapNpcLocations fills and that every instance shares.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToolsAStar
{
	private bool[,] table;

	private Vector2 startPos;

	private Vector2 endPos;

	private List<Check> openList = new List<Check>();

	private List<Check> closeList = new List<Check>();

	private int mapX;

	private int mapY;

	/// <summary>
	/// Eight neighbour offsets, diagonals first; nodes are expanded in this order.
	/// </summary>
	private int[,] dir = new int[8, 2]
	{
		{ 1, 1 },
		{ -1, 1 },
		{ 1, -1 },
		{ -1, -1 },
		{ 1, 0 },
		{ 0, 1 },
		{ -1, 0 },
		{ 0, -1 }
	};

	/// <summary>
	/// rate is search2's cost for every step and searchPath's cost for straight steps; rate2 is
	/// searchPath's diagonal cost; the next two weigh search2's heuristic.
	/// </summary>
	private int rate = 8;

	private int rate2 = 10;

	private int _straightCost = 10;

	private int _diagCost = 14;

	/// <summary>
	/// search2's nodes keyed by makeID, so a cell reached again updates its node instead of adding
	/// a second one.
	/// </summary>
	private Dictionary<int, Check> maps = new Dictionary<int, Check>();

	public void TheInit(bool[,] t, int w, int h, Vector2 sp, Vector2 ep)
	{
		table = t;
		startPos = sp;
		endPos = ep;
		mapX = w;
		mapY = h;
	}

	/// <summary>
	/// Clears the Father link on every node so the parent chains are dropped, then resets the grid
	/// and endpoints.
	/// </summary>
	public void DestroyTheEnd()
	{
		foreach (Check openCheck in openList)
		{
			openCheck.Father = null;
		}
		openList.Clear();
		if (closeList != null)
		{
			foreach (Check closeCheck in closeList)
			{
				closeCheck.Father = null;
			}
		}
		if (closeList != null)
		{
			foreach (Check value in maps.Values)
			{
				value.Father = null;
			}
		}
		closeList.Clear();
		table = null;
		startPos = new Vector2(0f, 0f);
		endPos = new Vector2(0f, 0f);
		maps.Clear();
	}

	/// <summary>
	/// Follows Father links from the goal node back to the start, so the list runs goal first and
	/// includes both ends.
	/// </summary>
	private List<Vector2> getAllPath(Check node)
	{
		List<Vector2> list = new List<Vector2>();
		Check check = node;
		list.Add(new Vector2(check.x, check.y));
		for (; check.Father != null; check = check.Father)
		{
			list.Add(new Vector2(check.Father.x, check.Father.y));
		}
		return list;
	}

	private static List<Vector2> currentMapNPCLocations = new List<Vector2>();

	/// <summary>
	/// Copies NPC positions under a lock on the map's list; searches read only this copy, so NPC
	/// changes take effect only after the next call.
	/// </summary>
	public static void SetupMapNpcLocations()
	{
		currentMapNPCLocations.Clear();
		lock (Global.mInterClient.mMap.mMiniNpc)
		{
			int num = Global.mInterClient.mMap.mMiniNpc.Count;
			for (int i = 0; i < num; i++)
			{
				InterMsg.InterMapMiniNpc interMapMiniNpc = Global.mInterClient.mMap.mMiniNpc[i];
				currentMapNPCLocations.Add(new Vector2((float)interMapMiniNpc.mX, (float)interMapMiniNpc.mY));
			}
		}
	}

	public List<Vector2> findPath()
	{
		if (table == null)
		{
			return null;
		}
		// Seeds the start node into openList; search2 takes nodes from there.
		Check check = new Check();
		check.x = (int)startPos.x;
		check.y = (int)startPos.y;
		openList.Add(check);
		closeList.Clear();
		bool flag = false;
		// A target on an NPC cell skips the direct search, since search2 never enters NPC cells.
		for (int i = 0; i < currentMapNPCLocations.Count; i++)
		{
			int num = (int)currentMapNPCLocations[i].x;
			int num2 = (int)currentMapNPCLocations[i].y;
			if ((int)endPos.x == num && (int)endPos.y == num2)
			{
				flag = true;
				break;
			}
		}
		List<Vector2> list = null;
		if (!flag)
		{
			list = search2(startPos, endPos);
		}
		if (list != null)
		{
			// search2 returns goal first; reversing gives start-to-goal order.
			list.Reverse();
		}
		else
		{
			bool flag2 = false;
			// Fallback: tries the eight neighbours of the target, from x-1 upward and y-1 upward
			// within each column. It skips cells off the logic map, outside the table, blocked, or
			// holding an NPC, and the first path found ends the loop. Example: target (10,10)
			// tries (9,9), (9,10), (9,11), (10,9) and so on.
			for (int j = -1; j <= 1; j++)
			{
				for (int k = -1; k <= 1; k++)
				{
					if ((j == 0 && k == 0) || (int)endPos.x + j < 0 || (int)endPos.x + j >= DisplayMap.mLogicWidth || (int)endPos.y + k < 0 || (int)endPos.y + k >= DisplayMap.mLogicHeight)
					{
						continue;
					}
					bool flag3 = false;
					for (int l = 0; l < currentMapNPCLocations.Count; l++)
					{
						int num3 = (int)currentMapNPCLocations[l].x;
						int num4 = (int)currentMapNPCLocations[l].y;
						if ((int)endPos.x + j == num3 && (int)endPos.y + k == num4)
						{
							flag3 = true;
							break;
						}
					}
					if ((int)endPos.x + j >= table.GetLength(0) || (int)endPos.y + k >= table.GetLength(1) || table[(int)endPos.x + j, (int)endPos.y + k] || flag3)
					{
						continue;
					}
					Vector2 vector = new Vector2(endPos.x + (float)j, endPos.y + (float)k);
					// A failed search leaves openList empty, so the start node is seeded again
					// before each retry.
					check.x = (int)startPos.x;
					check.y = (int)startPos.y;
					openList.Add(check);
					closeList.Clear();
					list = search2(startPos, vector);
					if (list != null)
					{
						list.Reverse();
						flag2 = true;
						break;
					}
				}
				if (flag2)
				{
					break;
				}
			}
		}
		return list;
	}

	private List<Vector2> buildRec(int itemIndex)
	{
		List<Vector2> list = new List<Vector2>();
		Check check = openList[itemIndex];
		list.Add(new Vector2(check.x, check.y));
		for (; check.Father != null; check = check.Father)
		{
			list.Add(new Vector2(check.Father.x, check.Father.y));
		}
		return list;
	}

	/// <summary>
	/// Flattens a cell to one int, x + y*limit; search2 passes 4000, so (5,3) gives 12005.
	/// </summary>
	private int makeID(int x, int y, int limit)
	{
		return x + y * limit;
	}

	/// <summary>
	/// Linear scan for the lowest F that keeps the earliest entry on ties. The chosen node is
	/// swapped with the last entry and removed, so openList order is not kept. openList must not be
	/// empty.
	/// </summary>
	private Check getMiniNode()
	{
		int num = 1;
		List<Check> list = openList;
		int count = list.Count;
		int num2 = num - 1;
		int num3 = list[0].F;
		Check check = null;
		for (num = 1; num < count; num++)
		{
			check = list[num];
			if (check.F < num3)
			{
				num3 = check.F;
				num2 = num;
			}
		}
		check = list[num2];
		list[num2] = list[list.Count - 1];
		list.RemoveAt(list.Count - 1);
		return check;
	}

	/// <summary>
	/// Returns null when either endpoint is off the grid or openList runs out; otherwise returns
	/// the goal-first path.
	/// </summary>
	private List<Vector2> search2(Vector2 startPos, Vector2 endPos)
	{
		if (startPos.x < 0f || startPos.x >= (float)mapX || startPos.y < 0f || startPos.y >= (float)mapY)
		{
			return null;
		}
		if (endPos.x < 0f || endPos.x >= (float)mapX || endPos.y < 0f || endPos.y >= (float)mapY)
		{
			return null;
		}
		Check miniNode = null;
		int num = 4000;
		maps.Clear();
		int num2 = makeID((int)endPos.x, (int)endPos.y, num);
		Check check = null;
		while (openList.Count > 0)
		{
			miniNode = getMiniNode();
			if (miniNode.id == num2)
			{
				return getAllPath(miniNode);
			}
			for (int i = 0; i < dir.GetLength(0); i++)
			{
				int num4 = miniNode.x + dir[i, 0];
				int num5 = miniNode.y + dir[i, 1];
				if (num4 < 0 || num4 >= mapX || num5 < 0 || num5 >= mapY)
				{
					continue;
				}
				bool flag2 = false;
				for (int j = 0; j < currentMapNPCLocations.Count; j++)
				{
					int num6 = (int)currentMapNPCLocations[j].x;
					int num7 = (int)currentMapNPCLocations[j].y;
					if (num4 == num6 && num5 == num7)
					{
						flag2 = true;
						break;
					}
				}
				// A blocked cell is accepted only when it is the target itself; NPC cells never
				// are.
				if (!flag2 && (table == null || !table[num4, num5] || (num4 == endPos.x && num5 == endPos.y)))
				{
					int num8 = makeID(num4, num5, num);
					if (!maps.ContainsKey(num8))
					{
						// Every step, straight or diagonal, adds rate to G; H is an octile
						// estimate. Example: cell (3,1) toward (7,4) has dx 4 and dy 3, so H =
						// 14*3 + 10*(7-6) = 52.
						int num9 = miniNode.G + rate;
						int num11 = Mathf.Abs(num4 - (int)endPos.x);
						int num12 = Mathf.Abs(num5 - (int)endPos.y);
						int num13 = Mathf.Min(num11, num12);
						int num14 = num11 + num12;
						int h = _diagCost * num13 + _straightCost * (num14 - 2 * num13);
						int f = num9 + h;
						check = setBox(num4, num5, num9, h, f, miniNode);
						check.id = num8;
						openList.Add(check);
						maps.Add(num8, check);
					}
					else
					{
						// A cell seen before keeps its node but is re-parented when this route
						// gives it a lower G.
						check = maps[num8];
						int num16 = miniNode.G + rate;
						if (num16 < check.G)
						{
							check.Father = miniNode;
							check.G = num16;
							check.F = num16 + check.H;
						}
					}
				}
			}
			closeList.Add(miniNode);
		}
		return null;
	}

	private object searchPath(Vector2 startPos, Vector2 endPos)
	{
		if (startPos.x < 0f || startPos.y < 0f || endPos.x < 0f || endPos.y < 0f)
		{
			return null;
		}
		// Alternative search that indexes table as [y, x]. It clears the blocked flags on the
		// start and end cells for its duration and restores them on every return.
		bool flag = table[(int)startPos.y, (int)startPos.x];
		bool flag2 = table[(int)endPos.y, (int)endPos.x];
		table[(int)startPos.y, (int)startPos.x] = false;
		table[(int)endPos.y, (int)endPos.x] = false;
		// Returns as soon as any open node sits on the target. After more than 500 expanded nodes,
		// it returns the path to the current lowest-F node instead.
		while (openList.Count > 0)
		{
			Check check = openList[0];
			int num = 0;
			for (int i = 0; i < openList.Count; i++)
			{
				if (openList[i].F < check.F)
				{
					check = openList[i];
					num = i;
				}
				if (openList[i].x == endPos.x && openList[i].y == endPos.y)
				{
					table[(int)startPos.y, (int)startPos.x] = flag;
					table[(int)endPos.y, (int)endPos.x] = flag2;
					return buildRec(i);
				}
			}
			closeList.Add(check);
			if (closeList.Count > 500)
			{
				table[(int)startPos.y, (int)startPos.x] = flag;
				table[(int)endPos.y, (int)endPos.x] = flag2;
				return buildRec(num);
			}
			openList.RemoveAt(num);
			for (int j = 0; j < dir.GetLength(0); j++)
			{
				int num2 = check.x + dir[j, 0];
				int num3 = check.y + dir[j, 1];
				bool flag3 = false;
				if (num2 < 0 || num2 >= mapX || num3 < 0 || num3 >= mapY)
				{
					continue;
				}
				for (int k = 0; k < closeList.Count; k++)
				{
					if (num2 == closeList[k].x && num3 == closeList[k].y)
					{
						flag3 = true;
					}
				}
				if (table[num3, num2] || flag3)
				{
					continue;
				}
				int g;
				// Diagonal steps cost rate2 and straight steps rate; H is the Manhattan distance
				// times rate.
				if (Mathf.Abs(dir[j, 0]) == 1 && Mathf.Abs(dir[j, 1]) == 1)
				{
					g = check.G + rate2;
				}
				else
				{
					g = check.G + rate;
				}
				int h = (Mathf.Abs((int)endPos.x - num2) + Mathf.Abs((int)endPos.y - num3)) * rate;
				int f = g + h;
				Check check2 = setBox(num2, num3, g, h, f, check);
				bool flag4 = false;
				int index = 0;
				for (int l = 0; l < openList.Count; l++)
				{
					if (openList[l].x == check2.x && openList[l].y == check2.y)
					{
						flag4 = true;
						index = l;
					}
				}
				if (!flag4)
				{
					openList.Add(check2);
				}
				// An already-open neighbour gets new costs and parent when its G is lower than the
				// current node's G.
				if (flag4 && openList[index].G < check.G)
				{
					openList[index].G = check.G + rate;
					openList[index].H = rate * (Mathf.Abs((int)endPos.x - num2) + Mathf.Abs((int)endPos.y - num3));
					openList[index].F = openList[index].G + openList[index].H;
					openList[index].Father = check;
				}
			}
		}
		table[(int)startPos.y, (int)startPos.x] = flag;
		table[(int)endPos.y, (int)endPos.x] = flag2;
		return null;
	}

	private Check setBox(int x, int y, int g, int h, int f, Check father)
	{
		return new Check
		{
			x = x,
			y = y,
			G = g,
			H = h,
			F = f,
			Father = father
		};
	}
}
