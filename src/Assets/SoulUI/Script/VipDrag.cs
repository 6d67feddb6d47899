/*
 * Turns horizontal drags into VIP page changes: rightward selects page one, leftward page two.
 */
using UnityEngine;

public class VipDrag : MonoBehaviour
{
    public VIP mVIP;
	void OnDrag( Vector2  delta) 
    {
        if (delta.x > 0.5)
        {
            mVIP.Page1_Click();
            return;
        }
        else if (delta.x < -0.5)
        {
            mVIP.Page2_Click();
        }
	}
}
