/*
 * Plays an effect attached to the player whose ID is in paramID. When isAddEffect is set, TheInit
 * hands this effect to that player, and DestroyTheEnd looks the player up again to detach it
 * before the base teardown.
 */
using UnityEngine;

/// <summary>
/// 地图目标特效
/// </summary>
public class DisplayEffectMCTarget : DisplayEffectMC
{
    public bool isAddEffect = true;  //飞行过程中的特效是否添加到地图中
    
    public void Display_EffectMCTarget(Eff param, int resID)
    {
        Display_EffectMC(param, resID);
    }
    
    public override void TheInit()
    {
        base.TheInit();
        if(!isAddEffect)
            return;
        DisplayObjectPlayer obj = DisplayMap.mLayerMid.find_object(mParam.paramID) as DisplayObjectPlayer;
        if (obj != null)
            obj.add_effect(this);

    }
    
    public override void DestroyTheEnd()
    {
        DisplayObjectPlayer obj = DisplayMap.mLayerMid.find_object(mParam.paramID) as DisplayObjectPlayer;
        if (obj != null)
            obj.remove_effect(this);
        base.DestroyTheEnd();
    }
}
