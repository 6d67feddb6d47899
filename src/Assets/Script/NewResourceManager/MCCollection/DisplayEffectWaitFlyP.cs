/*
 * Wraps a single flight animation, built with resource index 2, as a DisplayEffectWaitFlyPosition
 * that DisplayEffectMapFly can hold and drive. Init is forwarded to the flight, and TheUpdate
 * skips it once DestroyTheEnd has cleared mFly.
 */
using UnityEngine;

public class DisplayEffectWaitFlyP : DisplayEffect, DisplayEffectWaitFlyPosition
{

    public DisplayEffectMCFlyPosition mFly = new DisplayEffectMCFlyPosition();

    public void Display_EffectWaitFlyP(Eff param)
    {

        mFly.Display_EffectMCFlyPosition(param, 2);

    }

    public override void TheInit()
    {
        base.TheInit();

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
        if (mFly != null)
        {
            mFly.TheUpdate();
        }
        base.TheUpdate();

    }

    public override void start()
    {

        base.start();
    }

}
