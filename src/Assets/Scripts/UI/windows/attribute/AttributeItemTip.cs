/*
 * Cycles mItemTip through the sprites "0001" to "0004", one step every 0.2 s of unscaled time, and
 * switches on the first frame.
 */
using UnityEngine;

public class AttributeItemTip : MonoBehaviour {

	public UISprite mItemTip;

	private int mItemTipFrame = 1;

	private float mFrame = 0.2f;
	
	void Update () {
		mFrame += Time.deltaTime / Time.timeScale;
		
		if (mFrame >= 0.2f) {
			mItemTip.spriteName = "000" + mItemTipFrame;
			mFrame = 0;
			
			mItemTipFrame++;
			mItemTipFrame = mItemTipFrame >= 5 ? 1 : mItemTipFrame;
		}
	
	}
}
