/*
 * Renders one map character (a player, NPC or monster, told apart by mObjectType) on top of a
 * DisplayGameObject that animates the clothing, weapon, wing and mount sprites. Commands such as
 * walk, run, attack, magic, injury, die and trun are stored as Action records through NextAction.
 * DoAction runs them immediately if the character is idle, or later when TheUpdate sees the
 * current animation finish; PopAction then promotes the next queued record. TheUpdate is gated by
 * ObjUpdate's tick counter and interpolates tile movement, while render picks a light code that
 * mLight applies to every sprite. Floating combat text, the HP bar and head-top decorations are
 * also built here, and headgearPos lays them out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class DisplayObjectPlayer : DisplayPixesObject
{
	/// <summary>
	/// State codes shared by mState and Action.action. Value 3 is not used here. DoAction also runs
	/// action 9 as a walk and treats action 10 as a turn only.
	/// </summary>
	public const int STATE_IDLE = 0;
	public const int STATE_WALK = 1;
	public const int STATE_RUN = 2;
	public const int STATE_ATTACK = 4;
	public const int STATE_MAGIC = 5;
	public const int STATE_INJURY = 6;
	public const int STATE_DIE = 7;

	/// <summary>
	/// Animation model for the layered sprites. Its Action field holds the animation code. In this
	/// class, 0 and 8 are paired idle poses, 2 and 9 are paired movement poses (IsOnMount counts 8
	/// and 9 as mounted), 1 is unmounted movement, 4 is attack, 5 is magic and 7 is death.
	/// </summary>
	public DisplayGameObject mPlayer = new DisplayGameObject();

	/// <summary>
	/// Actions that arrive while mNextAction is still occupied. PopAction moves the head of this
	/// list into mNextAction once that slot's action is back to STATE_IDLE, so commands run in
	/// arrival order.
	/// </summary>
	public List<Action> mNextActionQueue = new List<Action>();

	/// <summary>
	/// The single pending-action slot. When its action equals STATE_IDLE the slot counts as free,
	/// and that is the test NextAction and PopAction use to decide between reusing it and queuing a
	/// new record.
	/// </summary>
	public Action mNextAction = new Action();

	/// <summary>
	/// Effects attached to this character. TheUpdate removes those whose mPlayFlag is false and
	/// advances the rest, and render draws the playing ones. Both loops run backwards, so a removal
	/// never skips the next entry.
	/// </summary>
	public List<DisplayEffectMC> mEffects = new List<DisplayEffectMC>();

	[HideInInspector]
	public int mState;
	[HideInInspector]
	public int mGender;
	[HideInInspector]
	public uint mID;
	[HideInInspector]
	public int mGhostJob;
	[HideInInspector]
	public int mLevel;
	[HideInInspector]
	public int mRebornLevel;
	[HideInInspector]
	public int mMovingTargetX;
	[HideInInspector]
	public int mMovingTargetY;
	/// <summary>
	/// Frame count the current move started with. TheUpdate divides by it to interpolate the pixel
	/// position, so Move always sets it together with mMovingCount.
	/// </summary>
	[HideInInspector]
	public int mMovingStartCount;
	/// <summary>
	/// Interpolation frames left in the current move. -1 means no move is in progress, and IsMove,
	/// MoveX and MoveY all test for a value of zero or more.
	/// </summary>
	[HideInInspector]
	public int mMovingCount = -1;
	[HideInInspector]
	public bool mDispatchEvent;
	[HideInInspector]
	public int mCurHp;
	[HideInInspector]
	public int mMaxHp;

	private int mStep;
	private int mMagicID;
	/// <summary>
	/// Cleared by StartMountTimer and set again by MountTimer 5.5 seconds later. CheckCanMount
	/// refuses to mount while it is false.
	/// </summary>
	private bool mCanMount = true;

	/// <summary>
	/// Hooks the animation model's petrification, hide and gender callbacks to this object's
	/// getters so the model can query them while drawing. For object type 502, the name label is
	/// lifted to y = 97.
	/// </summary>
	public void Awake()
	{
		MyTransform = this.gameObject.transform;
		mState = 0;
		mNeedUpdate = true;
		mNeedPostRender = true;


		if (mTextName != null)
		{
			mTextName.gameObject.SetActive(true);
		}
		if (mObjectType == 502)
		{
			mTextName.gameObject.transform.localPosition = new Vector3(mTextName.gameObject.transform.localPosition.x, 97f, mTextName.gameObject.transform.localPosition.z);
		}

		mPlayer.VipSprite = VipSprite;
		mPlayer.Petrifaction = new DisplayGameObject.GetPetrifaction (GetPetrifaction);
		mPlayer.PlayerHide = new DisplayGameObject.GetPlayerHide (GetPlayerHide);
		mPlayer.PlayerGender = new DisplayGameObject.GetPlayerGender (GetPlayerGender);
		mPlayer.Action = 0;
		Clothing_sprite.color = Color.white;
        
        setStar.transform.localScale = new Vector3(16,16,16);

	}

	/// <summary>
	/// Clears every tint and status flag and resets each tk2d sprite to its "default" frame. It
	/// prepares a recycled object to be shown again and is the counterpart of the non-destroy path
	/// of DestroyTheEnd.
	/// </summary>
	public void Init()
	{
		mGreenColor = false;
		mRedColor = false;
		mBlueColor = false;

		mAlphaColor = false;
		mGrayColor = false;
		mMofadun = false;
        mMofadunbegin = false;
		mPetrifaction = false;
        
        if(ParalysisStat != null)
        {
            UnityEngine.Object.Destroy(ParalysisStat.gameObject);
        }
		InitTk2dSprite();
		Clothing_sprite.gameObject.SetActive(true);
	}

	public bool GetPetrifaction()
	{
		return mPetrifaction;
	}
	/// <summary>
	/// 根绝所在位置以及是否可以透视来修改精灵GameObject的隐藏
	/// </summary>
	/// <returns>The player hide.</returns>
	public bool GetPlayerHide()
	{
		// Hiding applies only when it is requested (by this object's HideObj or the map-wide
		// PlayerHide) and this object is not the map target, so the target itself is never hidden.
		if (HideObj || DisplayMap.PlayerHide)
		{
			if (this.mParam != DisplayMap.mTarget.mParam)
			{
				return true;
			}
		}
		
		return false;
	}
	/// <summary>
	/// 获取性别
	/// </summary>
	/// <returns>The player gender.</returns>
	public int GetPlayerGender()
	{
		return mGender;
	}
	/// <summary>
	/// 加血文字显示
	/// </summary>
	/// <param name="num">Number.</param>
	public void Add_HPChangeTips(int num)
	{
		// Heal amounts below 1 show nothing. The label gets a "+" prefix and, unlike damage text,
		// is parented to this character, so it moves with it.
		if (num < 1)
			return;
		// At most five labels are tracked. When the list is full, Random.Range(0, 2) returns 0 or
		// 1, so one of the two oldest labels is dropped before the new one is added.
		if(mInjuryTextArray.Count >= 5)
		{
			int index = UnityEngine.Random.Range(0, 2);
			UILabel r = mInjuryTextArray [index];
			mInjuryTextArray.RemoveAt (index);
			UnityEngine.Object.Destroy(r);
		}
		
		GameObject go = UnityEngine.Object.Instantiate(AddHPTextPrefab) as GameObject;
		go.transform.parent = MyTransform;
		go.transform.localPosition = new Vector3(26.59f, 1f, - 40f);
		go.transform.localScale = new Vector3(0.1f, 0.1f, 1.0f);
		RisingText text = go.GetComponent(typeof(RisingText)) as RisingText;
		mInjuryText = text.Label;
		text.RisingTextType = RisingText.LabelType.AddHp;
		mInjuryText.text = "+" + num.ToString();
		mInjuryTextArray.Add(mInjuryText);
	}
	/// <summary>
	/// 掉血Tip
	/// </summary>
	/// <param name="num">掉血的数值</param>
	/// <param name="flags">701: 暴击 703: 反弹 704: miss 711: 最高伤害</param>
	public void Add_Injury(int num, uint attacker, bool Die, int flags = 301)
	{
		// Non-negative values are ignored unless the flag is 704 (miss), so damage is expected to
		// arrive as a negative number, while a miss may carry any value.
		if(num >= 0 && flags != 704)
			return;
		if(mInjuryTextArray.Count >= 5)
		{
			int index = UnityEngine.Random.Range(0, 2);
			UILabel r = mInjuryTextArray [index];
			mInjuryTextArray.RemoveAt (index);
			UnityEngine.Object.Destroy(r);
		}
		// The crit tick list keeps its five newest entries by dropping the oldest one first.
		if (mCritRateTickArray.Count >= 5)
		{
			mCritRateTickArray.RemoveAt(0);
		}
		
		GameObject go;
		// The special prefabs are used only when the map target is involved: crit (701) and
		// highest (711) need the target as attacker, and a miss (704) needs the target on either
		// side. Every other case uses the plain prefab and resets flags to 0, so the decoration
		// switch below does nothing. For example, a 701 hit made by another character arrives here
		// as plain text.
		if(flags == 701 && attacker == DisplayMap.mTarget.mParam)	//暴击
		{
			go = UnityEngine.Object.Instantiate (CritPrefab) as GameObject;
		}
		else if(flags == 711 && attacker == DisplayMap.mTarget.mParam)
		{
			go = UnityEngine.Object.Instantiate (HighestPrefab) as GameObject;
		}
		else if(flags == 704 && (attacker == DisplayMap.mTarget.mParam || this.mParam == DisplayMap.mTarget.mParam))
		{
			go = GameObject.Instantiate (MissPrefab) as GameObject;
		}
		else
		{
			flags = 0;
			go = UnityEngine.Object.Instantiate(TextPrefab) as GameObject;
		}

		// Damage text is parented to the global receiver rather than to this character. It is
		// placed at the character's current local position plus an offset, so it stays where the
		// hit happened even if the character then moves.
		go.transform.parent = Global.mGameReceive.transform;
		go.transform.localPosition = new Vector3(26.59f, 1f, - 50f) + MyTransform.localPosition;
		go.transform.localScale = new Vector3(0.1f, 0.1f, 1.0f);
		RisingText text = go.GetComponent(typeof(RisingText)) as RisingText;
		text.RisingTextType = RisingText.LabelType.CutHp;

        // The rising direction follows the attacker's facing when the attacker is found on the
        // middle layer; otherwise it follows this character's facing.
        DisplayObjectPlayer doPlayer = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(attacker);
        DisplayGameObject player;
        if(doPlayer != null)
        {
            player = doPlayer.mPlayer;            
        }
        else
        {
            player = this.mPlayer;
        }

		// Directions 0 and 4 give vertical motion, and directions 1–3 and 5–7 give horizontal
		// motion. A killing blow reverses the normal direction. For example, an attacker facing 2
		// gives Right, or Left when Die is true.
		switch(player.Direction)
		{
		case 0:
			if(Die)
				text.RisingTextDir = RisingText.LabelDir.Down;
			else 
				text.RisingTextDir = RisingText.LabelDir.Top;
			break;
			
		case 1:
		case 2:
		case 3:
			if(Die)
				text.RisingTextDir = RisingText.LabelDir.Left;
			else
				text.RisingTextDir = RisingText.LabelDir.Right;
			break;
			
		case 4:
			if(Die)
				text.RisingTextDir = RisingText.LabelDir.Top;
			else 
				text.RisingTextDir = RisingText.LabelDir.Down;
			break;
			
		case 5:
		case 6:
		case 7:
			if(Die)
				text.RisingTextDir = RisingText.LabelDir.Right;
			else
				text.RisingTextDir = RisingText.LabelDir.Left;
			break;
		}
		// A miss shows no number, so its label is neither filled in nor tracked in
		// mInjuryTextArray.
		if(flags != 704)
		{
			mInjuryText = text.Label;
			mInjuryText.text = num.ToString();
			mInjuryTextArray.Add(mInjuryText);
		}
		switch(flags)
		{
		case 701:
            // For non-main objects, crit text moves into the top-left UI panel and replaces any
            // earlier crit object held in _gameMsgReceive.Crit, so only one is on screen at a
            // time. A tick is also recorded for it.
            if (!mIsMain)
            {
                if (_gameMsgReceive.Crit != null)
                {
                    GameObject.Destroy (_gameMsgReceive.Crit);
                }
                _gameMsgReceive.Crit = go;
                go.layer = 9;
                go.transform.parent = _gameMsgReceive.mUIMsgRec._DisplayGround._LeftTopController.transform;
                go.transform.localPosition = new Vector3(347, -170, - 50f);
                go.transform.localScale = new Vector3(1.2f,1.2f,1.0f);
                mInjuryText.text = num.ToString();
                text.RisingCutType = RisingText.CutType.Double;
                mCritRateTickArray.Add(0);
            }
			break;

		case 703:
			mInjuryText.text = "反弹: " + num;
			break;

		case 704:
			text.RisingCutType = RisingText.CutType.Miss;
			break;
		case 711:
			text.RisingCutType = RisingText.CutType.Highest;
			// Highest-damage text is enlarged to 20, overriding the 0.1 scale set earlier.
			go.transform.localScale = new Vector3(20f, 20f, 1.0f);
			break;
		}
	}
    /// <summary>
    /// True while AutoShowAddExpFont is running. Add_Exp checks it so that only one display
    /// coroutine runs at a time.
    /// </summary>
    private bool isAddExping = false;
    private struct AddExpParam
    {
        public int num;
        public int multiple;
    }
    /// <summary>
    /// Pending experience gains. Add_Exp enqueues them and the coroutine dequeues one every 0.35
    /// seconds, and both sides lock the queue.
    /// </summary>
    private Queue<AddExpParam> addExpParamQueue = new Queue<AddExpParam>();


    // 写值，main线程
    public void Add_Exp(int num, int multiple)
    {
        // Non-positive gains, or a missing AddExp prefab, are dropped. If a display coroutine is
        // already running, it picks up the new entry on its next pass.
        if (num <= 0 || AddExp == null)
            return;

        AddExpParam aep;
        aep = new AddExpParam();
        aep.num = num;
        aep.multiple = multiple;

        lock(addExpParamQueue)
        {
            addExpParamQueue.Enqueue(aep);
        }
        if (this.isAddExping == true)
            return;

        StartCoroutine(AutoShowAddExpFont());
    }

    // 进程
    private IEnumerator AutoShowAddExpFont()
    {
        // StartCoroutine runs this body up to its first yield at once, so the flag is already true
        // when Add_Exp returns. The loop ends at the first check that finds the queue empty, and
        // then clears the flag.
        this.isAddExping = true;

        while (true)
        {
            lock (this.addExpParamQueue)
            {
                if (this.addExpParamQueue.Count == 0)
                    break;

                AddExpParam aep = this.addExpParamQueue.Dequeue();

                this.MakeAddExpFont(aep);
            }

            yield return new WaitForSeconds(0.35f);
        }
        this.isAddExping = false;       
    }

    private void MakeAddExpFont(AddExpParam param)
    {
        // The gain label is placed at the origin of the experience panel. ChangeExpShowModel may
        // rewrite the number, so a gain of 300 at multiplier 2 is shown as "+150" with an "x2"
        // sprite appended.
        GameObject go = UnityEngine.Object.Instantiate(AddExp) as GameObject;
        go.transform.parent = Global.uiMsgReceive._GamePanelController.expPanel;
        go.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        RisingText text = go.GetComponent(typeof(RisingText)) as RisingText;
        text.RisingTextType = RisingText.LabelType.AddExp;
        mExpText = text.Label;

        ChangeExpShowModel(ref param.num, text, param.multiple);
        mExpText.text = "#" + "+" + param.num.ToString();
    }

	/// <summary>
	/// With a multiplier of 2 or 3 and num of at least 2, this shows both append sprites, sets the
	/// second one to "x2" or "x3", and divides num through the ref parameter using integer division
	/// (7 at x2 becomes 3). Any other multiplier, or num below 2, leaves both the label and num
	/// unchanged.
	/// </summary>
	private void ChangeExpShowModel(ref int num, RisingText Rt, int multiple)
	{
		if(num < 2)
			return;
		switch(multiple)
		{
		case 2:
			Rt.LabelAppend1.gameObject.SetActive(true);
			Rt.LabelAppend2.gameObject.SetActive(true);
			Rt.LabelAppend2.spriteName = "x2";
			num = num / 2;
			break;
			
		case 3:
			Rt.LabelAppend1.gameObject.SetActive(true);
			Rt.LabelAppend2.gameObject.SetActive(true);
			Rt.LabelAppend2.spriteName = "x3";
			num = num / 3;
			break;
		}
	}

	/// <summary>
	/// The model gets the map's animation loader before the base class attaches the object to its
	/// layer.
	/// </summary>
	public override void set_owner(DisplayLayer pixesLayer)
	{
		mPlayer.set_loader(DisplayMap.mAnimLoader);
		base.set_owner(pixesLayer);
	}

	public override void DestroyTheEnd(bool _destroy)
	{
		// Assigning through the mLight property runs SetLight, which restores the white tint and
		// full alpha before anything else. With _destroy true, references are dropped and the base
		// class finishes the teardown. Otherwise the object is reset for reuse: the queue is
		// cleared, movement is stopped and the state set to idle, head-top objects are destroyed
		// or hidden, and a fresh Action is assigned.
		mLight = 0;
		mPlayer.DestroyTheEnd();
		if(_destroy)
		{
			mPlayer = null;
			mNextAction = null;
			mEffects = null;
            mSpritHp = null;
			base.DestroyTheEnd(_destroy);
		}
		else
		{
			mNextActionQueue.Clear();
			mMovingCount = -1;
			mMovingTargetX = 0;
			mMovingTargetY = 0;
			mState = STATE_IDLE;
		    if(DisplayMap.GameItem != null)
			{
				DestroyTk2dSprite();
			    if(mName == GameMsgReceive.ZhanShenName)
				{
					Transform obj = this.transform.FindChild("ZhanShenTitle(Clone)");
					if (obj != null)
					{
					    GameObject.Destroy(obj.gameObject);
					}
				}
			}
            if (MoFaDunEffect != null)
            {
                GameObject.Destroy(MoFaDunEffect);
            }
            mMofadun = false;
            mMofadunbegin = false;
			mPetrifaction = false;
			this.ShowName_Hp = false;
			mDisableMagic = false;
            this.mMountReady = false;
            MedalSprite.SetSprite("default");
            MedalSprite.gameObject.SetActive(false);
            setStar.SetSprite("default");
            setStar.gameObject.SetActive(false);
            VipSprite.gameObject.SetActive(false);
            Npc_flags.gameObject.SetActive(false);

			mEffects.Clear();
            
			mMofadun = false;
			
			if (gangsName != null)
			{
                // The keys removed here ("gangsName", "YuanShenLevel", "title") are the names
                // given to these objects when they were created. Removing them keeps headgearText
                // in step with the objects destroyed or hidden here.
                headgearText.Remove("gangsName");
				GameObject.Destroy (gangsName);
				gangsName = null;
				gangsNameLabel = null;
			}

            if (YuanshenLevel != null)
            {
                headgearText.Remove("YuanShenLevel");
                YuanshenLevel.SetActive(false);
            }

			if (titleName != null)
			{
                headgearText.Remove("title");
				GameObject.Destroy (titleName);
				titleName = null;
			}

            //回收状态下取消任何显示
            if (mTextHp != null)
            {
                // The HP label is also removed from HpText, so that list does not keep a destroyed
                // object.
                if (HpText.Contains(mTextHp))
                {
                    HpText.Remove(mTextHp);
                }
                GameObject.Destroy(mTextHp);
                mTextHp = null;
            }
			mSpritHp.gameObject.SetActive(false);
            mTextName.text = string.Empty;
            mTextHPText = string.Empty;
			mPlayer = null;
			mNextAction = new Action();

            if(mZhanShenSpecialTitle != null)
            {
                UnityEngine.Object.Destroy(mZhanShenSpecialTitle);
                mZhanShenSpecialTitle = null;
            }
		}
	}

	public float mShowTimer = 10;
	/// <summary>
	/// Stores the HP values and then decides what to show. With ShowName_Hp set, the name, bar, HP
	/// label and special title are all shown. Otherwise, full HP hides them and returns, and so
	/// does a current or maximum value of zero or less.
	/// </summary>
	public void SetHP(int cur_hp, int max_hp)
	{
		mCurHp = cur_hp;
		mMaxHp = max_hp;

        if (ShowName_Hp)
        {
            mTextName.gameObject.SetActive(true);
            mSpritHp.gameObject.SetActive(true);
            if (mTextHp != null && mObjectType != 501 && mObjectType != 999)
            {
                mTextHp.SetActive(true);
            }

            if (mZhanShenSpecialTitle != null)
            {
                mZhanShenSpecialTitle.SetActive(true);
            }

        }
        else if (cur_hp == max_hp)
        {
            mSpritHp.gameObject.SetActive(false);

            if (mTextHp != null)
            {
                mTextHp.SetActive(false);
            }

            if (mZhanShenSpecialTitle != null)
            {
                mZhanShenSpecialTitle.SetActive(false);
            }

            headgearPos();

            return;
        }

        if (max_hp <= 0 || cur_hp <= 0)
        {
            mSpritHp.gameObject.SetActive(false);

            if (mTextHp != null)
            {
                mTextHp.SetActive(false);
            }

            if (mZhanShenSpecialTitle != null)
            {
                mZhanShenSpecialTitle.SetActive(false);
            }

            headgearPos();

            return;
        }

        // Without ShowName_Hp, reaching this point means cur_hp is positive and differs from
        // max_hp, so this condition holds only when cur_hp exceeds max_hp. In that case a non-main
        // object hides its bar.
        if (cur_hp <= 0 || cur_hp >= max_hp)
        {
            if (!mIsMain && !ShowName_Hp)
            {
                mSpritHp.gameObject.SetActive(false);

                if (mTextHp != null)
                {
                    mTextHp.SetActive(false);
                }

                if (mZhanShenSpecialTitle != null)
                {
                    mZhanShenSpecialTitle.SetActive(false);
                }

                headgearPos();

                return;
            }
        }
        else
        {
            mSpritHp.gameObject.SetActive(true);

            if (mTextHp != null && mObjectType != 501 && mObjectType != 999)
            {
                mTextHp.SetActive(true);
            }

            if (mZhanShenSpecialTitle != null)
            {
                mZhanShenSpecialTitle.SetActive(true);
            }
        }
		if (mSpritHp != null)
		{
			Vector3 v = hpBar.localScale;
			// The bar width is the HP fraction of 84 units, computed in float so small fractions
			// are not truncated. For example, 50 of 200 gives x = 21.
			v.x = (float)cur_hp / (float)max_hp * 84.0f;

            hpBar.localScale = v;

            if (!HpText.Contains(mSpritHp.gameObject))
                HpText.Add(mSpritHp.gameObject);
		}
        mTextHPText = cur_hp + "/" + max_hp;
		// The HP label is created once, from headgeaPrefab, for object types other than 501 and
		// 999. It is registered in HpText and hidden at once if the bar is hidden, and later calls
		// only update its text.
		if (mTextHp == null)
		{
			if((mObjectType != 501) && (mObjectType != 999))
			{
				mTextHp = UnityEngine.Object.Instantiate(headgeaPrefab) as GameObject;
				mTextHp.name = "HP";
				if (!HpText.Contains (mTextHp))
				{
					HpText.Add (mTextHp);
				}
				mTextHp.transform.parent = MyTransform;
				mTextHp.transform.localScale = new Vector3(0.5f,0.5f,1);
				UILabel label = mTextHp.GetComponent(typeof(UILabel)) as UILabel;
				label.effectStyle = UILabel.Effect.Outline;
				label.effectDistance = new Vector2(1,1);
				label.fontSize = 32;
				label.text = mTextHPText;
				if(!mSpritHp.gameObject.activeSelf)
				{
					mTextHp.SetActive(false);
				}
			}
		}
		else
		{
			mTextHp.GetComponent<UILabel>().text = mTextHPText;
		}
		// For type 502, a visible HP label also forces the name label on.
		if((mObjectType == 502) && mTextHp != null)
		{
			if(mTextHp.activeSelf)
			{
				mTextName.gameObject.SetActive(true);
			}
		}
		
		if (mTextHp != null)
		{
			// Types 501 and 999 never keep an active HP label, even if one exists.
			if ((mObjectType == 501) || (mObjectType == 999))
			{
				if(mTextHp.activeSelf)
				{
					mTextHp.gameObject.SetActive(false);
				}
			}
		}

        headgearPos();
	}

	/// <summary>
	/// A dead character is never hit. Otherwise the point is made relative to the pixel position
	/// before the model tests it.
	/// </summary>
	public override bool MyHitTest(int x, int y)
	{
		if (mState == STATE_DIE)
		{
			return false;
		}
		if (mPlayer.MyHitTest(x - mPixelPositionX, y - mPixelPositionY))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rate-limits TheUpdate. The first call seeds mNewUpdateTick with the current tick, and any
	/// call where tick has reached it advances it by mNewUpdateGap and runs one update. The loop
	/// returns on its first pass, so only one update runs per call. For example, with a gap of 20,
	/// a next tick of 100 and a current tick of 145, one update runs, the next tick becomes 120,
	/// and the following call catches up again.
	/// </summary>
	public bool ObjUpdate(int tick)
	{
		if (mNewUpdateTick == 0)
		{
			mNewUpdateTick = tick;
		}
		while (mNewUpdateTick <= tick)
		{
			mNewUpdateTick += mNewUpdateGap;
			TheUpdate();
			return true;
		}
		return false;
	}

	public override void TheUpdate()
	{
		int ox = 0;
		int oy = 0;
		// Tiles are 48 pixels wide and 32 high. The logic position stays on the start tile until
		// the final frame snaps it to the target. For example, a 10-frame move from tile x 5 to 6
		// after 3 updates gives ox = 48 × 3 / 10 = 14 by integer division, so the pixel x is 254.
		if (mMovingCount > 0)
		{
			mMovingCount--;
			if (mMovingCount <= 0)
			{
				mLogicPositionX = mMovingTargetX;
				mLogicPositionY = mMovingTargetY;
				mPixelPositionX = mLogicPositionX * 48;
				mPixelPositionY = mLogicPositionY * 32;
				mMovingCount = -1;
				// On arrival the model's mEnd flag is set; that flag is what TheUpdate checks
				// below before calling DoAction.
				mPlayer.mEnd = true;
			}
			else
			{
				//计算 位置
				int x = mLogicPositionX * 48;
				int y = mLogicPositionY * 32;
				int nx = mMovingTargetX * 48;
				int ny = mMovingTargetY * 32;
				
				//移动点位
				int nCountMax = mMovingStartCount;
				int aCountCur = mMovingStartCount - mMovingCount;
				
				//X偏移
				ox = (nx - x) * aCountCur / nCountMax;
				//Y偏移
				oy = (ny - y) * aCountCur / nCountMax;
				
				mPixelPositionX = x + ox;
				mPixelPositionY = y + oy;
			}
		}
		if (mPlayer != null)
		{
			mPlayer.next();
		}
		// The next action starts only when the current animation reports it has ended, which is
		// what spaces queued actions apart.
		if (mPlayer.mEnd)
		{
			DoAction();
		}

		for (int i = mEffects.Count - 1; i >= 0; i--)
		{
			if (!mEffects[i].mPlayFlag)
			{
				remove_effect(mEffects[i]);
			}
			else
			{
				mEffects[i].TheUpdate();
			}
		}
		UpdateShadow();
	}

	/// <summary>
	/// Start moves the shadow into a shared pool, so it no longer follows this object. Each update
	/// therefore copies this object's local position with a fixed offset, and OnDestroy destroys
	/// the shadow separately.
	/// </summary>
	private void UpdateShadow()
	{
		Vector3 vec = transform.localPosition;
		vec.x += 22.75f;
		vec.y -= 18.0f;
		vec.z = 0.03f;
		ShadowTK2D.transform.localPosition = vec;
	}

	private void HideWingOnMount()
	{
		if (IsOnMount())
		{
			Wing_sprite.gameObject.SetActive(false);
		}
	}
	
	protected void Start ()
    {
        ShadowTK2D.transform.parent = GameMsgReceive.ShadowPool;
	}
    
    private void OnDestroy()
    {
        UnityEngine.Object.Destroy(ShadowTK2D);
    }

	/// <summary>
	/// Applies an equipment id to a dress slot (type 0, 1, 2 or 3). For objects other than the main
	/// character, simplified-appearance settings may replace the id first. Afterwards, the weapon,
	/// wing and mount sprites are reset to hidden defaults, and type 3 also switches between the
	/// mounted and unmounted poses.
	/// </summary>
	public void Dress(int type, int id)
	{
		if(mPlayer.mDress == null)
		{
			mPlayer.mDress = new int[4];
		}
		if(!mIsMain)
		{
			switch(type)
			{
			case 0:
				switch(mObjectType)
				{
				case 501:
					if (DisplayMap.mUsePlayerLast)
					{
						lock (Global.mInterClient.mMap.mGhosts)
						{
							// Bits of mEquipEffect are read from its binary string, counting from
							// the right, so str[Length - 12] is bit 11. For example, 2048 gives
							// "100000000000", which has a '1' at that position and keeps the real
							// weapon id. A clear bit swaps in the default 8 or 1008, depending on
							// gender.
							string str = System.Convert.ToString(mEquipEffect, 2);
							bool wuqi = false;
							if (str.Length >= 12)
							{
								if (str[str.Length - 12] == '1')
								{
									wuqi = true;
								}
							}
							if (!wuqi)
							{
								//只有在没有武器的时候才会特殊处理
								if (mGender == (int)DressInfo.Gender.Male)
								{
									id = 8;
								}
								else
								{
									id = 1008;
								}
							}
						}
					}
					break;
					
				case 500:
					if(DisplayMap.mUseNPCLast && CheckNPCCanBeSimplify())
					{
						id = 3005;
					}
					break;
				}
				break;
			case 1:
				if(DisplayMap.mUsePlayerLast && mObjectType == 501)
				{
					lock (Global.mInterClient.mMap.mGhosts)
					{
						// Bits 10 and 12 are tested the same way. Only when both are clear is the
						// id replaced with 40.
						string str = System.Convert.ToString(mEquipEffect, 2);
						bool duanzao = false;
						bool shengji = false;
						if (str.Length >= 11)
						{
							if (str[str.Length - 11] == '1')
							{
								duanzao = true;
							}
						}
						if (str.Length >= 13)
						{
							if (str[str.Length - 13] == '1')
							{
								shengji = true;
							}
						}
						if (!duanzao && !shengji)
							id = 40;
					}
				}
				break;
			case 2:
				// For type 501, hiding wings forces id 0; otherwise simplified mode forces id 2.
				if(mObjectType == 501)
				{
					if (DisplayMap.mHideWing)
					{
						id = 0;
					}
					else if (DisplayMap.mUsePlayerLast)
					{
						id = 2;
					}
				}
				break;
			}
		}
		mPlayer.dress(type, id);

		if (DisplayMap.GameItem != null)
		{
			Weapon_sprite.SetSprite(DisplayMap.GameItem, "default");
			Weapon_sprite.gameObject.SetActive(false);
			
			Wing_sprite.SetSprite(DisplayMap.GameItem, "default");
			Wing_sprite.gameObject.SetActive(false);
			
			Mount_sprite.SetSprite (DisplayMap.GameItem, "default");
			Mount_sprite.gameObject.SetActive (false);
		}
		
		// A positive mount id marks the mount as ready. CheckCanMount then converts the current
		// pose: 0 becomes 8 and 2 becomes 9 when mounting is possible, and the reverse when it is
		// not. Other poses are left alone.
		if (type == 3)
		{
			if (id <= 0)
			{
				mMountReady = false;
			}
			else
			{
				mMountReady = true;
			}
			
			if (!CheckCanMount())
			{
				switch (mPlayer.Action)
				{
				case 8:
					mPlayer.Action = 0;
					break;
				
				case 9:
					mPlayer.Action = 2;
					break;
				}
			}
			else
			{
				switch (mPlayer.Action)
				{
				case 0:
					mPlayer.Action = 8;
					break;
					
				case 2:
					mPlayer.Action = 9;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Returns false only for mParam values 1065, 1067 and 1074. Those NPCs keep their real
	/// appearance when simplified mode replaces other NPC ids with 3005.
	/// </summary>
	private bool CheckNPCCanBeSimplify()
	{
		switch (mParam)
		{
		case 1065:
		case 1067:
		case 1074:
			return false;
			
		default:
			break;
		}
		
		return true;
	}

	private int mPlayerDirection;
	/// <summary>
	/// 180 is the angle for direction 0 (180 − 0 × 45), so the first turn of the indicator starts
	/// from facing 0.
	/// </summary>
	private int mPlayerDirectionOld = 180;
	private int mPlayerDirectionStep;
	private int mPlayerDirectionDis;
	
	public override void render()
	{
		// Each tint flag picks a light code, with priority gray, then alpha, then green, then red.
		// When the map reports alpha at this tile, 10 is added to the code (for example, red gives
		// 3 or 13). With no flag set, the code is 15 if the tile has alpha and 0 otherwise.
		if (DisplayMap.initflag)
		{
			mAlpha = DisplayMap.GetAlphaLogic(mLogicPositionX, mLogicPositionY);
		}
		else
		{
			mAlpha = 0;
		}
		int setLight = 0;
		if (mGrayColor)
		{
			if (mAlpha != 0)
			{
				setLight = 16;
			}
			else
			{
				setLight = 6;
			}
		}
		else if (mAlphaColor)
		{
			if (mAlpha != 0)
			{
				setLight = 15;
			}
			else
			{
				setLight = 5;
			}
		}
		else if (mGreenColor)
		{
			if (mAlpha != 0)
			{
				setLight = 12;
			}
			else
			{
				setLight = 2;
			}
		}
		else if (mRedColor)
		{
			if (mAlpha != 0)
			{
				setLight = 13;
			}
			else
			{
				setLight = 3;
			}
		}
		else if (mAlpha != 0)
		{
			setLight = 15;
		}
		// Assigning mLight runs SetLight, so the assignment is made only when the code changes,
		// which avoids retinting every frame.
		if (setLight != mLight)
		{
			mLight = setLight;
		}
		mPlayer.draw(Clothing_sprite, Weapon_sprite, Wing_sprite, Mount_sprite, mObjectType);

		// For type 999, the direction indicator turns by the shorter way over 8 render calls.
		// Direction d maps to the angle 180 − 45d. For example, turning from 0 (180) to 2 (90)
		// gives a left distance of 90 and a right distance of 270, so the indicator moves by −90 /
		// 8 = −11 per call, and the last call snaps it to exactly 90 to remove the rounding.
		if (mObjectType == 999)
		{
			mPlayerDir.localPosition = new Vector3(23f, -18f, 40f);
			if (mPlayerDirection != mPlayer.Direction)
			{
				int directionOld = mPlayerDirectionOld;
				int directionNew = 180 - mPlayer.Direction * 45;
				
				int directionLeft = 0;
				int directionRight = 0;
				if (directionOld < directionNew)
				{
					directionLeft = 360 + directionOld - directionNew;
				}
				else
				{
					directionLeft = directionOld - directionNew;
				}
				if (directionOld < directionNew)
				{
					directionRight = directionNew - directionOld;
				}
				else
				{
					directionRight = 360 - directionOld + directionNew;
				}
				if (directionLeft > directionRight)
				{
					mPlayerDirectionDis = directionRight;
				}
				else
				{
					mPlayerDirectionDis = -directionLeft;
				}
				
				mPlayerDirectionOld = directionNew;
				mPlayerDirection = mPlayer.Direction;
				mPlayerDirectionStep = 8;
			}
			if (mPlayerDirectionStep > 0)
			{
				int h = mPlayerDirectionDis / 8;
				mPlayerDir.localEulerAngles = new Vector3(60, 0f, mPlayerDir.localEulerAngles.z + h);
				mPlayerDirectionStep--;
				if (mPlayerDirectionStep == 0)
				{
					mPlayerDir.localEulerAngles = new Vector3(60f, 0f, mPlayerDirectionOld);
				}
			}
		}
		for (int j = mEffects.Count - 1; j >= 0; j--)
		{
			if (mEffects[j].mPlayFlag)
			{
				mEffects[j].Draw(this, 0, 0);
			}
		}
		base.render();
	}

	/// <summary>
	/// Starts at -1, so the first code assigned always differs and is applied.
	/// </summary>
	private int _light = -1;
	/// <summary>
	/// 光的效果
	/// </summary>
	/// <value>The m light.</value>
	public int mLight
	{
		get
		{
			return _light;
		}
		set
		{
			_light = value;
			SetLight();
		}
	}

	/// <summary>
	/// 设置光的效果
	/// </summary>
	private void SetLight()
	{
		// Light codes: 0 is white and opaque, 2 green, 3 red, 6 blue, 5 and 15 half alpha, 12
		// white at half alpha, 13 red at half alpha, and 16 blue at half alpha. Each code changes
		// only what it lists, so a colour-only code keeps whatever alpha the sprites already had.
		// Unknown codes change nothing.
		switch (mLight)
		{
		case 0:
			SetStatusColor(0);
			SetAlpha(1.0f);
			break;
		
		case 2:
			SetStatusColor(1);
			break;
		
		case 3:
			SetStatusColor(3);
			break;
		
		case 5:
			SetAlpha(0.5f);
			break;
		
		case 6:
			SetStatusColor(2);
			break;
		
		case 12:
			SetStatusColor(0);
			SetAlpha(0.5f);
			break;
		
		case 13:
			SetStatusColor(3);
			SetAlpha(0.5f);
			break;
		
		case 15:
			SetAlpha(0.5f);
			break;
		
		case 16:
			SetStatusColor(2);
			SetAlpha(0.5f);
			break;
		}
	}
	/// <summary>
	/// 设置角色的透明度
	/// </summary>
	/// <param name="a">The alpha component.</param>
	private void SetAlpha(float a)
	{
		SetAlphaImpl(Weapon_sprite, a);
		SetAlphaImpl(Clothing_sprite, a);
		SetAlphaImpl(Wing_sprite, a);
		SetAlphaImpl(Mount_sprite, a);
	}

	private void SetAlphaImpl(tk2dSprite sprite, float a)
	{
		if (sprite != null)
		{
			Color color = sprite.color;
			color.a = a;
			sprite.color = color;
		}
	}
	/// <summary>
	/// 设置角色的光照
	/// </summary>
	/// <param name="light">0 白色， 1 绿色， 2 蓝色， 3 红色.</param>
	private void SetStatusColor(int light)
	{
		// During the death animation (action 7), every tint is replaced with white.
		if(mPlayer.Action == 7)
		{
			light = 0;
		}
		switch (light)
		{
		case 0:
			SetPlayerColor(Color.white);
			break;
		
		case 1:
			SetPlayerColor(Color.green);
			break;
		
		case 2:
			SetPlayerColor(new Color(0.0f, 0.415f, 0.9840f));
			break;
		
		case 3:
			SetPlayerColor(Color.red);
			break;
		}
	}
	/// <summary>
	/// 设置角色的颜色
	/// </summary>
	/// <param name="color">Color.</param>	
	private void SetPlayerColor(Color color)
	{
		if (Clothing_sprite != null)
		{
			Clothing_sprite.color = color;
		}
		
		if (Weapon_sprite != null)
		{
			Weapon_sprite.color = color;
		}
		if (Mount_sprite != null)
		{
			Mount_sprite.color = color;
		}
		
		if (Wing_sprite != null)
		{
			Wing_sprite.color = color;
		}
	}

	public override void set_position(int x, int y)
	{
		base.set_position(x, y);
	}

	public void add_effect(DisplayEffectMC eff)
	{
		// Adding an effect that is already attached does nothing, so no effect is ever listed
		// twice.
		int index = mEffects.IndexOf(eff);
		if (index < 0)
		{
			mEffects.Add(eff);
		}
	}

	public void remove_effect(DisplayEffectMC eff)
	{
		if(mEffects.Contains(eff))
		{
			mEffects.Remove(eff);
		}
	}

	//------------
	//动作队列
	//------------

	int mPlayerSpeed = 20;
	protected virtual void DoAction()
	{
		// The update gap returns to the base speed of 20 on every call. The walk and run handlers
		// may then change it for the move they start.
		mNewUpdateGap = mPlayerSpeed;
		mMagicID = 0;
		// A dead character discards any real pending action and only promotes the next queued one,
		// so nothing but the death pose plays until relive or reuse.
		if (mState == STATE_DIE && mNextAction.action != STATE_IDLE)
		{
			mNextAction.action = STATE_IDLE;
			mNextAction.dir = 0;
			PopAction();
			return;
		}
		
		// no other action in queue
		if (mNextAction.action == STATE_IDLE)
		{
			if (mState == STATE_DIE)
			{
				PopAction();
				if(isRelive)
				{
					Idle();
					isRelive = false;
				}
				return;
			}
			if ((mState == STATE_ATTACK) || (mState == STATE_MAGIC))
			{
                if (mDisablePrepare)
                {
                    Idle();
                }
                else
                {
                    TryShowMount();
                }
			}
			else if (mState == STATE_IDLE)
			{
				if(mPlayer.Action == 3)
				{
					Idle();
				}
				else
				{
					mPlayer.reset();
					
					if (mState == STATE_IDLE)
					{
						TryShowMount();
					}
				}
			}
			mState = STATE_IDLE;
			return;
		}
		// The facing is applied once, and -1 marks the direction as consumed.
		if (mNextAction.dir >= 0)
		{
			mPlayer.Direction = mNextAction.dir;
			mNextAction.dir = -1;
		}
		int st = mNextAction.action;
		// Action 10 is a turn only. The facing was already applied above, so the slot is freed,
		// the next record is promoted, and DoAction recurses at once, which means a turn does not
		// use up an animation cycle.
		if (st == 10)
		{
			mNextAction.action = STATE_IDLE;
			PopAction();
			DoAction();
			return;
		}
		
		switch (st)
		{
		
		case STATE_WALK:
		case 9:
			HandleActionWalk();
			break;

		case STATE_RUN:		
			HandleActionRun();
			break;

		case STATE_ATTACK:		
			HandleActionAttack();
			break;

		case STATE_MAGIC:
			HandleActionMagic();
			break;

		case STATE_INJURY:
			HandleActionInjure();
			break;

		case STATE_DIE:
			HandleActionDie();
			break;

		default:
			HandleActionDefault();
			break;
		}

        headgearPos();
		// The slot is freed and the next record promoted only after the handler has started its
		// animation. The promoted action waits until TheUpdate sees that animation end.
		mNextAction.action = STATE_IDLE;
		PopAction();
	}

	/// <summary>
	/// Uses mounted idle pose 8 when mounting is possible, and shows the mount sprite only if the
	/// clothing sprite is visible. Otherwise it uses idle pose 0 and hides the mount.
	/// </summary>
	private void TryShowMount()
	{
		if (CheckCanMount())
		{
			mPlayer.Action = 8;
            headgearPos();
            if (Clothing_sprite.gameObject.activeSelf)
            {
                Mount_sprite.gameObject.SetActive(true);
            }
		}
		else
		{
			mPlayer.Action = 0;
			Mount_sprite.gameObject.SetActive (false);
		}
	}

	private void HandleActionWalk()
	{
		// A walk uses a 23-tick update gap and a 10-frame move, so one tile takes about 230 ticks.
		// Types 502 and 504 never take a mount pose.
		mNewUpdateGap = 23;
		mStep = 10;
		
		if(( mObjectType == 502) || (mObjectType == 504))
		{
			if (mSpecialMonster)
			{
				mPlayer.Action = 2;
			}
			else
			{
				mPlayer.Action = 1;
			}
		}
		else
		{
			if(CheckCanMount())
			{
                mPlayer.Action = 9;
                headgearPos();
                if (Clothing_sprite.gameObject.activeSelf)
                {
                    Mount_sprite.gameObject.SetActive(true);
                }
			}
			else
			{
				mPlayer.Action = 2;
				Mount_sprite.gameObject.SetActive (false);
			}
		}
		
		Move(mStep, mNextAction.nx, mNextAction.ny);
		mState = STATE_WALK;
	}

	[HideInInspector]
	public bool SpeedUp = false;
	[HideInInspector]
	public int SpeedUpParam = 0;
	
	private void HandleActionRun()
	{
		if(SpeedUp)
		{
			// SpeedUp shortens the gap by SpeedUpParam, so a parameter of 5 gives 15 ticks per
			// update. A parameter of 20 or more makes the gap zero or negative, and ObjUpdate then
			// runs an update on every call.
			mNewUpdateGap = mPlayerSpeed - SpeedUpParam;
		}
		Move(20, mNextAction.nx, mNextAction.ny);
		if (mDisableRun)
		{
			if (mSpecialMonster)
			{
				mPlayer.Action = 2;
			}
			else
			{
				mPlayer.Action = 1;
			}
		}
		else
		{
			mPlayer.Action = 2;
		}

		// The mount sprite here depends only on mMountReady and visible clothing, not on
		// CheckCanMount.
		if (mMountReady && Clothing_sprite.gameObject.activeSelf)
        {
            Mount_sprite.gameObject.SetActive(true);
		}
		mState = STATE_RUN;
	}

	private void HandleActionAttack()
	{
		// Attacking while the mount is ready starts the 5.5-second mount lockout. If the main
		// character is in a mounted pose, it also dismounts locally and sends OperatorMount(2, 0)
		// when mSetectMount is set.
		if (mMountReady)
		{
			StartMountTimer();
			if (mIsMain)
			{
				if(mPlayer.Action == 8 || mPlayer.Action == 9)
				{
					_gameMsgReceive.processLaunchedMount(mParam);
					Mount_sprite.gameObject.SetActive (false);
					
					if(mSetectMount)
					{
						Global.mInterClient.OperatorMount(2 ,0);
					}
				}
			}
		}

		mPlayer.Action = 4;
		if (mNextAction.eff != null)
		{
			mMagicID = mNextAction.eff.skill_type;
            if (mIsMain)
                new SkillSoundPlayer().PlayeZhanShiSound(this, mMagicID);
			// Skill 100 starts no effect when running is disabled or dress slot 1 is empty
			// (isDress returns 0 or less). The sound is still played for the main character.
			if (!((mMagicID == 100) && (mDisableRun || (mPlayer.isDress (1) <= 0))))
			{
				DisplayEffect de = DisplayEffectFactory.BuildEffect(mNextAction.eff);
				if (de != null)
				{
					de.start();
				}
			}
		}
		mState = STATE_ATTACK;
	}
	
	[HideInInspector]
	public bool isSetStar = false;
	[HideInInspector]
	public bool isRelive = false;
	[HideInInspector]
	public bool ShowName_Hp = false;
	public bool mDisableMagic = false;
	public bool mDisablePrepare = false;
	public bool mDisableRun = false;
	
	/// <summary>
	/// Same dismount as the attack handler, except that OperatorMount(2, 0) is always sent.
	/// </summary>
	public void DownMount()
	{
		if (mMountReady)
		{
			StartMountTimer();
			if (mIsMain)
			{
				if(mPlayer.Action == 8 || mPlayer.Action == 9)
				{
					_gameMsgReceive.processLaunchedMount(mParam);
					Mount_sprite.gameObject.SetActive (false);
					Global.mInterClient.OperatorMount(2 ,0);
				}
			}
		}
	}
	private void HandleActionMagic()
	{
		DownMount();
		if (mNextAction.eff != null)
		{
			mMagicID = mNextAction.eff.skill_type;
            if (mIsMain)
                new SkillSoundPlayer().PlaySkillSound(this, mMagicID);
			DisplayEffect de = DisplayEffectFactory.BuildEffect(mNextAction.eff);
			if (de != null)
			{
				de.start();
			}
		}
		// With magic disabled, the cast plays the attack animation (4) instead of the magic one
		// (5).
		if(mDisableMagic)
		{
			mPlayer.Action = 4;
		}
		else
		{
			mPlayer.Action = 5;
		}
		
		mState = STATE_MAGIC;
	}

	private void HandleActionInjure()
	{
		// An injury plays no animation. It only sets the idle state when the character is not
		// moving, attacking or casting, so it never interrupts those.
		if(mState != STATE_WALK && mState != STATE_RUN && mState != STATE_ATTACK && mState != STATE_MAGIC)
		{
			mState = STATE_IDLE;
		}
	}

	private void HandleActionDie()
	{
		mPlayer.Action = 7;
		mState = STATE_DIE;
		// Types 502 and 505 lose their shadow and get a death effect. Types 501 and 999 hide their
		// weapon, wing, mount and HP bar.
		if (mObjectType == 502 || mObjectType == 505)
		{
			ShadowTK2D.SetActive(false);
            this.MakeMonsterDieEffect();
		}
		else if(mObjectType == 501 || mObjectType == 999)
		{
			Weapon_sprite.gameObject.SetActive (false);
			Wing_sprite.gameObject.SetActive (false);
			Mount_sprite.gameObject.SetActive (false);
			mSpritHp.gameObject.SetActive (false);
		}
	    
	}

    private void MakeMonsterDieEffect()
    {
        GameObject go = UnityEngine.Object.Instantiate(_gameMsgReceive.Res_DieEffect) as GameObject;
        go.transform.parent = _gameMsgReceive.transform;
        Vector3 v = this.transform.localPosition;
        v.x -= 125;
        v.y += 230;
        v.z = -9;
        go.transform.localPosition = v;
        // The effect is placed at an offset from this object and destroyed after 1.5 seconds.
        // mParam 3550 uses a scale of 120 instead of 100.
        go.transform.localScale = (this.mParam == 3550) ? new Vector3(120, 120, 120) : new Vector3(100, 100, 100);
        go.GetComponent<DisplayDieEffect>().mTarget = this;
        GameObject.Destroy(go, 1.5f);
    }

    private void HandleActionDefault()
	{
		// Runs for any action code without its own handler. It returns the character to a resting
		// pose, mounted or not, unless it is already idle.
		if (mState != STATE_IDLE)
		{
			if (CheckCanMount())
			{
				mPlayer.Action = 8;
				
				if (Clothing_sprite.gameObject.activeSelf)
				{
					Mount_sprite.gameObject.SetActive(true);
				}
			}
			else
			{
				mPlayer.Action = 0;
				Mount_sprite.gameObject.SetActive (false);
			}
			mState = STATE_IDLE;
		}
	}
	
	public void relive()
	{
		mState = STATE_IDLE;
		Idle();
	}
	
	private void Idle()
	{
		if (CheckCanMount())
		{
			mPlayer.Action = 8;

			if (Clothing_sprite.gameObject.activeSelf)
			{
				Mount_sprite.gameObject.SetActive(true);
			}
		}
		else
		{
			mPlayer.Action = 0;
			Mount_sprite.gameObject.SetActive (false);
		}
	}
	
	public void force_idle(int dir, int nx, int ny)
	{
		// Cancels the move without snapping to the target. The logic and pixel positions keep
		// their current values, and MoveX and MoveY report the logic position afterwards.
		mMovingTargetX = nx;
		mMovingTargetY = ny;
		mMovingCount = -1;
		mState = STATE_IDLE;
		Idle();
	}
	
	public void trun(int dir)
	{
		// Each command fills the record returned by NextAction and runs at once only when the
		// character is idle. For example, walk, then attack during the walk, then magic: the
		// attack takes the freed slot, the magic goes to mNextActionQueue, and both run as earlier
		// animations end.
		Action a = NextAction();
		a.action = 10;
		a.dir = dir;
		
		if (mState == STATE_IDLE)
		{
			DoAction();
		}
	}
	
	public virtual void walk(int dir, int nx, int ny)
	{
		Action a = NextAction();
		a.action = STATE_WALK;
		a.dir = dir;
		a.nx = nx;
		a.ny = ny;
		
		if (mState == STATE_IDLE)
		{
			DoAction();
		}
	}

	public virtual void run(int dir, int nx, int ny)
	{
		Action a = NextAction();
		a.action = STATE_RUN;
		a.dir = dir;
		a.nx = nx;
		a.ny = ny;
		
		if (mState == STATE_IDLE)
		{
			DoAction();
		}
	}

	public void injury()
	{
		Action a = NextAction();
		a.action = STATE_INJURY;
		
		if (mState == STATE_IDLE)
		{
			DoAction();
		}
	}
	
	public void attack(Eff eff_param)
	{
		Action a = NextAction();
		a.action = STATE_ATTACK;
		a.eff = eff_param;
		
		if (mState == STATE_IDLE)
		{
			DoAction();
		}
	}
	
	public void magic(Eff eff_param)
	{
		Action a = NextAction();
		a.action = STATE_MAGIC;
		a.eff = eff_param;
		
		if (mState == STATE_IDLE)
		{
			DoAction();
		}
	}
	
	public void die()
	{
		Action a = NextAction();
		a.action = STATE_DIE;
		
		if (mState == STATE_IDLE)
		{
			DoAction();
		}
	}

	public void dead()
	{
		// Adds no action. It only runs DoAction when the character is idle, which processes
		// whatever is already pending.
		if (mState == STATE_IDLE)
		{
			DoAction();
		}
	}

	public Action NextAction()
	{
		// The caller fills the returned record in place. It gets the slot when the slot is free,
		// or else a new record already appended to the queue.
		if (mNextAction.action != STATE_IDLE)
		{
			Action a = new Action();
			mNextActionQueue.Add(a);
			return a;
		}
		return mNextAction;
	}

	public void PopAction()
	{
		// A record is promoted only into a free slot, so an occupied slot is never overwritten.
		if (mNextAction.action == STATE_IDLE && mNextActionQueue.Count != 0)
		{
			mNextAction = mNextActionQueue[0];
			mNextActionQueue.RemoveAt(0);
		}
	}

	public bool IsMove()
	{
		if (mMovingCount >= 0)
		{
			return true;
		}
			
		return false;
	}

	private void Move(int step, int x, int y)
	{
		// A move still in progress is completed at once through set_position, so the new move
		// starts from the previous destination rather than from a midpoint.
		if (mMovingCount >= 0)
		{
			set_position(mMovingTargetX, mMovingTargetY);
		}
		
		mMovingCount = mMovingStartCount = step;
		mMovingTargetX = x;
		mMovingTargetY = y;
	}

	public void MoveTarget(int x, int y)
	{
		mMovingTargetX = x;
		mMovingTargetY = y;
	}

	public override int MoveX()
	{
		// While a move is in progress the destination tile is reported, otherwise the current
		// tile. MoveY, MoveX2 and MoveY2 follow the same rule.
		if (mMovingCount >= 0)
		{
			return mMovingTargetX;
		}
		return mLogicPositionX;
	}
	
	public override int MoveY()
	{
		if (mMovingCount >= 0)
		{
			return mMovingTargetY;
		}
		return mLogicPositionY;
	}
	
	public override int MoveX2()
	{
		if (mMovingCount >= 0)
		{
			return mMovingTargetX;
		}
		return mLogicPositionX;
	}
	
	public override int MoveY2()
	{
		if (mMovingCount >= 0)
		{
			return mMovingTargetY;
		}
		return mLogicPositionY;
	}

	public override bool Block(bool renmonster, bool runplayer)
	{
		// Dead characters never block. When runplayer is set, types 501 and 502 let the mover
		// through. Type 504 and walk-through objects never block.
		if (mState == STATE_DIE)
		{
			return false;
		}
		if (runplayer)
		{
			if (mObjectType == 502)
			{
				return false;
			}
			else if (mObjectType == 501)
			{
				return false;
			}
		}
		if (mObjectType == 504)
		{
			return false;
		}
		if (mWalkThrow)
		{
			return false;
		}
		return true;
	}

	public Vector2 NextPosition(int dir, int step, bool checkobj)
	{
		// Steps up to step tiles in dir, starting from the move destination. It stops before the
		// first tile whose block value is over 100, or positive without mWalkThrow. For example,
		// with step 3 and the second tile blocked, the first tile is returned.
		int x = MoveX ();
		int y = MoveY ();
		
		int nx = x;
		int ny = y;

		for(int i = 0; i < step; i++)
		{
			x = ToolsDirHelper.NextX(nx, dir);
			y = ToolsDirHelper.NextY(ny, dir);

			int block = DisplayMap.GetBlockLogic (x, y, checkobj);
			if ((block > 100) || ((block > 0) && !mWalkThrow ))
			{
				x = nx;
				y = ny;
				break;
			}
			nx = x;
			ny = y;
		}

		return new Vector2(x, y);
	}

	public int GetLastInt(int num)
	{
		// Returns the last decimal digit; for -37, "-37" ends in '7', so the result is 7.
		string numStr = num.ToString();
		numStr = numStr.Substring(numStr.Length - 1);
		int reInt = 0;
		int.TryParse(numStr, out reInt);
		return reInt;
	}

	/// <summary>
	/// This is not a pure check: it can send mount requests and change sprites. The main character
	/// never mounts during auto-fight states 1 and 2. Mounting also needs the mount to be open and
	/// ready, the map to allow it (mNotmount == 0) and no lockout. On success the weapon is hidden.
	/// If mounting fails while in a mounted pose, dismount handling runs.
	/// </summary>
	private bool CheckCanMount()
    {
        if (mIsMain)
        {
            if (DisplayMap.mAutoFightState == 2 || DisplayMap.mAutoFightState == 1)
            {
                return false;
            }
        }
		int index = -1;
        if (!mMountClose && mMountReady && Global.mInterClient.mMap.mNotmount == 0 && mCanMount)
        {
            if (!mIsMain)
            {
                if (mSetectMount == true)
                {
					if(mPlayer.Action != 8 && mPlayer.Action != 9)
					{
						_gameMsgReceive.processLaunchedMount(mParam);
					}
					if (Weapon_sprite != null)
					{
						index = Weapon_sprite.GetSpriteIdByName("default");
						if (DisplayMap.GameItem != null && (Weapon_sprite.spriteId != index))
						{
							Weapon_sprite.SetSprite(DisplayMap.GameItem, "default");
							Weapon_sprite.gameObject.SetActive (false);
						}
					}
                    return true;
                }
            }
            else
            {
                if (mIsMain == true)
                {
					if(mPlayer.Action != 8 && mPlayer.Action != 9)
					{
						_gameMsgReceive.processLaunchedMount(mParam);
					}
                    // The main character asks the server to mount (OperatorMount(1, 0)) only when
                    // no mount is selected yet and the target is not already mounted.
                    if (mSetectMount == false && DisplayMap.mTarget.IsOnMount() == false)
                    {
                        Global.mInterClient.OperatorMount(1, 0);
                    }
					if (Weapon_sprite != null)
					{
						index = Weapon_sprite.GetSpriteIdByName("default");
						if (DisplayMap.GameItem != null && (Weapon_sprite.spriteId != index))
						{
							Weapon_sprite.SetSprite(DisplayMap.GameItem, "default");
							Weapon_sprite.gameObject.SetActive (false);
						}
					}
                    return true;
                }
            }
            
        }
		if(mPlayer.Action == 8 || mPlayer.Action == 9)
		{
			_gameMsgReceive.processLaunchedMount(mParam);
			if(mIsMain == true && mSetectMount)
			{
				Global.mInterClient.OperatorMount(2 ,0);
			}
		}

        return false;
    }
	
	#region Headgear
	
	[HideInInspector]
	public GameMsgReceive _gameMsgReceive;
	
	public GameObject mSpritHp;
	
	public Transform hpBar;
	
	private GameObject mTextHp;
	
	public bool mSpritHPShow = false;
	
	private UILabel mExpText;
	
	private UILabel mInjuryText;
	
	private List<UILabel> mInjuryTextArray = new List<UILabel>();
	
	public GameObject TextPrefab;

	public GameObject AddExp;
	
	public GameObject AddHPTextPrefab;
	
	public GameObject headgeaPrefab;
	
	public GameObject TitlePrefab;

	public GameObject CritPrefab;
    
    public GameObject HighestPrefab;

    public GameObject MissPrefab;

    public GameObject YuanshenLevel;
    
    public tk2dSprite setStar;
    
    public npcflag Npc_flags;

    public GameObject ShadowTK2D;

    [HideInInspector]
    public GameObject mZhanShenSpecialTitle;
    
    private List<int> mCritRateTickArray = new List<int>();
	
	/// <summary>
	/// Head-top objects keyed by the name they were given at creation. DestroyTheEnd and the Close
	/// methods remove entries under the same keys.
	/// </summary>
	public Dictionary<string, GameObject> headgearText = new Dictionary<string, GameObject>();
	
	/// <summary>
	/// Objects that make up the HP display. SetHP adds to this list without duplicates, and
	/// DestroyTheEnd removes the label from it.
	/// </summary>
	public List<GameObject> HpText = new List<GameObject>();
	
	public string mTextHPText = string.Empty;
	
	public float mTextMsgShowTimer = 5;

    [HideInInspector]
    public DisplayEffectMCOwner MoFaDun;

    [HideInInspector]
    public SkillSound _SkillSound;

    [HideInInspector]
    public mHeroSound _mHeroSound;
    
    [HideInInspector]
    public AttackSound _AttackSound;

    private GameObject titleName;

    private Transform MyTransform;

    private GameObject gangsName;

    private UILabel gangsNameLabel;
	
	private tk2dSprite YuanshenLevelLabel;
	
	public Vector3 mPlayerTitlePos = new Vector3(26.59f, 108f, -1.5f);

	public void Show_YuanShenLevel(int Level)
	{
		YuanshenLevel.name = "YuanShenLevel";
		headgearText["YuanShenLevel"] = YuanshenLevel;
		if (YuanshenLevel.transform.parent != MyTransform)
		{
			YuanshenLevel.transform.parent = MyTransform;
		}
		YuanshenLevel.transform.localScale = new Vector3(100.0f, 100.0f, 100.0f);
		YuanshenLevel.SetActive(true);
		if (YuanshenLevelLabel == null)
		{
			YuanshenLevelLabel = YuanshenLevel.GetComponent<tk2dSprite>();
		}
		// The sprite is named after the level and changes only if the collection has that name;
		// otherwise the previous sprite stays.
		if (YuanshenLevelLabel.Collection.IsValidSpriteName(Level.ToString()))
		{
			YuanshenLevelLabel.SetSprite(Level.ToString());
		}
        headgearPos();
	}
	/// <summary>
	/// 角色头上的文字内容
	/// </summary>
	/// <param name="str">团体名字</param>
	/// <param name="color">字符串要显示的颜色</param>
	public void Show_gangsName(string str, int color)
	{
		if (gangsName == null)
		{
            gangsName = UnityEngine.Object.Instantiate(headgeaPrefab) as GameObject;
			gangsName.name = "gangsName";
            headgearText[gangsName.name] = gangsName;
			gangsName.transform.parent = MyTransform;
			gangsName.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		}
		if (gangsNameLabel == null)
		{
			gangsNameLabel = gangsName.GetComponent<UILabel>();
			gangsNameLabel.fontSize = 34;
			gangsNameLabel.effectStyle = UILabel.Effect.Outline;
			gangsNameLabel.effectDistance = new Vector2(1, 1);
			// color is packed as 0xRRGGBB. For example, 0xFF8000 gives (1, 0.502, 0). The colour
			// is applied only when the label is first fetched, so later calls keep the first
			// colour.
			float r = ((color >> 16) & 0xff);
			float g = ((color >> 8) & 0xff);
			float b = (color & 0xff);
			gangsNameLabel.color = new Color(r / 255, g / 255, b / 255);
		}
		gangsNameLabel.text = str;
        headgearPos();
	}

    /// <summary>
    /// 隐藏结社名称
    /// </summary>
    public void Close_gangsName()
    {
        if(gangsName == null)
        {
            return;
        }
        UnityEngine.Object.Destroy(gangsName);
        gangsName = null;
        gangsNameLabel = null;
        if (headgearText.ContainsKey("gangsName"))
        {
            this.headgearText.Remove("gangsName");
        }
        headgearPos();
    }

	public void Show_title(string titleType)
	{
		if (titleName == null)
		{
			titleName = UnityEngine.Object.Instantiate(TitlePrefab) as GameObject;
            titleName.name = "title";
            headgearText[titleName.name] = titleName;
			titleName.transform.parent = MyTransform;
		}
		// Only "0", "1" and "2" set a sprite and scale. Any other string keeps the object with its
		// previous sprite.
		switch(titleType)
		{
		case "0":
			titleName.GetComponent<tk2dSprite>().SetSprite("huangchengchengzhu");
			titleName.transform.localScale = new Vector3(21.0f, 21.0f, 1.0f);
			break;
		case "1":
			titleName.GetComponent<tk2dSprite>().SetSprite("wulinmengzhu");
			titleName.transform.localScale = new Vector3(18.0f, 18.0f, 1.0f);
			break;
		case "2":
			titleName.GetComponent<tk2dSprite>().SetSprite("huangchengxunzhang");
			titleName.transform.localScale = new Vector3(11.0f, 11.0f, 1.0f);
			break;
		}
        headgearPos();
	}

    public void Close_title()
    { 
        if(titleName == null)
        {
            return;
        }
        UnityEngine.Object.Destroy(titleName);
        titleName = null;
        if (headgearText.ContainsKey("title"))
        {
            this.headgearText.Remove("title");
        }
        headgearPos();
    }

    public void headgearPos()
    {
        // All head-top layout is delegated to TitleSorter, so every show or close method here
        // calls this afterwards.
        TitleSorter.AdjustTitle(this, this.mParam);
    }

    public GameObject GetTitleObj()
    {
        return titleName;
    }

    public GameObject GetGangsNameObj()
    { 
        return gangsName;
    }
	#endregion
	
	#region Hilder's Level
    public void CheckMedalLevel(uint id)
    {
        // The lookup is deferred by 0.2 seconds before SetMedalLevel runs.
        StartCoroutine(WaitCheckMedalLevel(id));
    }

    private IEnumerator WaitCheckMedalLevel(uint id)
    {
        yield return new WaitForSeconds(0.2f);
        SetMedalLevel(id);
	}

    private void SetMedalLevel(uint id)
    {
        // For the map target, the icon comes from the equipped item at position -16, looked up in
        // mItemDesp2. For other characters it comes from their ghost's mInsignia, and 0 shows
        // nothing. The icon is closed only when map data is missing.
        if (DisplayMap.mTarget != null && DisplayMap.mTarget.mParam == id)
        {
            lock (Global.mInterClient.mMainCharacter.mItems)
            {
                foreach (InterMsg.InterItem item in Global.mInterClient.mMainCharacter.mItems.Values)
                {
                    if (item.mPosition == -16)
                    {
                        lock (Global.mInterClient.mItemDesp2)
                        ShowMedalIcon(Global.mInterClient.mItemDesp2[item.mTypeID].mIconID);
                        return;
                    }
                }
            }
        }
        else 
        {
            if(Global.mInterClient.mMap != null && Global.mInterClient.mMap.mGhosts != null)
            {
                lock (Global.mInterClient.mMap.mGhosts)
                {
                    if (Global.mInterClient.mMap.mGhosts.ContainsKey(id.ToString()))
                    {
                        InterMsg.InterGhost g = Global.mInterClient.mMap.mGhosts[id.ToString()];
                        if (g != null)
                        {
                            if (g.mInsignia != 0)
                                ShowMedalIcon(g.mInsignia);
                        }
                    }
                }
            }
            else
                CloseMedalIcon();
        }
    }

    private void ShowMedalIcon(int MedalTypeId)
    {
        if (MedalTypeId <= 0)
        {
            MedalSprite.gameObject.SetActive(false);
            return;
        }

        // Ids above 81000 are lowered in steps of 1000 until they are at most 81000. For example,
        // 83500 becomes 80500.
        while (MedalTypeId > 81000)
        {
            MedalTypeId -= 1000;
        }

        MedalSprite.SetSprite(MedalTypeId.ToString());
        MedalSprite.gameObject.SetActive(true);
       
        headgearPos();	
	}

    private void CloseMedalIcon()
    {
        MedalSprite.gameObject.SetActive(false);
	}
	
	public void CheckSetStarLevel()
	{
		StartCoroutine(WaitSetStarLevel());
	}
	
	private IEnumerator WaitSetStarLevel()
	{
		yield return new WaitForSeconds(0.2f);
		CheckStarLevel();
	}
	
	public void CheckStarLevel()
	{
        if (  Global.mInterClient == null ||  Global.mInterClient.mMap == null)
            return;
        if (mIsMain && Global.mInterClient.mMainCharacter == null)
            return;

		InterMsg.InterGhost g;
		lock (Global.mInterClient.mMap.mGhosts)
		{
			if (!mIsMain && !Global.mInterClient.mMap.mGhosts.ContainsKey(mParam.ToString()))
			{
				return;
			}
		if (mIsMain)
		{
			g = Global.mInterClient.mMainCharacter;
		}
		else
		{
			g = Global.mInterClient.mMap.mGhosts[mParam.ToString()];
		}
		}
		// Stars start at five gems. Show_setStar handles levels 5 to 9; a higher level shows the
		// star object with its previous sprite and leaves isSetStar unchanged.
		if (g.mGemStone >= 5)
		{
			Show_setStar(g.mGemStone);
		}
		else
		{
			Close_setStar();
		}
	}

	public void Show_setStar(int Level)
	{
		switch (Level)
		{
		
		case 5:
			setStar.SetSprite("wumang");
			isSetStar = true;
			break;
		
		case 6:
			setStar.SetSprite("liuhe");
			isSetStar = true;
			break;
		
		case 7:
			setStar.SetSprite("qiyao");
			isSetStar = true;
			break;
		
		case 8:
			setStar.SetSprite("bamianweifeng");
			isSetStar = true;
			break;
		
		case 9:
			setStar.SetSprite("jiutianlanyue");
			isSetStar = true;
			break;
		}
		setStar.gameObject.SetActive(true);
        headgearPos();
	}
	
    public void Close_setStar()
    {
        setStar.SetSprite("default");
        setStar.gameObject.SetActive(false);
        isSetStar = false;
        headgearPos();
    }
	#endregion

	public void StartMountTimer()
	{
		mCanMount = false;
		// The name-based StopCoroutine cancels a running timer, so every call restarts the full
		// 5.5-second window.
		StopCoroutine("MountTimer");
		StartCoroutine("MountTimer");
	}

	private IEnumerator MountTimer()
	{
		yield return new WaitForSeconds(5.5f);	
		mCanMount = true;
		// When the lockout ends, the main character asks to mount again.
		if (mIsMain)
			Global.mInterClient.OperatorMount(1, 0);
	}

    #region 处理2D贴图
    private void InitTk2dSprite()
    {
        InitTk2dSpriteImpl(Clothing_sprite);
        InitTk2dSpriteImpl(Weapon_sprite);
        InitTk2dSpriteImpl(Wing_sprite);
        InitTk2dSpriteImpl(Mount_sprite);
        InitTk2dSpriteImpl(mEffect);
    }

    private void InitTk2dSpriteImpl(tk2dSprite sprite)
    {
        sprite.SetSprite(DisplayMap.GameItem, "default");
        sprite.Build();
    }

    private void DestroyTk2dSprite()
    {
        DestroyTk2dSpriteImpl(Clothing_sprite);
        DestroyTk2dSpriteImpl(Weapon_sprite);
        DestroyTk2dSpriteImpl(Wing_sprite);
        DestroyTk2dSpriteImpl(Mount_sprite);
        DestroyTk2dSpriteImpl(mEffect);
    }

    private void DestroyTk2dSpriteImpl(tk2dSprite sprite)
    {
        // Releases the sprite's mesh and hides the object, leaving it on the "default" frame for
        // the next InitTk2dSprite.
        sprite.SetSprite(DisplayMap.GameItem, "default");
        sprite.GetComponent<MeshFilter>().mesh = null;
        UnityEngine.Object.Destroy(sprite.mesh);
        sprite.mesh = null;
		sprite.gameObject.SetActive(false);
    }
    #endregion

	public bool IsOnMount()
	{
        // Returns false while the model is missing, and true only for the mounted poses 8 and 9.
        if (mPlayer == null)
            return false;

        if (mPlayer.Action == 8)
		{
			return true;
		}
		else if (mPlayer.Action == 9)
		{
			return true;
		}
		return false;
	}

	public int GetClothID()
	{
        // Dress slot 0, the slot a type-0 Dress call writes.
        return mPlayer.mDress[0];
	}
}
