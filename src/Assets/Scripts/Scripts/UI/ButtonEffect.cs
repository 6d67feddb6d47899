/*
 * Adds an animated highlight over a UI widget. Start creates a child object under spriteTarget
 * with a sprite from the shared ButtonEffect atlas and an AFFrameAnimation that cycles frames 0 to
 * 7 every 0.125 seconds. SetActive then shows or hides that child, and ChangeColor switches its
 * frame prefix between the green and red sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class ButtonEffect : MonoBehaviour 
{
	public enum ButtonColor
	{
		GREEN,
		RED
	}
	
	public UIWidget spriteTarget;
	public Vector3 offset = new Vector3(0, 8, 0);
	GameObject obj;
	/// <summary>
	/// Keeps the last SetActive value, so a call made before Start creates the child is still
	/// applied to it.
	/// </summary>
	bool selfActive = true;
	Dictionary<ButtonColor, string> colorDic = new Dictionary<ButtonColor, string>() //按钮颜色，序列帧图片的前缀
	{
		{ButtonColor.GREEN, "lvan"},
		{ButtonColor.RED, "hongan"}
	};
	
	void Start()
	{
		if(spriteTarget)
		{
			obj = AddButtonEffect(spriteTarget);
			obj.SetActive(selfActive);
		}
	}
	
	public void SetActive(bool active)
	{
		selfActive = active;
		if(obj)
		{
			obj.SetActive(active);
		}
	}
	
    public void ChangeColor(ButtonColor buttonColor)
	{
		if(!colorDic.ContainsKey(buttonColor))
			return;
		// Requires that Start has run with spriteTarget set, because obj is only created there.
		AFFrameAnimation afAnimation = obj.GetComponent<AFFrameAnimation>();
		afAnimation.ChangeAnimation(colorDic[buttonColor], 0, 7, 0.125f);
	}
	
    #region private method
	GameObject AddButtonEffect(UIWidget widget)
	{
		GameObject obj = NewGameObject(widget);
		AddAFFrameAnimation(obj, widget);
		return obj;
	}
	
	GameObject NewGameObject(UIWidget widget)
	{
		GameObject obj = new GameObject();
		obj.transform.parent = widget.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = offset;
		obj.name = "ButtonEffect";
		obj.layer = widget.gameObject.layer;
		return obj;
	}
	
	void AddAFFrameAnimation(GameObject obj, UIWidget widget)
	{
		UISprite spr = NewSprite(obj, widget);
		NewAFFrameAnimation(obj, spr);
	}
	
	UISprite NewSprite(GameObject obj, UIWidget widget)
	{
		UISprite sprite = obj.GetComponent<UISprite>();
		if(!sprite)
		{
			sprite = obj.AddComponent<UISprite>();
		}
		sprite.atlas = Global.uiMsgReceive.ButtonEffect;
		// The sprite is 3% wider and 56% taller than the widget, so 100×40 gives 103×62. Depth + 1
		// draws it above the widget.
		sprite.SetDimensions((int)(widget.width * 1.03f), (int)(widget.height * 1.56f));
		sprite.depth = widget.depth + 1;
		return sprite;
	}
	
	void NewAFFrameAnimation(GameObject obj, UISprite spr)
	{
		AFFrameAnimation afAnimation = obj.AddComponent<AFFrameAnimation>();
		afAnimation.spriteList = new List<UISprite>();
		afAnimation.spriteList.Add(spr);
		afAnimation.prefix = "lvan";
		afAnimation.suffixBegin = 0;
		afAnimation.suffixEnd = 7;
		afAnimation.updateTime = 0.125f;
	}
	#endregion
}
