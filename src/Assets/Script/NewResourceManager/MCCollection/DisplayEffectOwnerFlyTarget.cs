/*
 * Plays a three-stage effect on one cloned attack sprite: an owner stage, then a flight stage,
 * then a target stage, each started by the previous stage's completion callback. TheInit must run
 * before TheUpdate, because it finds the owner and target players, places the sprite at the owner
 * and wires up the callbacks. Each update draws all three stages at one shared anchor position.
 * When the flight ends, the anchor moves to the target. When the target stage finishes, completion
 * is dispatched and everything is torn down.
 */
using UnityEngine;

/// <summary>
/// 头部图片->头部特效->飞行特效->可指定目标的尾部特效->可指定目标的尾部结束特效
/// </summary>
public class DisplayEffectOwnerFlyTarget : DisplayEffect
{
    private DisplayEffectMapFly mMapFly;
    private Vector3 TargetTransform;
    private DisplayObjectPlayer target;
    public DisplayEffectMCOwner mOwner = new DisplayEffectMCOwner();
    public DisplayEffectMCFlyTarget mFly = new DisplayEffectMCFlyTarget();
    public DisplayEffectMCTarget mTarget = new DisplayEffectMCTarget();
    
    public void Display_EffectOwnerFlyTarget(Eff param)
    {
        Display_Effect(param);
        // All stages read the same Eff and differ only in the stage number passed.
        mOwner.Display_EffectMCOwner(param, 1);
        mFly.Display_EffectMCFlyTarget(param, 2);
        mTarget.Display_EffectMCTarget(param, 3);
    }

    public override void TheInit()
    {
        target = DisplayMap.mLayerMid.find_object(mParam.paramID) as DisplayObjectPlayer;
        
        GameObject atk = GameMsgReceive.CloneAttackEffect(true);
        atk.transform.parent = Global.mGameReceive.transform;
        
        DisplayObjectPlayer owner = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
        if (owner != null)
        {
            atk.transform.localPosition = owner.gameObject.transform.localPosition;
        }
        // If no owner is found, the anchor stays at the clone's default local position.
        TargetTransform = atk.transform.localPosition;
        tk2dSprite comp = atk.GetComponent<tk2dSprite>();

        mMapFly = atk.GetComponent<DisplayEffectMapFly>();
        // Gives the fly component a back-reference to this effect.
        mMapFly._OwnerFlyTarget = this;

        mOwner.completeCallBack = processComplete1;
        mFly.completeCallBack = processComplete2;
        mTarget.completeCallBack = processComplete3;

        mOwner.isAddEffect = false;
        // All three stages draw into the same tk2dSprite, so they share one visible object.
        mOwner.EffectObj = comp;
        mFly.EffectObj = comp;
        mTarget.isAddEffect = false;
        mTarget.EffectObj = comp;

        mOwner.TheInit();
        mFly.TheInit();
        mTarget.TheInit();
        
        mFly.mCurrentDir = 0;
        // A Direction of 4 or less gives -1 and a higher one gives -2, so Direction 6 yields -2; a
        // missing owner also gives -1.
        mTarget.mCurrentDir = (owner == null || owner.mPlayer.Direction <= 4) ? -1 : -2;
    }

    public override void TheUpdate()
    {
        // Positions are truncated to int, so an anchor x of 12.7 draws at 12.
        mOwner.Draw(null, (int)TargetTransform.x, (int)TargetTransform.y);
        mFly.Draw(null, (int)TargetTransform.x, (int)TargetTransform.y);
        mTarget.Draw(null, (int)TargetTransform.x, (int)TargetTransform.y);

        mOwner.TheUpdate();
        mFly.OnlyFlyDrawForFireBall();
        mFly.TheUpdate();
        mTarget.TheUpdate();
        base.TheUpdate();
    }

    public override void start()
    {
        mOwner.start();
        // Only the owner stage starts here; the flight and target stages start from the callbacks.
        base.start();
    }


    private void processComplete1()
    {
        //处理头部特效完成事件
        mFly.start();
    }

    private void processComplete2()
    {
        //处理飞行特效完成事件
        if (target != null)
        {
            TargetTransform = new Vector3(target.gameObject.transform.localPosition.x, target.gameObject.transform.localPosition.y, 0);
        }
        else
        {
            // Without a target, the target stage plays where the fly object ended up.
            TargetTransform = mMapFly.transform.localPosition;
        }
        mTarget.start();
    }
    private void processComplete3()
    {
        //处理尾部特效完成事件
        base.DispatchComplete(mTarget.EffectObj);
        // Completion is dispatched first, because DestroyTheEnd sets mTarget to null.
        DestroyTheEnd();
    }

    public override void DestroyTheEnd()
    {
        mOwner.DestroyTheEnd();
        mOwner = null;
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
