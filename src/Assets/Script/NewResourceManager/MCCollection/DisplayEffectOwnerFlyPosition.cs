/*
 * Chains three animations on one cloned attack-effect object: an owner animation, a flight, and an
 * end animation at a fixed point. Each stage's completion callback starts the next stage. The
 * object's DisplayEffectMapFly component holds a back reference, so its FixedUpdate drives
 * TheUpdate, which draws all three stages at TargetTransform and then updates them.
 */
using UnityEngine;

/// <summary>
/// 头部图片->尾部特效->固定点消失
/// </summary>
public class DisplayEffectOwnerFlyPosition : DisplayEffect
{
    private DisplayEffectMapFly mMapFly;
    private Vector3 TargetTransform;
    public DisplayEffectMCOwner mOwner = new DisplayEffectMCOwner();
    public DisplayEffectMCFlyPosition mFly = new DisplayEffectMCFlyPosition();
    public DisplayEffectMCAirPosition mPosition = new DisplayEffectMCAirPosition();
    
    public void Display_EffectOwnerFlyPosition(Eff param)
    {
        Display_Effect(param);
        mOwner.Display_EffectMCOwner(param, 1);
        mFly.Display_EffectMCFlyPosition(param, 2);
        mPosition.Display_EffectMCAirPosition(param, 3);
    }
    
    public override void TheInit()
    {
        base.TheInit();

        DisplayObjectPlayer target = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
        // With no owner player, the method returns before any object is cloned or any callback is
        // set.
        if (target == null)
            return;
        GameObject atk = GameMsgReceive.CloneAttackEffect(true);
        atk.transform.parent = Global.mGameReceive.transform;
        // The start point is the owner's position minus half the clothing sprite's local offset,
        // so an owner at (100, -200, 0) with clothing at (0, 60, 0) gives (100, -230, 0).
        atk.transform.localPosition = target.gameObject.transform.localPosition - target.Clothing_sprite.gameObject.transform.localPosition /2 ;
        TargetTransform = target.gameObject.transform.localPosition - target.Clothing_sprite.gameObject.transform.localPosition /2 ;
        tk2dSprite comp = atk.GetComponent<tk2dSprite>();
        mMapFly = atk.GetComponent<DisplayEffectMapFly>();
        mMapFly._OwnerFlyPosition = this;

        mOwner.completeCallBack = processComplete1;
        mFly.completeCallBack = processComplete2;
        mPosition.completeCallBack = processComplete3;

        // All stages share the one sprite placed here, so the stages are told not to add their own
        // effect to the map.
        mOwner.isAddEffect = false;
        mOwner.EffectObj = comp;
        mFly.EffectObj = comp;
        mPosition.isAddEffect = false;
        mPosition.EffectObj = comp;

        // The stages are initialized only after the shared sprite and the callbacks are in place.
        mOwner.TheInit();
        mFly.TheInit();
        mPosition.TheInit();
    }

    public override void DestroyTheEnd()
    {
        mOwner.DestroyTheEnd();
        mOwner = null;
        mFly.DestroyTheEnd();
        mFly = null;
        mPosition.DestroyTheEnd();
        mPosition = null;
        base.DestroyTheEnd();
    }

    public override void TheUpdate()
    {
        mOwner.Draw(null, (int)TargetTransform.x, (int)TargetTransform.y);
        mFly.Draw(null, (int)TargetTransform.x, (int)TargetTransform.y);
        mPosition.Draw(null, (int)TargetTransform.x, (int)TargetTransform.y);

        mOwner.TheUpdate();
        mFly.TheUpdate();
        mPosition.TheUpdate();
        base.TheUpdate();
    }

    public override void start()
    {
        mOwner.start();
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
        TargetTransform = new Vector3(mMapFly.transform.localPosition.x, mMapFly.transform.localPosition.y, -200);
        mPosition.start();
    }
    private void processComplete3()
    {
        //处理尾部特效完成事件
        mMapFly.gameObject.SetActive(false);
        // The object is hidden and handed back before completion is reported; after that all
        // stages are destroyed.
        GameMsgReceive.DestroyAttackEffect(mMapFly.gameObject);
        base.DispatchComplete(mPosition.EffectObj);
        DestroyTheEnd();
    }
}
