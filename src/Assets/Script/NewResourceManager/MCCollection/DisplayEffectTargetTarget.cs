/*
 * Plays two animations in sequence at the player named by paramID, both on one cloned
 * attack-effect object placed at that player. The object's DisplayEffectMapFly links back here and
 * drives TheUpdate. TheUpdate draws both animations at the target's pixel position, or at the
 * paramX/paramY tile when no target was found. When the first animation completes, the shared
 * object is reactivated and the second starts; when the second completes, the object is returned,
 * completion is reported and both are destroyed.
 */
using UnityEngine;

public class DisplayEffectTargetTarget : DisplayEffect
{
    private DisplayEffectMapFly mMapFly;
    private DisplayObjectPlayer target;
    public DisplayEffectMCTarget mTarget1 = new DisplayEffectMCTarget();
    public DisplayEffectMCTarget mTarget2 = new DisplayEffectMCTarget();

    public void Display_EffectTargetTarget(Eff param)
    {
        Display_Effect(param);
        mTarget1.Display_EffectMCTarget(param, 1);
        mTarget2.Display_EffectMCTarget(param, 2);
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
        mMapFly._TargetTarget = this;
        mTarget1.isAddEffect = false;
        mTarget1.EffectObj = comp;
        mTarget2.isAddEffect = false;
        mTarget2.EffectObj = comp;
        mTarget1.completeCallBack = processComplete1;
        mTarget2.completeCallBack = processComplete2;
        mTarget1.TheInit();
        mTarget2.TheInit();
    }

    public override void TheUpdate()
    {
        if (target != null)
        {
            // The pixel y is negated for drawing. The tile fallback uses 48 by 32 pixels, so tile
            // (2, 1) gives (96, -32).
            mTarget1.Draw(null, target.mPixelPositionX, -target.mPixelPositionY);
            mTarget2.Draw(null, target.mPixelPositionX, -target.mPixelPositionY);
        }
        else
        {
            mTarget1.Draw(null, mParam.paramX * 48, -mParam.paramY * 32);
            mTarget2.Draw(null, mParam.paramX * 48, -mParam.paramY * 32);
        }

        mTarget1.TheUpdate();
        mTarget2.TheUpdate();
    }

    public override void start()
    {
        // Only the first animation is started here; the second waits for processComplete1.
        mTarget1.start();
        base.start();
    }

    private void processComplete1()
    {
        mTarget2.EffectObj.gameObject.SetActive(true);
        mTarget2.start();


    }
    private void processComplete2()
    {
        mMapFly.DestroyMaterial();

        mMapFly.gameObject.SetActive(false);
        GameMsgReceive.DestroyAttackEffect(mMapFly.gameObject);
        // mTarget1 and mTarget2 hold the same sprite, so reporting with either one passes the same
        // object.
        base.DispatchComplete(mTarget1.EffectObj);
        target = null;
        DestroyTheEnd();
    }

    public override void DestroyTheEnd()
    {
        mTarget1.DestroyTheEnd();
        mTarget1 = null;
        mTarget2.DestroyTheEnd();
        mTarget2 = null;
        base.DestroyTheEnd();
    }
}
