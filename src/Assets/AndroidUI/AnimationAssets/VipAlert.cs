/*
 * Pops a VIP renewal dialog in from near-zero scale over 0.3 s, placed relative to a global
 * anchor; its handlers either send a buy request or close the panel.
 */
using UnityEngine;

public class VIPAlert : MonoBehaviour
{
	void Start()
	{
		gameObject.transform.localScale = new Vector3(0.01f,0.01f,1f);
		gameObject.transform.localPosition=new Vector3 (Global.mRTAnchor.transform.localPosition.x-395,-Global.mRTAnchor.transform.localPosition.y+160,0);
		iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "time", 0.3f, "easeType", iTween.EaseType.linear, "islocal", true));
	}
	void OnDestroy()
	{
		iTween.Stop(gameObject);
	}
	
	
	void xufei()
	{
		// The 60 threshold is checked locally before the buy request; on success the panel closes
		// at once without waiting for a reply.
		if(Global.mInterClient.mMainCharacter.mVCoin>=60)
		{
			Global.mInterClient.ReqToBuyVip(0);
			CloseThis();
		}
		else
		{
			Global.Alert("亲,元宝不足啦!赶紧去充值吧!");
		}
	}
	void quxiao()
	{
		CloseThis();
	}
	
	
	void CloseThis(bool gc_clean = true)
	{
		AFUIManager.GetInstance().Close("vipalertpanel");
	}
	
	public void PlaySound()
	{
		Global.OpenCloseSound();
		
	}
	
	
}
