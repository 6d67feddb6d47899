/// <summary>
/// Plays an effect tied to a player: TheInit finds the owner by mParam.ownerID, copies its
/// direction, clones its effect at 2.5, registers with it and starts, and DestroyTheEnd unregisters
/// first. Without an owner, only base initialization runs.
/// </summary>
public class DisplayEffectYeManChongZhuang : DisplayEffectMC
{
    private DisplayObjectPlayer mOwner;

    public void Display_EffectYeManChongZhuang(Eff param)
    {
        Display_EffectMC(param, 1);
    }

    public override void TheInit()
    {
        base.TheInit();
        mOwner = DisplayMap.mLayerMid.find_object(mParam.ownerID) as DisplayObjectPlayer;
        if (mOwner == null)
        {
            return;
        }
        mCurrentDir = mOwner.mPlayer.mCurrentDir;
        EffectObj = mOwner.CloneEffect(2.5f);
        completeCallBack = DestroyTheEnd;
        mOwner.add_effect(this);
        start();
    }

    public override void DestroyTheEnd()
    {
        if (mOwner != null)
        {
            mOwner.remove_effect(this);
            mOwner = null;
        }
        base.DestroyTheEnd();
    }
}
