/*
 * Plays one animation at the player named by paramID on a cloned attack-effect object, redrawing
 * it at the player's pixel position on each tick so it follows the player. The object's
 * DisplayEffectMapFly links back here and drives TheUpdate. On completion the object is hidden and
 * returned, completion is reported, and the animation is destroyed.
 */
using UnityEngine;

/// <summary>
/// 目标跟随移动特效
/// </summary>
public class DisplayEffectTarget : DisplayEffect
{
    private DisplayEffectMapFly mMapFly;
    private Vector3 TargetTransform;
    private DisplayObjectPlayer target;

    public DisplayEffectMCTarget mTarget = new DisplayEffectMCTarget();

    public void Display_EffectTarget(Eff param)
    {
        Display_Effect(param);
        mTarget.Display_EffectMCTarget(param, 1);
    }

    public override void TheInit()
    {
        base.TheInit();

        GameObject atk = GameMsgReceive.CloneAttackEffect(true);
        atk.transform.parent = Global.mGameReceive.transform;
        target = DisplayMap.mLayerMid.find_object(mParam.paramID) as DisplayObjectPlayer;

        if (target != null)
        {
            // If no target is found, TargetTransform keeps its default zero vector, so the object
            // starts at its parent's origin.
            TargetTransform = target.transform.localPosition;
        }
        atk.transform.localPosition = TargetTransform;
        tk2dSprite comp = atk.GetComponent<tk2dSprite>();
        mMapFly = atk.GetComponent<DisplayEffectMapFly>();
        mMapFly._Target = this;
        mTarget.isAddEffect = false;
        mTarget.EffectObj = comp;
        mTarget.completeCallBack = processComplete1;
        mTarget.TheInit();
    }

    public override void TheUpdate()
    {
        if (target != null)
        {
            mTarget.Draw(null, target.mPixelPositionX, -target.mPixelPositionY);
        }
        else
        {
            // Without a target, the tile from paramX and paramY is drawn at 48 by 32 pixels per
            // tile, with y negated.
            mTarget.Draw(null, mParam.paramX * 48, -mParam.paramY * 32);
        }

        mTarget.TheUpdate();
    }

    public override void start()
    {
        mTarget.start();
        base.start();
    }

    private void processComplete1()
    {
        mMapFly.DestroyMaterial();

        mMapFly.gameObject.SetActive(false);
        GameMsgReceive.DestroyAttackEffect(mMapFly.gameObject);

        mMapFly = null;
        base.DispatchComplete(mTarget.EffectObj);
        target = null;
        DestroyTheEnd();
    }

    public override void DestroyTheEnd()
    {
        mTarget.DestroyTheEnd();
        mTarget = null;
        base.DestroyTheEnd();
    }
}
