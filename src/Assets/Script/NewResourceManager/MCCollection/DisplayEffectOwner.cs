/*
 * Single-stage effect on the player named by ownerID. TheInit gives the owner animation an effect
 * cloned from that player. When the animation completes, processComplete1 reports completion with
 * that effect object and tears everything down. Updates and start reach the owner animation before
 * the base class.
 */
using UnityEngine;

public class DisplayEffectOwner : DisplayEffect
{
    public DisplayEffectMCOwner mOwner = new DisplayEffectMCOwner();
    
    public void Display_EffectOwner(Eff param)
    {
        Display_Effect(param);
        mOwner.Display_EffectMCOwner(param, 1);
    }

    public override void TheInit()
    {
        base.TheInit();
        DisplayObjectPlayer target = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
        if (target != null)
            mOwner.EffectObj = target.CloneEffect(2.5f);
        mOwner.completeCallBack = processComplete1;
        mOwner.TheInit();
    }

    public override void DestroyTheEnd()
    {
        mOwner.DestroyTheEnd();
        mOwner = null;
        base.DestroyTheEnd();
    }

    public override void TheUpdate()
    {
        mOwner.TheUpdate();
        base.TheUpdate();
    }

    public override void start()
    {
        mOwner.start();
        base.start();
    }

    private void processComplete1()
    {
        base.DispatchComplete(mOwner.EffectObj);
        DestroyTheEnd();
    }
}
