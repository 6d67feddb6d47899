/*
 * Plays a flying attack effect from a player. Display_EffectWaitFlyT sets up this effect and the
 * inner fly. TheInit clones an attack sprite at the owner's position and registers the fly with
 * the owner, and TheUpdate and start forward to the fly. When the fly completes, processComplete
 * reports the sprite and tears everything down, unregistering the fly and passing the clone to
 * GameMsgReceive.DestroyAttackEffect.
 */
using UnityEngine;

public class DisplayEffectWaitFlyT : DisplayEffect
{
    public DisplayEffectMCFlyTarget mFly = new DisplayEffectMCFlyTarget();

    private DisplayObjectPlayer mOwner;
    private GameObject mEffect;

    public void Display_EffectWaitFlyT(Eff param)
    {
        Display_Effect(param);
        mFly.Display_EffectMCFlyTarget(param, 2);
    }

    public override void TheInit()
    {
        base.TheInit();
        mOwner = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
        if (mOwner == null)
        {
            // Without an owner player, no sprite is cloned and the fly is neither initialized nor
            // registered.
            return;
        }
        mEffect = GameMsgReceive.CloneAttackEffect(true);
        mEffect.transform.parent = Global.mGameReceive.transform;
        mEffect.transform.localPosition = mOwner.gameObject.transform.localPosition;
        mFly.EffectObj = mEffect.GetComponent<tk2dSprite>();
        mFly.completeCallBack = processComplete;
        mFly.TheInit();
        mOwner.add_effect(mFly);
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
        if (mFly != null)
        {
            mFly.start();
        }
        base.start();
    }

    private void processComplete()
    {
        DispatchComplete(mFly.EffectObj);
        DestroyTheEnd();
    }

    public override void DestroyTheEnd()
    {
        if (mFly != null)
        {
            if (mOwner != null)
            {
                mOwner.remove_effect(mFly);
            }
            mFly.DestroyTheEnd();
            // mFly is set to null, so a second teardown and any later TheUpdate or start call skip
            // it.
            mFly = null;
        }
        if (mEffect != null)
        {
            mEffect.SetActive(false);
            GameMsgReceive.DestroyAttackEffect(mEffect);
            mEffect = null;
        }
        mOwner = null;
        base.DestroyTheEnd();
    }
}
