/*
 * Animates four direction buttons with iTween. PlayButtonAnimation starts each button's cooldown,
 * saves their local positions and tweens all four onto the big button's position. Each tween
 * completion calls MoveOver, which counts completions and, once enough have arrived, hides this
 * object, puts the buttons back and runs the stored callback. PlayOutAnimation works the other
 * way: it snaps each button onto big, tweens it back to where it was, and then activates this
 * object.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class ButtonParent : MonoBehaviour {

	public  delegate void MoveOverCallBack();
	
	public UnityEngine.Transform up;
	public UnityEngine.Transform left;
	public UnityEngine.Transform down;
	public UnityEngine.Transform right;
	public UnityEngine.Transform big;
	public List<UITexture> textureList;
	
	/// <summary>
	/// Counts tween completions since the last PlayButtonAnimation. It is reset there so that a
	/// replay starts from zero.
	/// </summary>
	private int countFinished = 0;
	
	private Vector3 saveUpPos;
	private Vector3 saveLeftPos;
	private Vector3 saveDownPos;
	private Vector3 saveRightPos;
	
	private MoveOverCallBack callback;
	private const int slideDistance = 90;
	private const float slideTime = 0.1f;

	public void PlayButtonAnimation(MoveOverCallBack callback)
	{
		this.callback = callback;
		
		countFinished = 0;
		DoSlide();
	}
	
	public void PlayOutAnimation()
	{
		DoSlideOut();
	}
	
	private void DoSlide()
	{	
		up.GetComponent<RotaryButton>().BeginCD(0.01f);
		left.GetComponent<RotaryButton>().BeginCD(0.01f);
		down.GetComponent<RotaryButton>().BeginCD(0.01f);
		right.GetComponent<RotaryButton>().BeginCD(0.01f);
		
		// Positions are saved before the buttons converge on big, because MoveOver needs them to
		// restore the layout afterwards.
		saveUpPos = up.localPosition;
		saveLeftPos = left.localPosition;
		saveDownPos = down.localPosition;
		saveRightPos = right.localPosition;
		
		SlideButton(up,"up");
		SlideButton(left,"left");
		SlideButton(down,"down");
		SlideButton(right,"right");
	}
	
	private void DoSlideOut()
	{
		saveUpPos = up.localPosition;
		saveLeftPos = left.localPosition;
		saveDownPos = down.localPosition;
		saveRightPos = right.localPosition;
		
		SliderButtonOutImpl(up);
		SliderButtonOutImpl(left);
		SliderButtonOutImpl(down);
		SliderButtonOutImpl(right);
		
		gameObject.SetActive(true);
	}
	
	private void SlideButton(Transform target,string direction)
	{
		SliderButtonImpl(target,big.localPosition);

	}
	
	private void SliderButtonImpl(Transform target,Vector3 targetPos)
	{
		// iTween sends "MoveOver" by name to this object when the move ends, so renaming that
		// method stops the counting.
		Hashtable ht = iTween.Hash(
			"position",targetPos,
			"time",slideTime,
			"islocal",true,
			"EaseType",iTween.EaseType.linear,
			"oncomplete","MoveOver",
			"oncompleteTarget",this.gameObject);
		
		iTween.MoveTo(target.gameObject,ht);
	}
	
	private void SliderButtonOutImpl(Transform target)
	{
		// The current position becomes the destination and the button jumps to big first, so it
		// appears to fly outward from the big button.
		Vector3 targetPos = target.localPosition;
		target.localPosition = big.localPosition;

		Hashtable ht = iTween.Hash(
			"position",targetPos,
			"time",slideTime,
			"islocal",true,
			"EaseType",iTween.EaseType.linear,
			"oncomplete","MoveOutOver",
			"oncompleteTarget",this.gameObject);
		
		iTween.MoveTo(target.gameObject,ht);
	}
	
	private void DoAlpha()
	{
		StopCoroutine("DoAlphaImpl");
		StartCoroutine("DoAlphaImpl");
	}
	
	/// <summary>
	/// Fades every listed texture from 1 toward 0 in steps of one sixth, about one step per 1/60 s,
	/// so the fade takes roughly six steps.
	/// </summary>
	private IEnumerator DoAlphaImpl()
	{
		ResetAlpha();
		// One sixth per step.
		float add = 0.16666667f;
		float alpha = 1.0f;
		while(alpha > 0)
		{
			alpha -= add;
			foreach(UITexture each in textureList)
			{
				each.alpha = alpha;
			}
			yield return new WaitForSeconds(1/60.0f);
		}
	}
	
	private void ResetAlpha()
	{
		foreach(UITexture each in textureList)
		{
			each.alpha = 1.0f;
		}
	}
	
	private void MoveOutOver()
	{
	}
	
	private void MoveOver()
	{
		// Three completions are enough to pass the check below.
		countFinished++;
		
		if(countFinished >= 3 )
		{	
			
			// The object is hidden before the positions are restored and the caller is notified.
			gameObject.SetActive(false);
			
			up.localPosition = saveUpPos;
			left.localPosition = saveLeftPos;
			down.localPosition = saveDownPos;
			right.localPosition = saveRightPos;
			
			if(callback != null)
			{
				callback();
			}
		}
	}
}
