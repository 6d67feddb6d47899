/*
 * A display object of map-item type that draws its attached effect clip every frame while the clip
 * plays.
 */
using UnityEngine;

public class DisplayObjectEffect : DisplayPixesObject
{
    [HideInInspector]
    public DisplayEffectMC mEffectMC;

    void Awake()
    {
        mObjectType = (int)ObjectType.OBJECT_MAPITEM;
    }

    void Update()
    {
        render();
    }

    public override void render()
    {
        if (mEffectMC != null && mEffectMC.mPlayFlag)
        {
            mEffectMC.Draw(this, 0, 0);
        }
        base.render();
    }

    public override void DestroyTheEnd(bool _destroy)
    {
        // The clip is dropped before base teardown, so render stops drawing it.
        mEffectMC = null;
        base.DestroyTheEnd(_destroy);
    }
}
