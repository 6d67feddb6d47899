/*
 * Component on a cloned attack-effect object that drives whichever composite effect currently owns
 * the object. An effect class claims the object by setting one of the back-reference fields.
 * FixedUpdate then forwards updates to the first non-null reference in a fixed order, throttled by
 * a TimeInterval against the main player's update gap, and DestroyTheEnd forwards teardown in the
 * same order. Init clears every reference and resets the sprite so the object can be handed to a
 * new effect. A separate five-second cooldown is tracked with Unix-second timestamps.
 */
using UnityEngine;
using System;

public class DisplayEffectMapFly : MonoBehaviour
{
	private TimeInterval mTimeInterval = null;
	
    public tk2dSprite mSprite;
    public Vector3 startPos = Vector3.zero;

    public DisplayEffectOwnerFlyTarget _OwnerFlyTarget = null;
    public DisplayEffectFlyTarget _FlyTarget = null;
    public DisplayEffectOwnerFlyPosition _OwnerFlyPosition = null;
    public DisplayEffectOwnerTarget _OwnerTarget = null;
    public DisplayEffectTargetTarget _TargetTarget = null;
    public DisplayEffectTarget _Target = null;
    public DisplayEffectOwnerPosition _OwnerPosition = null;
    public DisplayEffectFly _OnlyFly = null;
    public DisplayEffectMCAirPosition _MCAirPosition = null;
    public DisplayEffectMCPosition _MCPosition = null;
    public DisplayEffectWaitFlyPosition _WaitFlyPosition = null;

    /// <summary>
    /// Unix time in seconds when BeginCD was last called; zero means no cooldown has been started.
    /// </summary>
    private long mBeginCDTime = 0;

    public void BeginCD()
    {
        mBeginCDTime = GetTimeStamp();
    }

    public bool IsCDOver()
    {
        if (mBeginCDTime == 0)
            return true;
        long now = GetTimeStamp();
        long gap = now - mBeginCDTime;
        // Counted in whole seconds, so a cooldown begun at 100 is over from timestamp 105.
        return gap >= 5;
    }

    /// <summary>
    /// Start creates the interval timer that FixedUpdate relies on.
    /// </summary>
    private void Start()
	{
		mTimeInterval = new TimeInterval();
		mTimeInterval.StartTime();
	}

    public void Init()
    {
        _OwnerFlyTarget = null;
        _FlyTarget = null;
        _OwnerFlyPosition = null;
        _OwnerTarget = null;
        _TargetTarget = null;
        _Target = null;
        _OwnerPosition = null;
        _MCAirPosition = null;
        _MCPosition = null;
        _WaitFlyPosition = null;

        _OnlyFly = null;
        
        // The renderer's current material is destroyed before the sprite is switched back to the
        // default entry of DisplayMap.GameItem.
        Destroy(mSprite.GetComponent<Renderer>().material);
        mSprite.SetSprite(DisplayMap.GameItem,"default");

        // Re-enables the component so that FixedUpdate runs again.
        enabled = true;
    }

    public void DestroyTheEnd()
    {
        if (_OwnerFlyTarget != null)
        {
            _OwnerFlyTarget.DestroyTheEnd();
        }
        else if (_FlyTarget != null)
        {
            _FlyTarget.DestroyTheEnd();
        }
        else if (_MCAirPosition!= null)
        {
            _MCAirPosition.DestroyTheEnd();
        }
        else if (_OwnerFlyPosition != null)
        {
            _OwnerFlyPosition.DestroyTheEnd();
        }
		else if (_MCPosition != null)
		{
			// A positional effect is not torn down directly. Its animation is moved to the last
			// frame with no loops left, and one update is run, leaving the end handling to its
			// TheUpdate.
			_MCPosition.mLoop = 0;
			_MCPosition.mCurrentFrame = _MCPosition.mAnim.mFrameCount;
			_MCPosition.TheUpdate();
		}
        else if (_OwnerTarget != null)
        {
            _OwnerTarget.DestroyTheEnd();
        }
        else if (_TargetTarget != null)
        {
            _TargetTarget.DestroyTheEnd();
        }
        else if (_Target != null)
        {
            _Target.DestroyTheEnd();
        }
        else if (_OwnerPosition != null)
        {
            _OwnerPosition.DestroyTheEnd();
        }
		else if (_WaitFlyPosition != null)
		{
			_WaitFlyPosition.DestroyTheEnd();
		}
        else if( _OnlyFly != null )
        {
			_OnlyFly.DestroyTheEnd();
        }
    }
		
	public void DestroyMaterial(){
	}

	
    void FixedUpdate()
    {
        // Nothing is updated while there is no main player. Only one reference is served per tick,
        // so an object claimed by two effects drives only the one earlier in this order.
        if (DisplayMap.mTarget != null && mTimeInterval.IsUpdateTime(DisplayMap.mTarget.mNewUpdateGap)){
            if (_OwnerFlyTarget != null)
            {
                _OwnerFlyTarget.TheUpdate();
            }
            else if (_FlyTarget != null)
            {
                _FlyTarget.TheUpdate();
            }
            else if (_MCAirPosition!= null)
            {
                _MCAirPosition.TheUpdate();
            }
            else if (_OwnerFlyPosition != null)
            {
                _OwnerFlyPosition.TheUpdate();
            }
			else if (_MCPosition != null)
			{
				// Positional effects are redrawn at startPos before each update.
				_MCPosition.Draw(null, (int)startPos.x, (int)startPos.y);
				_MCPosition.TheUpdate();
			}
            else if (_OwnerTarget != null)
            {
                _OwnerTarget.TheUpdate();
            }
            else if (_TargetTarget != null)
            {
                _TargetTarget.TheUpdate();
            }
            else if (_Target != null)
            {
                _Target.TheUpdate();
            }
            else if (_OwnerPosition != null)
            {
                _OwnerPosition.TheUpdate();
            }
			else if (_WaitFlyPosition != null)
			{
				_WaitFlyPosition.TheUpdate();
			}
            else if (_OnlyFly != null){
                        _OnlyFly.TheUpdate();

            }
        }
    }

    private static long GetTimeStamp(bool flag = true)
    {
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        long timeStamp;
        if (flag)
        {
            // Convert.ToInt64 rounds the fractional seconds to the nearest whole value instead of
            // truncating them.
            timeStamp = (long)Convert.ToInt64(ts.TotalSeconds);
        }
        else
        {
            timeStamp = (long)Convert.ToInt64(ts.TotalMilliseconds);
        }
        return timeStamp;
    }

}
