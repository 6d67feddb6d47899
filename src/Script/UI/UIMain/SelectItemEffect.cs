/*
 * Animates a selection highlight by cycling its sprite through "0001" to "0004" every 0.2 s, using
 * an atlas taken from the UI resources in Awake. Nothing animates while that atlas is null.
 */
using UnityEngine;
using System.IO.Compression;
using InterMsg;
using AFEngine;

public class SelectItemEffect : MonoBehaviour
{
	public UISprite SelectedEffect;
	
	private float mTime = 0;
	
	private int SelectedState=1; 
	
	void Awake ()
	{
		SelectedEffect.atlas=Global.uiMsgReceive.SelectedEffect;
	}
	
	 
	
	void Update ()
	{
		if(SelectedEffect.atlas!=null){
			mTime += Time.deltaTime;
			if (mTime >= 0.2f) {
				mTime = 0;
				SelectedState++;
				if (SelectedState > 4) {
					SelectedState = 1;
				}
				SelectedEffect.spriteName = "000" + SelectedState.ToString();
			}
		}
	}
}
