/*
 * Converts between eight compass directions and grid steps; directions are numbered clockwise from
 * up (0) to up-left (7), and y grows downward, as DIR_WALK_Y shows.
 */
using AFEngine;
using UnityEngine;

public class ToolsDirHelper : MonoBehaviour
{
	public const int DIR_UP = 0;

	public const int DIR_UP_RIGHT = 1;

	public const int DIR_RIGHT = 2;

	public const int DIR_DOWN_RIGHT = 3;

	public const int DIR_DOWN = 4;

	public const int DIR_DOWN_LEFT = 5;

	public const int DIR_LEFT = 6;

	public const int DIR_UP_LEFT = 7;

	public const int DIR_NUMBER = 8;

	public static int[] DIR_WALK_X = new int[]
	{
		0,
		1,
		1,
		1,
		0,
		-1,
		-1,
		-1
	};

	public static int[] DIR_WALK_Y = new int[]
	{
		-1,
		-1,
		0,
		1,
		1,
		1,
		0,
		-1
	};

	public static string[] DIR_NAME = new string[]
	{
		"u",
		"ur",
		"r",
		"dr",
		"d",
		"dl",
		"l",
		"ul"
	};

	private void Start()
	{
	}

	public static int Diff2Dir(int diffx, int diffy)
	{
		// The offset's angle in degrees is folded into [0, 360), and each 45-degree sector centred
		// on a direction maps to it. With y down, 0 degrees is right (2) and 90 is down (4). (1,1)
		// gives 45 degrees and so 3; (0,0) gives Atan2 0 and so 2.
		float num = Mathf.Atan2((float)diffy, (float)diffx);
		num = num * 180f / 3.1415927f;
		while (num < 0f)
		{
			num += 360f;
		}
		if (num >= 337.5f || num < 22.5f)
		{
			return 2;
		}
		if (num >= 22.5f && num < 67.5f)
		{
			return 3;
		}
		if (num >= 67.5f && num < 112.5f)
		{
			return 4;
		}
		if (num >= 112.5f && num < 157.5f)
		{
			return 5;
		}
		if (num >= 157.5f && num < 202.5f)
		{
			return 6;
		}
		if (num >= 202.5f && num < 247.5f)
		{
			return 7;
		}
		if (num >= 247.5f && num < 292.5f)
		{
			return 0;
		}
		if (num >= 292.5f && num < 337.5f)
		{
			return 1;
		}
		if (diffy > 0)
		{
			if (diffx > 0)
			{
				return 3;
			}
			if (diffx < 0)
			{
				return 5;
			}
			return 4;
		}
		if (diffy < 0)
		{
			if (diffx > 0)
			{
				return 1;
			}
			if (diffx < 0)
			{
				return 7;
			}
			return 0;
		}
		if (diffx > 0)
		{
			return 2;
		}
		if (diffx < 0)
		{
			return 6;
		}
		return 4;
	}

	public static int NextX(int x, int dir)
	{
		// A dir outside 0..7 leaves the coordinate unchanged.
		if (dir >= 0 && dir < ToolsDirHelper.DIR_WALK_X.Length)
		{
			x += ToolsDirHelper.DIR_WALK_X[dir];
		}
		return x;
	}

	public static int NextY(int y, int dir)
	{
		if (dir >= 0 && dir < ToolsDirHelper.DIR_WALK_Y.Length)
		{
			y += ToolsDirHelper.DIR_WALK_Y[dir];
		}
		return y;
	}

	public static int NextDir(int dir, int shift)
	{
		int[,] array = new int[,]
		{
			{
				4,
				5,
				6,
				7,
				0,
				1,
				2,
				3,
				4
			},
			{
				5,
				6,
				7,
				0,
				1,
				2,
				3,
				4,
				5
			},
			{
				6,
				7,
				0,
				1,
				2,
				3,
				4,
				5,
				6
			},
			{
				7,
				0,
				1,
				2,
				3,
				4,
				5,
				6,
				7
			},
			{
				0,
				1,
				2,
				3,
				4,
				5,
				6,
				7,
				0
			},
			{
				1,
				2,
				3,
				4,
				5,
				6,
				7,
				0,
				1
			},
			{
				2,
				3,
				4,
				5,
				6,
				7,
				0,
				1,
				2
			},
			{
				3,
				4,
				5,
				6,
				7,
				0,
				1,
				2,
				3
			}
		};
		if (dir >= 0 && dir <= 7)
		{
			// Row dir holds (dir + 4 + column) mod 8, so the result is (dir + shift % 4) mod 8.
			// C#'s % keeps the sign, which keeps the column within 1..7. Example: dir 2 with shift
			// -1 uses column 3 and gives 1; shift 5 acts as 1. An invalid dir returns 0.
			int num = shift % 4 + 4;
			if (num >= 0 && num <= 8)
			{
				return array[dir, num];
			}
		}
		return 0;
	}
}
