/*
 * Animated figure built from four dress slots: cloth, weapon, wing and mount. GetAnim loads one
 * DisplayAnim per slot and action from mLoader, using the slot's path prefix, the dress ID and the
 * action number, and caches it until dress changes that slot. next advances frames against the
 * cloth animation, MyHitTest checks a point against the current cloth frame, and draw pushes each
 * slot's frame to its tk2dSprite. set_loader must come before anything can load. DestroyTheEnd
 * drops the caches and the callbacks.
 */
using UnityEngine;
using InterSource;

public class DisplayGameObject
{
	public delegate bool GetPetrifaction();
	public delegate bool GetPlayerHide();
	public delegate int GetPlayerGender();

	public const int DRESS_CLOTH = 0;
	public const int DRESS_WEAPON = 1;
	public const int DRESS_WING = 2;
	public const int DRESS_MOUNT = 3;
	public const int ACTION_COUNT = 11;
	public const int FALLBACK_FRAME_COUNT = 8;

	private static readonly string[] DRESS_PATH = { "h/", "w/", "wing/", "m/" };

	public GetPetrifaction Petrifaction;
	public GetPlayerHide PlayerHide;
	public GetPlayerGender PlayerGender;
	public tk2dSprite VipSprite;

	public NetLoaderAnimation mLoader;
	public int[] mDress = new int[4];
	public DisplayAnim[][] mDressCache = NewDressCache();
	public int mCurrentDir;
	public int mCurrentFrame;
	public bool mEnd;

	private int mAction;

	public int Action
	{
		get { return mAction; }
		// A new action restarts at frame 0. Setting the same action keeps the frame but clears
		// mEnd.
		set
		{
			if (value != mAction)
			{
				mCurrentFrame = 0;
			}
			mAction = value;
			mEnd = false;
		}
	}

	public int Direction
	{
		get { return mCurrentDir; }
		set { mCurrentDir = value; }
	}

	private static DisplayAnim[][] NewDressCache()
	{
		DisplayAnim[][] cache = new DisplayAnim[DRESS_PATH.Length][];
		for (int i = 0; i < cache.Length; i++)
		{
			cache[i] = new DisplayAnim[ACTION_COUNT];
		}
		return cache;
	}

	public void set_loader(NetLoaderAnimation loader)
	{
		mLoader = loader;
	}

	public void dress(int type, int id)
	{
		if (type < 0 || type >= DRESS_PATH.Length)
		{
			return;
		}
		if (mDress == null)
		{
			mDress = new int[4];
		}
		if (mDress[type] != id)
		{
			mDress[type] = id;
			// Only a changed ID drops that slot's cached animations, which reload on their next
			// use.
			System.Array.Clear(mDressCache[type], 0, ACTION_COUNT);
		}
	}

	public int isDress(int type)
	{
		if (mDress == null || type < 0 || type >= mDress.Length)
		{
			return 0;
		}
		return mDress[type];
	}

	public void reset()
	{
		mCurrentFrame = 0;
		mEnd = false;
	}

	public void next()
	{
		if (Petrifaction != null && Petrifaction())
		{
			return;
		}
		mCurrentFrame++;
		int count = FrameCount();
		if (mCurrentFrame < count)
		{
			return;
		}
		// Moving actions loop, and all others stop on the last frame with mEnd set. With 8 frames,
		// leaving frame 7 sends walk back to 0 but holds any other action at 7.
		if (IsMoving(mAction))
		{
			mCurrentFrame = 0;
		}
		else
		{
			mCurrentFrame = count - 1;
			mEnd = true;
		}
	}

	public bool MyHitTest(int x, int y)
	{
		DisplayAnim anim = GetAnim(DRESS_CLOTH, mAction);
		VDD vdd = anim != null ? anim.mVDD : null;
		int index = anim != null ? anim.GetIndex(mCurrentDir, mCurrentFrame) : -1;
		if (vdd == null || index < 0 || vdd.getWidth(index) <= 0)
		{
			// Without frame data, the hit box is one cell wide, and y runs from minus two cell
			// heights up to one cell height.
			return x >= 0 && x < DisplayGround.mCellWidth && y >= -2 * DisplayGround.mCellHeight && y < DisplayGround.mCellHeight;
		}
		int px = vdd.getPX(index);
		if (mCurrentDir > 4)
		{
			// Directions above 4 are drawn mirrored, so the box is flipped as well. Cell width 48,
			// px 10 and width 20 give a px of 18.
			px = DisplayGround.mCellWidth - px - vdd.getWidth(index);
		}
		int py = vdd.getPy(index);
		return x >= px && x < px + vdd.getWidth(index) && y >= py && y < py + vdd.getHeight(index);
	}

	public void draw(tk2dSprite cloth, tk2dSprite weapon, tk2dSprite wing, tk2dSprite mount, int objectType)
	{
		bool hide = PlayerHide != null && PlayerHide();
		// Mount actions show only cloth and mount, and all other actions hide the mount. A hidden
		// player hides all four parts.
		bool onMount = mAction == global::Action.mount_idle || mAction == global::Action.mount_run;
		DrawPart(cloth, DRESS_CLOTH, !hide);
		DrawPart(weapon, DRESS_WEAPON, !hide && !onMount);
		DrawPart(wing, DRESS_WING, !hide && !onMount);
		DrawPart(mount, DRESS_MOUNT, !hide && onMount);
	}

	private void DrawPart(tk2dSprite sprite, int type, bool show)
	{
		if (sprite == null)
		{
			return;
		}
		DisplayAnim anim = show ? GetAnim(type, mAction) : null;
		tk2dSpriteCollectionData data = anim != null ? anim.GetGameObject() : null;
		int index = anim != null ? anim.GetIndex(mCurrentDir, mCurrentFrame) : -1;
		if (data == null || !data.IsValidSpriteId(index))
		{
			// When a frame is missing, a cloth sprite that should show keeps whatever it last
			// displayed, and any other sprite is hidden.
			if ((!show || type != DRESS_CLOTH) && sprite.gameObject.activeSelf)
			{
				sprite.gameObject.SetActive(false);
			}
			return;
		}
		bool mirror = mCurrentDir > 4;
		int px = anim.mVDD.getPX(index);
		int py = anim.mVDD.getPy(index);
		sprite.SetSprite(data, index);
		sprite.transform.localEulerAngles = mirror ? new Vector3(0f, 180f, 0f) : Vector3.zero;
		// Mirroring turns the sprite 180 degrees about Y and measures x from the cell's right
		// edge. py is negated for the local y.
		sprite.transform.localPosition = new Vector3(mirror ? DisplayGround.mCellWidth - px : px, -py, sprite.transform.localPosition.z);
		if (!sprite.gameObject.activeSelf)
		{
			sprite.gameObject.SetActive(true);
		}
	}

	private DisplayAnim GetAnim(int type, int action)
	{
		if (mDress == null || action < 0 || action >= ACTION_COUNT || mDress[type] <= 0)
		{
			return null;
		}
		DisplayAnim anim = mDressCache[type][action];
		// A null load leaves the cache empty, so the next call tries again. With no loader,
		// nothing is loaded or cached.
		if (anim == null && mLoader != null)
		{
			anim = mLoader.LoadAnim(DRESS_PATH[type] + mDress[type] + "/" + action, false, false);
			mDressCache[type][action] = anim;
		}
		return anim;
	}

	private int FrameCount()
	{
		DisplayAnim anim = GetAnim(DRESS_CLOTH, mAction);
		return anim != null && anim.mFrameCount > 0 ? anim.mFrameCount : FALLBACK_FRAME_COUNT;
	}

	private static bool IsMoving(int action)
	{
		return action == global::Action.walk || action == global::Action.run || action == global::Action.mount_run;
	}

	public void DestroyTheEnd()
	{
		mDressCache = NewDressCache();
		mLoader = null;
		Petrifaction = null;
		PlayerHide = null;
		PlayerGender = null;
		VipSprite = null;
		mEnd = false;
	}
}
