/*
 * Plays skill animations on the map, built on DisplayEffectMC, which loads a frame animation at
 * "e/{resID}/{mResID}", advances one frame per TheUpdate and places a tk2dSprite in Draw. The
 * composite effects (fire wall, fly, fly-to-target, hall fire) own several such parts and chain
 * them through completeCallBack: one part finishing starts the next, or reports completion with
 * DispatchComplete. A Display_* method sets up each effect. TheInit then creates or clones
 * sprites, start begins playback, TheUpdate runs every frame, and DestroyTheEnd deactivates
 * sprites and passes cloned objects to GameMsgReceive.DestroyAttackEffect. Map tiles are scaled by
 * 48 horizontally and 32 vertically, with y negated when drawn.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DisplayEffectFireWall : DisplayEffect {
	public DisplayEffectMCOwner mOwner;
	
	public List<DisplayEffectMCPosition> mPositions = new List<DisplayEffectMCPosition>();
	
	/// <summary>
	/// Read together by index, X_DIFF and Y_DIFF give tile offsets (0,-1), (-1,0), (0,0), (1,0) and
	/// (0,1): the centre tile and its four neighbours. The five fire tiles therefore form a plus
	/// shape around paramX, paramY.
	/// </summary>
	private static int[] X_DIFF = new int[]{0,-1, 0,1, 0};
	private static int[] Y_DIFF = new int[]{-1,0, 0,0, 1};
		
	public void Display_EffectFireWall(Eff param)
    {   
		Display_Effect(param);
		
		mOwner = new DisplayEffectMCOwner();
		mOwner.Display_EffectMCOwner(param,1);	
		
		// One position part is made per X_DIFF/Y_DIFF entry. mForHuoqiang stores that index for
		// TheInit to read, and every part gets the same mLoop of 26.
		for(int i=0; i < 5; i++)
		{
			DisplayEffectMCPosition position = new DisplayEffectMCPosition();
			position.Display_EffectMCPosition(param,2);
			position.mLoop = 2*13;
			position.mForHuoqiang = i;
			mPositions.Add(position);
		}
	}
	
	
	public override void TheInit()
    {   
		base.TheInit();
		
		// Only the first tile reports completion. When it finishes, processComplete3 ends the
		// whole effect and tears down all five tiles at once, whatever the other four have
		// reached.
		if(mPositions.Count > 0)
		{
			mPositions[0].completeCallBack = processComplete3;
		}
		
		// The owner animation plays first, and its completion (processComplete1) is what starts
		// the tiles.
		mOwner.completeCallBack = processComplete1;
		mOwner.TheInit();
		
		Transform parenTransform = Global.mGameReceive.transform;
		DisplayObjectPlayer owner = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
		// With no owner player found, the owner part's EffectObj stays null.
		tk2dSprite overEffect = owner != null ? owner.CloneEffect(0.7f) : null;
		mOwner.EffectObj = overEffect;
		
		GameObject obj = null;
		
		foreach(DisplayEffectMCPosition position in mPositions)
		{
			position.isAddEffect = false;
			obj = GameMsgReceive.CloneAttackEffect(false);
            obj.transform.parent = parenTransform;
			// Example: paramX 10, paramY 5 and index 1 (offset -1,0) give localPosition (432,
			// -160, -200).
			obj.transform.localPosition = new Vector3((mParam.paramX + X_DIFF[position.mForHuoqiang])*48,
			                                          -((mParam.paramY + Y_DIFF[position.mForHuoqiang])*32),-200);
			
			DisplayEffectMapFly flyObj = obj.GetComponent<DisplayEffectMapFly>();
			// Links the fly component of the cloned object back to this tile part and records its
			// starting position.
			flyObj._MCPosition = position;
			flyObj.startPos = obj.transform.localPosition;
			
			tk2dSprite effect = obj.GetComponent<tk2dSprite>() as tk2dSprite;
			position.EffectObj = effect;
			
			position.TheInit();
		}
		// obj still holds the last clone after the loop, so only the last tile gets the looping
		// AudioSource with the _10217 clip, and one sound plays for the whole wall.
		if(obj != null) {
			obj.AddComponent<AudioSource>();
			obj.GetComponent<AudioSource>().clip = Global.mGameReceive.GetComponent<GameMsgReceive>()._SkillSound._10217;
			obj.GetComponent<AudioSource>().loop = true;
		}
		
	}
	
	/// <summary>
	/// Releases the owner part and any tiles still in mPositions. After processComplete3 has run,
	/// the list is already empty and the loop does nothing.
	/// </summary>
	public override void DestroyTheEnd()
    {   
		mOwner.DestroyTheEnd();
		mOwner = null;
		
		foreach(DisplayEffectMCPosition position in mPositions)
		{
			// The AudioSource added in TheInit is removed before the object is passed to
			// DestroyAttackEffect.
			UnityEngine.Object.Destroy(position.EffectObj.GetComponent<AudioSource>());
			position.EffectObj.gameObject.SetActive(false);
			GameMsgReceive.DestroyAttackEffect(position.EffectObj.gameObject);
			
			position.DestroyTheEnd();
		}
		mPositions.Clear();
		
		base.DestroyTheEnd();
	}
	
	
	public override void TheUpdate()
    {   
		mOwner.TheUpdate();
		
		for(int i = 0; i < mPositions.Count; i++)
		{
			mPositions[i].TheUpdate();
		}
		
		base.TheUpdate();
	}
	
	public override void start()
    {   
		mOwner.start();
		
		base.start();
    }
	
	/// <summary>
	/// Once the owner finishes, every tile is started. If there are no tiles, the effect completes
	/// at once with the owner's sprite.
	/// </summary>
	private void processComplete1()
	{
		if(mPositions.Count > 0) {
			foreach(DisplayEffectMCPosition position in mPositions)
			{
				position.start();
			}	
		}
		else{
			DispatchComplete(mOwner.EffectObj);
		}
	}
	
	/// <summary>
	/// Completion is dispatched first, with the owner's sprite. Each tile's object is then
	/// deactivated and released and the list is cleared, so a later DestroyTheEnd skips the tiles.
	/// </summary>
	private void processComplete3()
	{
		DispatchComplete(mOwner.EffectObj);
		foreach(DisplayEffectMCPosition position in mPositions)
		{
			UnityEngine.Object.Destroy(position.EffectObj.GetComponent<AudioSource>());
			position.EffectObj.gameObject.SetActive(false);
			GameMsgReceive.DestroyAttackEffect(position.EffectObj.gameObject);
			
			position.DestroyTheEnd();
		}
		mPositions.Clear();
	}
}


/// <summary>
/// A single projectile: one DisplayEffectMCFlyTarget part flies on a cloned attack effect object,
/// and when it ends it releases that object and then itself.
/// </summary>
public class DisplayEffectFly : DisplayEffect
{
	private DisplayEffectMapFly mMapFly;
	/// <summary>
	/// The cloned object carrying the projectile sprite. processComplete2 releases it and sets it
	/// to null.
	/// </summary>
	private GameObject Effect;
	
	public DisplayEffectMCFlyTarget mFly = new DisplayEffectMCFlyTarget();
	
	public void Display_EffectFly(Eff param)
	{
		Display_Effect(param);
		
		mFly.Display_EffectMCFlyTarget(param,2);
	}
	
	public override void TheInit()
    {   
		DisplayObjectPlayer owner = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
		Effect = GameMsgReceive.CloneAttackEffect(true);
        Effect.transform.parent = Global.mGameReceive.transform;
		// Without an owner player, the clone keeps whatever local position it had after parenting.
		if(owner != null)
			Effect.transform.localPosition = owner.gameObject.transform.localPosition;
		
		tk2dSprite skillObj = Effect.GetComponent<tk2dSprite>() as tk2dSprite;
		mMapFly = Effect.GetComponent<DisplayEffectMapFly>();
		// Registers this effect on the clone's DisplayEffectMapFly component through _OnlyFly.
		mMapFly._OnlyFly = this;
		
		mFly.completeCallBack = processComplete2;
		
		mFly.EffectObj = skillObj;
		mFly.TheInit();
	}
	
	public override void DestroyTheEnd()
    {   
		mFly.DestroyTheEnd();
		mFly = null;

		base.DestroyTheEnd();
	}
	
	public override void TheUpdate()
    {
		// OnlyFlyDraw places the sprite for the current mStep before TheUpdate advances it, so
		// each frame shows the step reached on the previous update.
		mFly.OnlyFlyDraw();
		mFly.TheUpdate();

		base.TheUpdate();
	}
	
	public override void start()
    {   
		mFly.start();
		
		base.start();
    }
	
	/// <summary>
	/// The order matters: mFly.EffectObj is read for DispatchComplete before DestroyTheEnd sets
	/// mFly to null.
	/// </summary>
	private void processComplete2()
	{	
		Effect.SetActive(false);
		GameMsgReceive.DestroyAttackEffect(Effect);
		Effect = null;
		
		DispatchComplete(mFly.EffectObj);
		DestroyTheEnd();
	}
	
}


/// <summary>
/// A projectile followed by an impact. mFly flies from owner to target, then mTarget plays where
/// the flight ended, and both parts draw on one shared sprite.
/// </summary>
public class DisplayEffectFlyTarget : DisplayEffect
{
	private DisplayEffectMapFly mMapFly;
	/// <summary>
	/// The local position both parts are drawn at. It starts at the owner's position and moves to
	/// the target, or to the flying object, when the flight ends.
	/// </summary>
	private Vector3 TargetTransform;
	private DisplayObjectPlayer target;
	
	public DisplayEffectMCFlyTarget mFly = new DisplayEffectMCFlyTarget();
	public DisplayEffectMCTarget mTarget = new DisplayEffectMCTarget();
	
	
	
	public void Display_EffectOwnerFlyTarget(Eff param)
	{
		Display_Effect(param);
		
		mFly.Display_EffectMCFlyTarget(param,2);
		mTarget.Display_EffectMCTarget(param,3);
	}
	
	public override void TheInit()
    {
		target = DisplayMap.mLayerMid.find_object(mParam.paramID) as DisplayObjectPlayer;
 
		GameObject Effect = GameMsgReceive.CloneAttackEffect(true);
        Effect.transform.parent = Global.mGameReceive.transform;
		
		DisplayObjectPlayer owner = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
		if(owner != null)
		{
			Effect.transform.localPosition = owner.gameObject.transform.localPosition;
			TargetTransform = owner.gameObject.transform.localPosition;
		}

		tk2dSprite skillObj = Effect.GetComponent<tk2dSprite>() as tk2dSprite;
		mMapFly = Effect.GetComponent<DisplayEffectMapFly>();
		mMapFly._FlyTarget = this;
		
		mFly.completeCallBack = processComplete2;
		mTarget.completeCallBack = processComplete3;
		
		mFly.EffectObj = skillObj;
		mTarget.isAddEffect = false;
		mTarget.EffectObj = skillObj;
		mFly.TheInit();
		mTarget.TheInit();
		// These directions are set after TheInit and override what mFly.TheInit took from the
		// owner. mTarget gets -2 when the owner's Direction exceeds 4, and -1 otherwise, including
		// when no owner is found.
		mFly.mCurrentDir = 0;
		mTarget.mCurrentDir = (owner != null && owner.mPlayer.Direction > 4) ? -2: -1;
		

	}
	
	public override void TheUpdate()
    {
		// Both Draw calls receive TargetTransform, but mFly's Draw (from
		// DisplayEffectMCFlyPosition) ignores x and y and interpolates its own position.
		// OnlyFlyDrawForFireBall then repositions the shared sprite again.
		mFly.Draw(null, (int)TargetTransform.x, (int)TargetTransform.y);
		mTarget.Draw(null, (int)TargetTransform.x, (int)TargetTransform.y);
		
		mFly.OnlyFlyDrawForFireBall();
		mFly.TheUpdate();
		mTarget.TheUpdate();

		base.TheUpdate();
	}
	
	public override void start()
    {   
		mFly.start();
		
		base.start();
    }
	
	/// <summary>
	/// When the flight ends, the impact is placed at the target's current local position, or at the
	/// flying object if the target was not found. mTarget is then shown and started.
	/// </summary>
	private void processComplete2()
	{
		if(target != null) {
			TargetTransform = new Vector3(target.gameObject.transform.localPosition.x, target.gameObject.transform.localPosition.y , 0);
		}else {
			TargetTransform = mMapFly.transform.localPosition;
		}
		
		mTarget.EffectObj.gameObject.SetActive(true);
		mTarget.start();
	}
	
	private void processComplete3()
	{
		DestroyTheEnd();
	}
	
	/// <summary>
	/// Both parts are destroyed first. The flying object's material is then released and the object
	/// deactivated and passed to DestroyAttackEffect, and base.DestroyTheEnd runs last.
	/// </summary>
	public override void DestroyTheEnd()
    {   
		mFly.DestroyTheEnd();
		mFly = null;
		
		mTarget.DestroyTheEnd();
		mTarget = null;
		
		mMapFly.DestroyMaterial();
		mMapFly.gameObject.SetActive(false);
		GameMsgReceive.DestroyAttackEffect(mMapFly.gameObject);
		mMapFly = null;

		base.DestroyTheEnd();
	}
}


/// <summary>
/// An owner animation plus five fire parts, meant to sit one to five steps ahead of the owner along
/// its current direction.
/// </summary>
public class DisplayEffectHallFire : DisplayEffect
{
	public DisplayEffectMCOwner mOwner = new DisplayEffectMCOwner();
	public DisplayEffectMCAirPosition mFire1 = new DisplayEffectMCAirPosition();
	public DisplayEffectMCAirPosition mFire2 = new DisplayEffectMCAirPosition();
	public DisplayEffectMCAirPosition mFire3 = new DisplayEffectMCAirPosition();
	public DisplayEffectMCAirPosition mFire4 = new DisplayEffectMCAirPosition();
	public DisplayEffectMCAirPosition mFire5 = new DisplayEffectMCAirPosition();
	
	
	public void Display_EffectHallFire(Eff param)
	{
		Display_Effect(param);
		
		mOwner.Display_EffectMCOwner(param,1);
		
		mFire1.Display_EffectMCAirPosition(param,2);
		mFire2.Display_EffectMCAirPosition(param,2);
		mFire3.Display_EffectMCAirPosition(param,2);
		mFire4.Display_EffectMCAirPosition(param,2);
		mFire5.Display_EffectMCAirPosition(param,2);
	}
	
	public override void TheInit()
    {   
		base.TheInit();
		
		DisplayObjectPlayer tmpObject = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
		Vector2 pos = new Vector2();
		
		mOwner.TheInit();
		
		mFire1.TheInit();
		// Fire n is set with NextPosition(dir, n, false) for n from 1 to 5. With no owner player
		// found, every set_position call is skipped.
		if(tmpObject != null)
		{
			pos = tmpObject.NextPosition(tmpObject.mPlayer.mCurrentDir, 1, false);
			mFire1.mObj.set_position((int)pos.x, (int)pos.y);
		}
		
		mFire2.TheInit();
		if(tmpObject != null)
		{
			pos = tmpObject.NextPosition(tmpObject.mPlayer.mCurrentDir, 2, false);
			mFire2.mObj.set_position((int)pos.x, (int)pos.y);
		}
		
		mFire3.TheInit();
		if(tmpObject != null)
		{
			pos = tmpObject.NextPosition(tmpObject.mPlayer.mCurrentDir, 3, false);
			mFire3.mObj.set_position((int)pos.x, (int)pos.y);
		}
		
		mFire4.TheInit();
		if(tmpObject != null)
		{
			pos = tmpObject.NextPosition(tmpObject.mPlayer.mCurrentDir, 4, false);
			mFire4.mObj.set_position((int)pos.x, (int)pos.y);
		}
		
		mFire5.TheInit();
		if(tmpObject != null)
		{
			pos = tmpObject.NextPosition(tmpObject.mPlayer.mCurrentDir, 5, false);
			mFire5.mObj.set_position((int)pos.x, (int)pos.y);
		}
	}
	
	public override void DestroyTheEnd()
    {   
		mOwner.DestroyTheEnd();
		mOwner = null;
		
		mFire1.DestroyTheEnd();
		mFire1 = null;
		
		mFire2.DestroyTheEnd();
		mFire2 = null;
		
		mFire3.DestroyTheEnd();
		mFire3 = null;
		
		mFire4.DestroyTheEnd();
		mFire4 = null;
		
		mFire5.DestroyTheEnd();
		mFire5 = null;
		
		
		base.DestroyTheEnd();
	}
	
	public override void TheUpdate()
    {   
		mOwner.TheUpdate();
		mFire1.TheUpdate();
		mFire2.TheUpdate();
		mFire3.TheUpdate();
		mFire4.TheUpdate();
		mFire5.TheUpdate();
		
		base.TheUpdate();
	}
	
	/// <summary>
	/// The fire parts are not started here, because DisplayEffectMCAirPosition.TheInit starts each
	/// one itself.
	/// </summary>
	public override void start()
    {   
		mOwner.start();
		
		base.start();
    }
	
}


public class DisplayEffectLaunchedMount: DisplayEffectMC
{
	/// <summary>
	/// Builds an Eff whose owner and parameter ids are both param, and starts whatever
	/// DisplayEffectFactory returns. Nothing plays if it returns null.
	/// </summary>
	public static void PlayMountEffect(uint param) //坐骑升级特效
	{
		Eff eff = new Eff();
		eff.skill_name = "LaunchedMount";
		eff.skill_type = 10000;
		eff.ownerID = param;
		eff.paramID = param;

		DisplayEffect effect = DisplayEffectFactory.BuildEffect(eff);
		if(effect != null)
		{
			effect.start();
		}
	}


	private float Sp_time = 0f;
    /// <summary>
    /// Sp_time accumulates elapsed time, mTick marks the next fixed step, and mGap is the step
    /// length in seconds.
    /// </summary>
    private float mTick;	
	private float mGap = 0.03f;
	public bool isAddEffect = true;
	
	public void Display_EffectLaunchedMount(Eff param, int resID)
	{
		Display_EffectMC(param, resID);
	}
	
	public override void TheInit()    
	{
		base.TheInit();
		// With isAddEffect false, only the animation is loaded and the effect is not attached to
		// the player.
		if(!isAddEffect) {
			return ;
		}
		
		DisplayObjectPlayer player = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
			
		if(player != null)
		{
			mCurrentDir = player.mPlayer.mCurrentDir;
			player.add_effect(this);
		}
	}
	
	public override void TheUpdate()
    {   
		// Dividing by Time.timeScale undoes the scaling in Time.deltaTime, so the effect keeps
		// real-time speed when the game is slowed or sped up. Example: deltaTime 0.05 at timeScale
		// 0.5 adds 0.1.
		Sp_time += Time.deltaTime/Time.timeScale;
		
        // Runs as many 0.03 s animation steps as the accumulated time allows. Example: from mTick
        // 0 with Sp_time 0.1, steps run at 0, 0.03, 0.06 and 0.09, so four frames advance and
        // mTick ends at 0.12.
        while (mTick < Sp_time)
        {
			base.TheUpdate();
        	mTick += mGap;	
        }
	}
	
	public override void DestroyTheEnd()
    {  
		DisplayObjectPlayer player = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
			
		if(player != null)
		{
			player.remove_effect(this);
		}
		
		base.DestroyTheEnd();
    }	
}

public class DisplayEffectLevelUp: DisplayEffectMC
{
	private float Sp_time = 0f;
    private float mTick;	
	private float mGap = 0.04f;
	public bool isAddEffect = true;
	
	public void Display_EffectLevelUp(Eff param, int resID)
	{
		Display_EffectMC(param, resID);
	}
	
	public override void TheInit()    
	{
		base.TheInit();
		if(!isAddEffect) {
			return ;
		}
		
		DisplayObjectPlayer player = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
			
		if(player != null)
		{
			// The animation is drawn on a sprite cloned from the player with CloneEffect(2.5f).
			// When the animation completes, the effect calls its own DestroyTheEnd and so detaches
			// from the player.
			EffectObj = player.CloneEffect(2.5f);
			
			completeCallBack = DestroyTheEnd;
			mCurrentDir = player.mPlayer.mCurrentDir;
			player.add_effect(this);
		}
	}
	
	public override void TheUpdate()
    {   
		// Unlike the mount effect, this uses scaled time, so Time.timeScale changes its speed.
		// Steps of 0.04 s give 25 frames per game second.
		Sp_time += Time.deltaTime; 
		
        while (mTick < Sp_time)
        {
			base.TheUpdate();
        	mTick += mGap;	
        }
	}
	
	public override void DestroyTheEnd()
    {  
		DisplayObjectPlayer player = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
			
		if(player != null)
		{
			player.remove_effect(this);
		}
		
		base.DestroyTheEnd();
    }	
}

/// <summary>
/// Base for single animated parts. It holds the animation, current frame, direction and remaining
/// loop count, and renders one frame per Draw onto EffectObj.
/// </summary>
public class DisplayEffectMC : DisplayEffect
{
	public InterSource.DisplayAnim mAnim;
    public int mResID;
	/// <summary>
	/// mLoop is how many times the animation plays before completion. While mLoopLock is set, the
	/// count does not go down and the animation keeps repeating.
	/// </summary>
	public int mLoop;
	public int mCurrentDir;
	public int mCurrentFrame;
	public bool mLoopLock;
	
	public tk2dSprite EffectObj;
	
	
	public void Display_EffectMC(Eff param,int resID)
	{
		mResID = resID;
		mLoop = 1;
		Display_Effect(param);
	}
	
	public override void TheInit()    
	{
		bool isEquipEffect = false;
		if(mParam.resID == 10000 || mParam.resID == 602)
		{
			isEquipEffect = true;
		}
		
		if(DisplayMap.mAnimLoader != null)
		{
			// Example: mParam.resID 412 with mResID 2 loads "e/412/2". When DisplayMap.mAnimLoader
			// is null, no animation is loaded: Draw then does nothing, and TheUpdate only runs the
			// base update.
			mAnim = DisplayMap.mAnimLoader.LoadAnim("e/" + mParam.resID + "/" + mResID, isEquipEffect, false);
		}
	}
	
	public override void DestroyTheEnd()
    {
		// Only owner effects have their renderer material destroyed. In Unity, reading
		// Renderer.material yields a per-renderer instance, and that instance is destroyed here.
		if(isOwnerEffect && EffectObj != null)
		{
			Renderer r = EffectObj.GetComponent<Renderer>();
			if(r != null && r.material != null)
			{
				UnityEngine.Object.Destroy(r.material);
				r.material = null;
			}
			
		}
		if(EffectObj != null)
		{
			EffectObj.gameObject.SetActive(false);
		}
		
		base.DestroyTheEnd();
    }
	
	public override void TheUpdate()
    {   
		if (!mPlayFlag)
            return;

        if (mAnim != null)
        {
        	// On reaching mFrameCount, a loop is used up unless locked. If loops remain, the frame
        	// returns to 0; otherwise completion is dispatched and mCurrentFrame stays past the
        	// last frame. Example: with mLoop 1 and a 10-frame animation, completion comes on the
        	// tenth update.
        	mCurrentFrame++;
	        if (mCurrentFrame >= mAnim.mFrameCount)
	        {
	        	if(!mLoopLock) {
	        		mLoop--;	
	        	}
	        	
	        	if (mLoop <= 0) {
					
					DispatchComplete(EffectObj); 
	        	} else { 
	        		mCurrentFrame = 0;
	        	}
	        }
	 	}
		
		base.TheUpdate();
	}
	
	/// <summary>
	/// Renders the current frame at local (x, y). When EffectObj is null, a sprite is cloned from
	/// owner, so a caller passing a null owner must set EffectObj beforehand.
	/// </summary>
	public virtual void Draw(DisplayPixesObject owner, int x, int y)
	{
        if (!mPlayFlag)
            return;

        int index = 0;
        if (mAnim != null)
        {
        	if(EffectObj == null && owner.mEffect != null)
			{
				EffectObj = owner.CloneEffect(2.5f);
			}
			
        	int dir = mCurrentDir;
        	int frame = mCurrentFrame;
            // Negative directions use frame set 0.
            index = mAnim.GetIndex(dir < 0 ? 0 : dir, frame);

            if (index >= 0 && mAnim.GetGameObjectLocal() != null)
            {
            	int id = index; 
                int px = mAnim.mVDD.getPX(id);
            	int py = mAnim.mVDD.getPy(id);
                // offsetX and offsetY work out to px and py, the frame's stored offsets.
                int offsetX = 24 - (24 - px);
            	int offsetY = 16 - (16 - py);
            	
            	// The mirrored case covers directions above 4, direction -2, or resID 10000, but
            	// never resID 602. The sprite turns 180 degrees about Y and offsetX becomes 48 -
            	// px, so px 10 gives 38.
            	if((dir > 4 || dir == -2 || mParam.resID == 10000) && mParam.resID != 602)
            	{
            		EffectObj.transform.localPosition = new Vector3(x + offsetX, y - offsetY, -0.003f);
            		EffectObj.transform.localEulerAngles = new Vector3(0, 180, 0);        			
	            	offsetX += (24 - px) * 2;
            	}
            	else
            	{
            		EffectObj.transform.localEulerAngles = Vector3.zero;
            	}
            	
				Vector2 n = Vector2.zero;
				
				// For a sprite named "MoFaDun", owner is cast to DisplayObjectPlayer. The loop is
				// locked while mMofadun is set, keeping the animation repeating, and the sprite is
				// raised 20 units while the player is mounted.
				if(EffectObj.gameObject.name.Equals("MoFaDun") && owner != null)
				{
					DisplayObjectPlayer player = (DisplayObjectPlayer)owner;
					if(player.mMofadun) {
						mLoopLock = true;
						EffectObj.gameObject.SetActive(true);
					} else {
						mLoopLock = false;
					}
					
					if(player.IsOnMount())
					{
						n = new Vector2(0, 20);
					}
				}
				
            	EffectObj.transform.localPosition = new Vector3(x + offsetX + n.x, y - offsetY + n.y, 0);
            	ChangeEffectLayer();
            	ChangeIm(mAnim.GetGameObjectLocal(), index, EffectObj);
            }
        }
	}
	
	/// <summary>
	/// A different atlas sets the scale to (100, 100, 1) before switching. An id that is not valid
	/// in atlasData leaves the previous sprite shown. The object is activated unless resID is 412.
	/// </summary>
	protected void ChangeIm(tk2dSpriteCollectionData atlasData, int id, tk2dSprite Effect)
    {
		if (atlasData == null || Effect == null)
			return;
		
		if(Effect.Collection != atlasData)
        {
			Effect.transform.localScale = new Vector3(100, 100, 1);	
        }

        if(atlasData.IsValidSpriteId (id))
        {
        	Effect.SetSprite(atlasData, id.ToString());
        }

		if(!Effect.gameObject.activeSelf && mParam.resID != 412)
		{
			Effect.gameObject.SetActive(true);
		}
    }
	
	protected void ChangeEffectLayer()
	{
		// Hands the sprite's transform to SkillPositionController.ChangePosition, keyed by resID.
		SkillPositionController.ChangePosition(mParam.resID, EffectObj.transform);
	}
	
	
}



/// <summary>
/// A part drawn at a fixed map tile on its own cloned attack effect object. It starts itself as
/// soon as TheInit runs.
/// </summary>
public class DisplayEffectMCAirPosition : DisplayEffectMC
{
	private DisplayEffectMapFly mMapFly;
	public Vector3 TargetTransform;
	private GameObject Effect;
	
	public DisplayObjectEffect mObj;
	private int mStep;
	
	public bool isAddEffect = true;
	
	public void Display_EffectMCAirPosition(Eff param,int resID)
	{
		Display_EffectMC(param, resID);
	}
	
	public override void TheInit()    
	{
		
		base.TheInit();
		
		if(!isAddEffect) {
			return ;
		}
		
		Effect = GameMsgReceive.CloneAttackEffect(true);
        Effect.transform.parent = Global.mGameReceive.transform;
		// Example: paramX 3 and paramY 4 give (144, 128, -200). y is stored positive here and
		// negated by Draw.
		Vector3 PositionTransform = new Vector3(mParam.paramX * 48, mParam.paramY * 32, -200);
		Effect.transform.localPosition = PositionTransform;
		
		TargetTransform = PositionTransform;

		tk2dSprite skillObj = Effect.GetComponent<tk2dSprite>();
		mMapFly = Effect.GetComponent<DisplayEffectMapFly>();
		mMapFly._MCAirPosition = this;
		
		EffectObj = skillObj;
		start();
	}
	
	public override void TheUpdate()
    {
		if(isAddEffect) {
			Draw(null,(int)TargetTransform.x, (int)TargetTransform.y);
		}
		
		
		mStep++;
		
		// Anticipates the completion that base.TheUpdate is about to dispatch: if the next frame
		// reaches mFrameCount, the loop is unlocked and this is the last loop, the cloned object
		// is released before completion fires.
		if(mCurrentFrame+1 >= mAnim.mFrameCount && isAddEffect && !mLoopLock && (mLoop-1) <= 0 && Effect != null)
		{
			Effect.SetActive(false);
			GameMsgReceive.DestroyAttackEffect(Effect);
			Effect = null;
		}
		
		base.TheUpdate();
	}
	
	/// <summary>
	/// With isAddEffect, the stored TargetTransform.y is drawn negated. Otherwise y passes through
	/// unchanged, since base gets -(-y).
	/// </summary>
	public override void Draw(DisplayPixesObject owner, int x, int y)
	{
		int dx;
		if(isAddEffect){
			dx = (int)TargetTransform.y;
		}else {
			dx = -y;
		}

		base.Draw(owner, x, -dx);
	}
	
	public override void DestroyTheEnd()
    {   
		mObj = null;

		base.DestroyTheEnd();
	}
}

/// <summary>
/// Moves a sprite in a straight line from the owner's tile to (paramX, paramY) over mStepCount
/// updates, turned to face the direction of travel.
/// </summary>
public class DisplayEffectMCFlyPosition : DisplayEffectMC
{
	public int mStep = 0;
	public int mStepCount = 0;
	public int mSourceX = 0;
	public int mSourceY = 0;
	public int mDestX = 0;
	public int mDestY = 0;
	
	public void Display_EffectMCFlyPosition(Eff param,int resID)
	{
		Display_EffectMC(param, resID);
	}
	
	public override void TheInit()    
	{
		mStep = 0;
		mStepCount = 10;
		mSourceX = 0;
		mSourceY = 0;
		
		DisplayObjectPlayer player = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
		if(player != null)
		{
			mSourceX = player.mLogicPositionX * 48;
			// The start is the owner's logical tile raised 30 units. With no owner found, it is
			// (0, 0).
			mSourceY = player.mLogicPositionY * 32 - 30;
		}

		mDestX = mParam.paramX * 48;
		mDestY = mParam.paramY * 32;

		base.TheInit();
	}
	
	public override void DestroyTheEnd()
    {
		base.DestroyTheEnd();
	}
	
	public override void TheUpdate()
    {
		if (!mPlayFlag)
            return;
		
		mCurrentFrame++;
        // The animation loops only once mAnim reports loaded, and loops never end the effect.
        // Completion comes when mStep reaches mStepCount, after 10 updates, and base.TheUpdate is
        // not called.
        if (mAnim.mLoaded && mCurrentFrame >= mAnim.mFrameCount)
        {
        	mCurrentFrame = 0;
        }
        
		mStep++;
		
		if(mStep >= mStepCount)
		{
			DispatchComplete(EffectObj);
		}
		
	}
	
	public override void Draw(DisplayPixesObject owner, int x, int y)
	{
        if (!mPlayFlag)
            return;
		
		
		if(mStepCount < 1)
			mStepCount = 1;
		// Linear interpolation in integers, for example source (0, 0), destination (480, 320) and
		// step 5 of 10 give (240, 160). mStepCount is kept at least 1, so the division cannot be
		// by zero.
		int dx = ((mDestX - mSourceX) * mStep/ Mathf.Max(1, mStepCount));
		int dy = ((mDestY - mSourceY) * mStep/ Mathf.Max(1, mStepCount));
		dx = mSourceX + dx;
		dy = mSourceY + dy;
		
		mAnim.mRoateEnable = true;
		// atan2 gives the travel angle, and the PI/2 term turns the sprite a quarter circle from
		// it.
		mAnim.mRoate = Mathf.Atan2((mDestY - mSourceY), (mDestX - mSourceX)) + Mathf.PI/2;

		base.Draw(owner, dx, -dy);

	}
	
	public void OnlyFlyDraw()
	{
        if (!mPlayFlag)
            return;
		
		if(mStepCount < 1)
			mStepCount = 1;
		
		int dx = ((mDestX - mSourceX) * mStep/ Mathf.Max(1, mStepCount));
		int dy = ((mDestY - mSourceY) * mStep/ Mathf.Max(1, mStepCount));
		dx = mSourceX + dx;
		// y is negated because map tile y grows downward while local positions grow upward.
		dy = (mSourceY + dy)*-1;
		
		int id = mAnim.GetIndex(0, mCurrentFrame);
		float rot = (float)(Mathf.Atan2((mDestY - mSourceY), (mDestX - mSourceX)) + Mathf.PI/2);

		// Rotation pivots on the point half the width across and three fifths of the height down.
		// (width, -height) is rotated by -rot, and gx, gy are the gap between that point and its
		// rotated copy, added to the position.
		float width = mAnim.mVDD.getWidth(id)/2;
		float height = mAnim.mVDD.getHeight(id) * 3 / 5;
		
		float size = Mathf.Sqrt(width * width + height * height);
		float startAngle = Mathf.Atan2(height, width)*-1;
		float offsetAngle = startAngle + rot*-1;
		float Wa = size*Mathf.Cos(offsetAngle);
		float Ha = size*Mathf.Sin(offsetAngle);
		
		float gx = width - Wa;
		float gy = -height - Ha;
		
		int px = mAnim.mVDD.getPX(id);
        int py = mAnim.mVDD.getPy(id);
		
		int offsetX = px + 30;
		int offsetY = py + 30;
		
		float bx = dx + offsetX;
		float by = dy - offsetY;
		bx += gx;
		by += gy;
		
		//skill obj.
		EffectObj.transform.localEulerAngles = new Vector3(0,0, rot*-180/Mathf.PI);
		EffectObj.transform.localPosition = new Vector3(bx, by, 0);
        ChangeEffectLayer();
		ChangeIm(mAnim.GetGameObjectLocal(), id, EffectObj);
	}
	
	public void OnlyFlyDrawForFireBall()
	{
        if (!mPlayFlag)
            return;
		
		if(mStepCount < 1)
			mStepCount = 1;
		
		int disx = ((mDestX - mSourceX) * mStep/ Mathf.Max(1, mStepCount));
		int disy = ((mDestY - mSourceY) * mStep/ Mathf.Max(1, mStepCount));
		
		int id = mAnim.GetIndex(0, mCurrentFrame);
		float rot = (float)(Mathf.Atan2((mDestY - mSourceY), (mDestX - mSourceX)) + Mathf.PI/2);
		float rot2 = rot*-1;
		int px = mAnim.mVDD.getPX(id);
        int py = mAnim.mVDD.getPy(id);
        int offsetdx = px;
		int offsetdy = -py;
		
		// The frame offset (px, -py) is rotated by -rot before the travelled distance is added, so
		// the offset turns with the projectile.
		float tmpx = offsetdx*Mathf.Cos(rot2) - offsetdy*Mathf.Sin(rot2);
		float tmpy = offsetdy*Mathf.Cos(rot2) + offsetdx*Mathf.Sin(rot2);
		
		tmpx = mSourceX + tmpx + disx;
		tmpy = -mSourceY + tmpy - disy;
		
		float w1 = mAnim.mVDD.getWidth(id);
		float dtour = rot;
		// Moves rot into [0, 2*PI): atan2 plus PI/2 can fall as low as just above -PI/2.
		if(dtour < 0){
			dtour = 2*Mathf.PI + dtour;
		}
		
		w1 = 63;
		
		// With w1 fixed at 63, the factors are 50.4 and 25.2. Example: flying right, rot is PI/2,
		// so offsetX = 50.4*sin(PI/4), about 35.6, offsetY = 0 + 25.2, and the sprite turns -90
		// degrees.
		float offsetX = w1*0.8f * Mathf.Sin(dtour/2);
		float offsetY = Mathf.Abs(Mathf.Cos(dtour)*w1*0.8f );
		offsetY += w1*0.4f*Mathf.Abs(Mathf.Sin(dtour));
		
		tmpx += offsetX;
		tmpy += offsetY;
		//skill obj.
		EffectObj.transform.localPosition = new Vector3(tmpx, tmpy, 0);
		EffectObj.transform.localEulerAngles = new Vector3(0,0, rot*-180/Mathf.PI);
        ChangeEffectLayer();
		ChangeIm(mAnim.GetGameObjectLocal(), id, EffectObj);
	}
}

/// <summary>
/// A flying part whose destination becomes the target player's tile when that player is found.
/// </summary>
public class DisplayEffectMCFlyTarget : DisplayEffectMCFlyPosition
{
	
	public void Display_EffectMCFlyTarget(Eff param,int resID)
	{
		Display_EffectMCFlyPosition(param, resID);
	}
	
	public override void TheInit()    
	{
		// base.TheInit must run first. It resets mDestX and mDestY to the param tile, which the
		// target's MoveX/MoveY tile then overrides; with no target, the param tile stays.
		base.TheInit();
		
		DisplayObjectPlayer target = DisplayMap.mLayerMid.find_object(mParam.paramID) as DisplayObjectPlayer;
		if(target != null) {
			mDestX = target.MoveX() * 48;
			mDestY = target.MoveY() * 32;
		}
		
		DisplayObjectPlayer owner = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
		if(owner != null) {
			mCurrentDir = owner.mPlayer.mCurrentDir;
		}

	}
	
	public override void TheUpdate()
    {   
		if (!mPlayFlag)
            return;
		
		base.TheUpdate();
	}
	
	public override void Draw(DisplayPixesObject owner, int x, int y)
	{
		base.Draw(owner, x, y);
	}
}

/// <summary>
/// A part registered on the owner player with add_effect and removed again in DestroyTheEnd.
/// Setting isOwnerEffect makes DisplayEffectMC.DestroyTheEnd destroy its material.
/// </summary>
public class DisplayEffectMCOwner : DisplayEffectMC
{	
	public bool isAddEffect = true;
	
	public void Display_EffectMCOwner(Eff param,int resID)
	{
		Display_EffectMC(param, resID);
		
		isOwnerEffect = true;
	}
	
	public override void TheInit()    
	{
		base.TheInit();
		
		// With isAddEffect false, the part is never registered on the player.
		if(!isAddEffect) {
			return ;
		}
		
		DisplayObjectPlayer player = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
			
		if(player != null)
		{
			mCurrentDir = player.mPlayer.mCurrentDir;
			player.add_effect(this);
		}
	}
	
	public override void DestroyTheEnd()
    {   
		DisplayObjectPlayer player = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
			
		if(player != null)
		{
			player.remove_effect(this);
		}
		
		base.DestroyTheEnd();
    }
}
