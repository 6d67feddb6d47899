/*
 * Millisecond timer built on UTC ticks. StartTime sets both the interval start and the origin.
 * IsUpdateTime and ResetTime move only the interval start, while GetTime always measures from the
 * origin.
 */
using System;

public class TimeInterval
{
	long mStartTime;
	long mOrgTime;
	
	public void StartTime ()
	{
		mStartTime = DateTime.Now.ToUniversalTime ().Ticks;
        mOrgTime = mStartTime;
	}
	
	public bool IsUpdateTime (int interval_time)
	{
		long nowTime = DateTime.Now.ToUniversalTime ().Ticks;
		// A tick is 100 ns, so dividing by 10000 gives milliseconds; for example, interval 500
		// fires after 5,000,000 ticks.
		if ((nowTime - mStartTime)/10000 >= interval_time) {
			mStartTime = nowTime;
			return true;
		}
		
		return false;
	}

    public void ResetTime()
    {
		mStartTime = DateTime.Now.ToUniversalTime ().Ticks;
    }

	public int GetTime()
	{
		long nowTime = DateTime.Now.ToUniversalTime ().Ticks;
		return (int) ((nowTime - mOrgTime)/10000);
	}

}
