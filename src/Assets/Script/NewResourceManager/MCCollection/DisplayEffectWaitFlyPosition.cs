/// <summary>
/// Two-method contract for per-frame updates and final teardown of an effect.
/// </summary>
public interface DisplayEffectWaitFlyPosition
{
    void TheUpdate();
    void DestroyTheEnd();
}
