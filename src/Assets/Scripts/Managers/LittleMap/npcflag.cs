/*
 * Makes this flag visible with one of two sprite names, resized to the sprite's native size,
 * depending on which method is called.
 */
using UnityEngine;

public class npcflag : MonoBehaviour {
	
	public UISprite flag;
	
	public void npcFlagAccept()
	{
		flag.spriteName = "taskb";
		flag.MakePixelPerfect();
		this.gameObject.SetActive(true);
	}
	
	public void npcFlagComlete()
	{
		flag.spriteName = "taska";
		flag.MakePixelPerfect();
		this.gameObject.SetActive(true);
	}
}
