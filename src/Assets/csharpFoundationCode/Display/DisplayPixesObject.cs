/*
 * Base display component for an object on the tile map. Position is kept both as logical tile
 * coordinates and as pixel coordinates at 48 by 32 pixels per tile. The pixel Y is negated for the
 * transform, and render and set_position derive the z depth from it. SetName fills the UILabel
 * text and colour, adds level tags for two object types and places the VIP icon. Hit testing,
 * blocking, per-frame update and custom texture drawing are virtual members whose base versions do
 * nothing or return false.
 */
using UnityEngine;

public class DisplayPixesObject : MonoBehaviour
{
	public int debugDressId = 0;

	public UILabel mTextName;
	[HideInInspector]
	public string mName = string.Empty;
	public tk2dSprite mEffect;
	public tk2dSprite Clothing_sprite;
	public tk2dSprite Weapon_sprite;
	public tk2dSprite Wing_sprite;
	public tk2dSprite Mount_sprite;
	public tk2dSprite VipSprite;
	public tk2dSprite MedalSprite;
	//avatar显示属性
	[HideInInspector]
	public bool HideObj;  //隐藏了，不显示了
	
	[HideInInspector]
	public bool mNeedUpdate;
	[HideInInspector]
	public bool mNeedPostRender;	
	
	[HideInInspector]
	public bool mGreenColor;
	[HideInInspector]
	public bool mRedColor;
	[HideInInspector]
	public bool mBlueColor;
	[HideInInspector]
	public bool mAlphaColor;
	[HideInInspector]
	public bool mGrayColor;
	[HideInInspector]
	public bool mMofadun;
	[HideInInspector]
	public bool mMofadunbegin;
	[HideInInspector]
	public bool mPetrifaction;
	[HideInInspector]
	public bool mMountReady;
	[HideInInspector]
	public bool mSpecialMonster;
	
	[HideInInspector]
	public bool mHide;
	
	[HideInInspector]
	public uint mParam;
	
	//绘制的瓦片位置 本质数据
	[HideInInspector]
	public int mLogicPositionX;
	[HideInInspector]
	public int mLogicPositionY;
	
	[HideInInspector]
	public int mAlpha;
	
	//绘制触发和绘制中心的关系
	[HideInInspector]
	public int mPixelPositionX;
	[HideInInspector]
	public int mPixelPositionY;
    protected DisplayLayer mLayer;
	
	public int mNewUpdateGap = 24;
	
	[HideInInspector]
	public int mEquipEffect;
    
	[HideInInspector]
	public bool mIsMain;
	[HideInInspector]
	public bool mIsMainSlave;
	
	//对象类型
	[HideInInspector]
	public int mObjectType = 0;
	
	[HideInInspector]
	public bool mTextNameShow;
	
	//是否能穿透人物
	[HideInInspector]
	public bool mWalkThrow;
	
	[HideInInspector]
	
	public int mNewUpdateTick = 0;
    
    [HideInInspector]
	public GameObject MoFaDunEffect;
	
	[HideInInspector]
	public tk2dSprite ParalysisStat;//麻痹状态
	
	[HideInInspector]
	public int mTeXiao;
	
	//骑乘状态
	private bool mmMountClose = true;
	/// <summary>
	/// Setting false on the object whose mParam equals the main character's ID also sends
	/// OperatorMount(1,0) before the value is stored. Every set saves 0 for closed or 1 for open to
	/// PlayerPrefs, under a key built from the main character's name whichever object is set.
	/// </summary>
	public bool mMountClose
	{
		get
		{
			return mmMountClose;
		}
		set
		{
			if(!value && this.mParam == ((InterMsg.InterGhost)Global.mInterClient.mMainCharacter).mID)
			{
				Global.mInterClient.OperatorMount(1,0);
			}
			mmMountClose = value;
			int status = mmMountClose?0:1;
			PlayerPrefs.SetInt("LaunchedMountStatus_" + ((InterMsg.InterGhost)Global.mInterClient.mMainCharacter).mName, status);
		}
	}
	
	[HideInInspector]
	public bool mSetectMount = true;//客户端生物坐骑状态
	
	//转生等级特效
    public tk2dSprite mMainPlayerTitle;
	#region 方向指引箭头
    public tk2dSprite mPlayerDirSprite;
    public Transform mPlayerDir;
	#endregion
	
	/// <summary>
	/// Keeps mNewUpdateTick on a grid of mNewUpdateGap steps: the first call seeds it with tick,
	/// and later calls advance it until it reaches tick. With gap 24, a counter of 100 and tick 150
	/// goes to 124, 148, then 172. mNewUpdateGap must be positive for the loop to end.
	/// </summary>
	public virtual void TheNewUpdate(int tick)
	{
		
		if(mNewUpdateTick == 0)
		{
			mNewUpdateTick = tick;
		}
		
		while(mNewUpdateTick < tick)
		{
			mNewUpdateTick += mNewUpdateGap;
		}
	}
	
	/// <summary>
	/// Always passes false for Vip, and zero for iconadd and groupleader, to the five-argument
	/// overload.
	/// </summary>
	public void SetName(string name, int color, bool Vip)
	{
        Vip = false;//先屏蔽vip
		SetName(name,color, 0, 0, Vip);
	}

	/// <summary>
	/// Label text starts as the plain name. For mObjectType 501 or 999, level and rebirth level are
	/// read under a lock from the map's ghost table keyed by mParam as a string; a missing entry
	/// leaves both at 0. A rebirth level above 0 appends a yellow bracketed tag. Unless
	/// DisplayMap.mLevelFlag is set, a Lv. suffix follows, coloured for rebirth levels 1 to 5 and
	/// plain otherwise.
	/// </summary>
	public virtual void SetName(string _name, int color, int iconadd, int groupleader, bool Vip)
	{
		string Bayin=_name;
		mTextName.text = Bayin;
		if (mObjectType == 501 || mObjectType == 999)
		{
			int myLvl = 0;
			int rebornlevel = 0;
			lock (Global.mInterClient.mMap.mGhosts)
			{
				if (Global.mInterClient.mMap.mGhosts.ContainsKey(mParam.ToString()))
				{
					myLvl = Global.mInterClient.mMap.mGhosts[mParam.ToString()].mLevel;
					rebornlevel = Global.mInterClient.mMap.mGhosts[mParam.ToString()].mRebornLevel;
					
				}				
			}

			{
				if (rebornlevel > 0)//怪物带转身则等级名字变黄
				{
					_name=_name+" ["+rebornlevel+"转]";
					mTextName.text=Bayin+" [f1cc00]["+rebornlevel+"转][-]";
				}
				if(DisplayMap.mLevelFlag)//当前地图屏蔽怪物等级显示
				{
					mTextName.text=mTextName.text;
				}
				else
				{
				// Example: rebirth 2 at level 80 gives the name plus " [f1cc00][2转][-][f100ff]
				// Lv.80[-]" in NGUI colour markup.
				switch (rebornlevel)
				{
					case 1:			
						mTextName.text=mTextName.text+"[00b1ff] Lv."+myLvl+"[-]";
						break;
					case 2:
						mTextName.text=mTextName.text+"[f100ff] Lv."+myLvl+"[-]";
						break;
					case 3:
						mTextName.text=mTextName.text+"[fffa00] Lv."+myLvl+"[-]";
						break;
					case 4:
						mTextName.text=mTextName.text+"[ff8400] Lv."+myLvl+"[-]";
						break;
					case 5:
						mTextName.text=mTextName.text+"[ff0000] Lv."+myLvl+"[-]";
						break;
					default:
					mTextName.text = mTextName.text + " Lv." + myLvl;
					break;
				}
				}
			}
		}
		
		
		// color is packed as 0xRRGGBB; for example, 0xFF8000 gives r 255, g 128, b 0, so the label
		// colour is Color(1, 0.502, 0) with alpha 1.
		float r, g, b;
		r = (color >> 16) & 0xff;
		g = (color >> 8) & 0xff;
		b = (color) & 0xff;
		
		mTextName.color = new Color(r / 255.0f, g / 255.0f, b / 255.0f);
		
		if(VipSprite != null)
		{
			if(Vip)
			{
				if(_name!=null)
				{
       			 // Puts the icon half the label's width, times its x scale, to the right of the
       			 // label's position, at a slightly lower z than the label.
       			 VipSprite.transform.localPosition = new Vector3(mTextName.width * 0.5f * mTextName.transform.localScale.x + mTextName.transform.localPosition.x, mTextName.transform.localPosition.y, mTextName.transform.localPosition.z - 0.001f);
				}
				else
				{					
					VipSprite.transform.localPosition = new Vector3(mTextName.transform.localPosition.x+60+10, mTextName.transform.localPosition.y, mTextName.transform.localPosition.z - 0.001f);
				}
				
       			 VipSprite.gameObject.SetActive(true);
			}
			else
			{
				VipSprite.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Clears the layer reference stored by set_owner, then destroys this GameObject.
	/// </summary>
	public virtual void DestroyTheEnd(bool _destroy)
	{
		mLayer = null;
		GameObject.Destroy(this.gameObject);
	}
	
	public virtual void set_owner(DisplayLayer pixesLayer)
	{
        mLayer = pixesLayer;
	}
	
	public virtual bool MyHitTest(int x, int y)  //x,y是绘制坐标
	{
		return false;
	}
	
	public virtual void TheUpdate()
	{
		
	}
	
	public virtual void render(Texture2D des)//custom draw other than render to map
	{
		
	}
	
	/// <summary>
	/// Hidden objects get a fixed z of -0.5. Otherwise z is minus the pixel Y over 100, and
	/// non-main objects first round Y down to a multiple of 32, one tile row. Pixel Y 70 gives z
	/// -0.64, or -0.70 for the main object.
	/// </summary>
	public virtual void render()
	{
		if(HideObj)
		{
			this.transform.localPosition = new Vector3((float)mPixelPositionX, (float)(-mPixelPositionY), (float)-0.5);
		}
		else
		{
			int position;
			if(!mIsMain)
			{
				position = (mPixelPositionY >> 5) << 5;
			}
			else
			{
                position = mPixelPositionY;
			}
			
			this.transform.localPosition = new Vector3((float)mPixelPositionX, (float)(-mPixelPositionY), (float)-position/100.0f);
		}
	}
	
	public virtual bool Block(bool renmonster, bool runplayer)
	{
		return false;
	}
	
	public virtual int MoveX()
	{
		return this.mLogicPositionX;
	}
	
	public virtual int MoveY()
	{
		return this.mLogicPositionY;
	}
	
	//在移动中逻辑位置和实际位置不一致时
	public virtual int MoveX2()
	{
		return this.mLogicPositionX;
	}
	
	public virtual int MoveY2()
	{
		return this.mLogicPositionY;
	}
	
	/// <summary>
	/// Converts tile to pixel coordinates at 48 by 32 and applies the same depth rule as render;
	/// tile (5,3) becomes pixel (240,96) with z -0.96.
	/// </summary>
	public virtual void set_position(int x, int y)
	{
		this.mLogicPositionX = x;
		this.mLogicPositionY = y;
		
		this.mPixelPositionX = this.mLogicPositionX * 48;
		this.mPixelPositionY = this.mLogicPositionY * 32;

		int position;
		if(!mIsMain)
		{
			position = (mPixelPositionY >> 5) << 5;
		}
		else
		{
			position = mPixelPositionY;
		}
		this.transform.localPosition = new Vector3((float)mPixelPositionX, (float)(-mPixelPositionY), (float)-position/100.0f);
		
	}
	  /// <summary>
	  /// Copies mEffect under the same parent with the same scale and local position, and schedules
	  /// the copy's GameObject for destruction after destroyTime seconds, 2.5 by default; the clone
	  /// is returned.
	  /// </summary>
	  public tk2dSprite CloneEffect(float destroyTime = 2.5f)
    {
        tk2dSprite effectClone = GameObject.Instantiate(this.mEffect) as tk2dSprite;
        effectClone.transform.parent = this.mEffect.transform.parent;
        effectClone.transform.localScale = this.mEffect.transform.localScale;
        effectClone.transform.localPosition = this.mEffect.transform.localPosition;
        GameObject.Destroy(effectClone.gameObject, destroyTime);
        return effectClone;
    }
}
