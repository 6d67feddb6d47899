/*
 * Plays an owner animation that follows the owner player, then an end animation on the target
 * named by paramID, both on one cloned attack-effect object placed at the target. The object's
 * DisplayEffectMapFly links back here, so it drives TheUpdate. When the owner animation completes,
 * the object is reactivated and the end animation starts. When the end animation completes, the
 * object is returned, completion is reported and both stages are destroyed.
 */
using UnityEngine;

/// <summary>
/// 配合目标移动特效->目标尾部结束特效
/// </summary>
public class DisplayEffectOwnerTarget : DisplayEffect
{
    private DisplayEffectMapFly mMapFly;
    private DisplayObjectPlayer target;

    public DisplayEffectMCOwner mOwner = new DisplayEffectMCOwner();
    public DisplayEffectMCTarget mTarget = new DisplayEffectMCTarget();
    
    public void Display_EffectOwnerTarget(Eff param)
    {
        Display_Effect(param);
        mOwner.Display_EffectMCOwner(param, 1);
        mTarget.Display_EffectMCTarget(param, 2);
    }

    public override void TheInit()
    {
        base.TheInit();
        target = DisplayMap.mLayerMid.find_object(mParam.paramID) as DisplayObjectPlayer;
        GameObject atk = GameMsgReceive.CloneAttackEffect(true);
        atk.transform.parent = Global.mGameReceive.transform;
        
        if (target != null)
        {
            atk.transform.localPosition = target.transform.localPosition;
        }
        tk2dSprite comp = atk.GetComponent<tk2dSprite>();
        mMapFly = atk.GetComponent<DisplayEffectMapFly>();
        mMapFly._OwnerTarget = this;
        mOwner.isAddEffect = false;
        mOwner.EffectObj = comp;
        mTarget.isAddEffect = false;
        mTarget.EffectObj = comp;
        mOwner.completeCallBack = processComplete1;
        mTarget.completeCallBack = processComplete2;
        mOwner.TheInit();
        mTarget.TheInit();
    }

    public override void TheUpdate()
    {
        // The owner is looked up on every tick; once it is gone, the effect finishes at once
        // through processComplete2.
        DisplayObjectPlayer obj = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
        if (obj == null)
        {
            processComplete2();
            return;
        }
        Vector3 vec = obj.gameObject.transform.localPosition;
        mOwner.Draw(null, (int)vec.x, (int)vec.y);
        if(target != null)
        {
            // The pixel y is negated for drawing. Without a target, the tile is converted
            // directly, so tile (3, 4) gives (144, -128).
            mTarget.Draw(null, target.mPixelPositionX, -target.mPixelPositionY);
        }
        else
        {
            mTarget.Draw(null, mParam.paramX * 48, -mParam.paramY * 32);
        }

        mOwner.TheUpdate();
        mTarget.TheUpdate();
    }

    public override void start()
    {
        mOwner.start();
        base.start();
    }

    private void processComplete1()
    {
        // Both stages use the same object, so it is switched back on before the end stage starts.
        mTarget.EffectObj.gameObject.SetActive(true);
        mTarget.start();

    }

    private void processComplete2()
    {
        mMapFly.DestroyMaterial();

        mMapFly.gameObject.SetActive(false);
        GameMsgReceive.DestroyAttackEffect(mMapFly.gameObject);
        base.DispatchComplete(mOwner.EffectObj);
        target = null;

        DestroyTheEnd();
    }

    public override void DestroyTheEnd()
    {
        mOwner.DestroyTheEnd();
        mOwner = null;
        mTarget.DestroyTheEnd();
        mTarget = null;
        base.DestroyTheEnd();
    }
}
