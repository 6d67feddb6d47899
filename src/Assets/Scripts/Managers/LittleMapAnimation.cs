/*
 * Slides the shop and battery objects 350 units to the right, off screen, and back by giving each
 * a fresh 0.5 s NGUI TweenPosition. Callers use the static SendMsg, which acts on the last enabled
 * instance. Flags block a repeat of a slide that is still running and clear 0.6 s after it starts.
 * ResetPosition cancels everything and snaps both objects back.
 */
using UnityEngine;
using System.Collections;

public class LittleMapAnimation : MonoBehaviour {
	
	public const int RightOutScreen = 0;
	public const int RightTopIdle = 1;
	public const int Reset = 2;
	/// <summary>
	/// Each member equals the matching int constant, so a cast value can be passed to SendMsg.
	/// </summary>
	public enum TaskType { GET_TOP_RIGHT = RightOutScreen, RELEASE_TOP_RIGHT = RightTopIdle, RESET = Reset }
	
	private const float offset = 350.0f;
	/// <summary>
	/// Resting x positions are 6.68 for the shop and -175.74 for the battery; off screen they sit
	/// at 356.68 and 174.26.
	/// </summary>
	private const float shop_startx = (-87.32f+94.0f);
	private const float battery_startx = (-87.32f-88.42f);
	
	public GameObject shop;
	public GameObject battery;
	private bool start_moveout = false;
	private bool start_movein = false;	
	public delegate void MoveCompleted();
	// Instance
	static private LittleMapAnimation instance = null;
	
	void OnEnable ()
	{
		// The last instance enabled becomes the SendMsg target, and disabling any instance clears
		// it, even if another instance is still enabled.
		instance = this;
	}
	
	void OnDisable ()
	{
		instance = null;
	}
	
	public void ResetPosition()
	{
		if (shop == null || battery == null)
			return;
		
		TweenPosition s = shop.GetComponent<TweenPosition>();
		TweenPosition b = battery.GetComponent<TweenPosition>();
		
		// Removing the tweens stops them from moving the objects after the snap below.
		// StopAllCoroutines drops pending retries and flag resets, so a waiting completion
		// callback is never called.
		GameObject.Destroy(s);
		GameObject.Destroy(b);
		
		StopAllCoroutines();
		start_moveout = false;
		start_movein = false;
		
		shop.transform.localPosition = new Vector3 (shop_startx, shop.transform.localPosition.y, shop.transform.localPosition.z);
		battery.transform.localPosition = new Vector3 (battery_startx, battery.transform.localPosition.y, battery.transform.localPosition.z);
	}
	
	private void MoveOutScreen (MoveCompleted completed)
	{
		if (start_moveout)
			return;
		
		if (shop == null || battery == null)
			return;
		
		// A move-out asked for during a move-in is retried after 0.7 s, once the 0.6 s flag reset
		// has run. If several retries are waiting, only the first one slides, and the others drop
		// their callbacks at the start_moveout check.
		if (start_movein)
		{
			StartCoroutine(MoveOutScreenDelay(0.7f,completed));
			return;
		}
		
		start_moveout = true;
		TweenPosition shopTween = shop.GetComponent<TweenPosition>();
		if (shopTween != null)
			GameObject.Destroy(shopTween);
		shopTween = shop.AddComponent<TweenPosition>();
		shopTween.from = new Vector3(shop_startx, shop.transform.localPosition.y, shop.transform.localPosition.z);
		shopTween.to = new Vector3(shop_startx+offset, shop.transform.localPosition.y, shop.transform.localPosition.z);
		shopTween.duration = 0.5f;

		TweenPosition batteryTween = battery.GetComponent<TweenPosition>();
		if (batteryTween != null)
			GameObject.Destroy(batteryTween);
		batteryTween = battery.AddComponent<TweenPosition>();
		batteryTween.from = new Vector3 (battery_startx, battery.transform.localPosition.y, battery.transform.localPosition.z);
		batteryTween.to = new Vector3 (battery_startx+offset, battery.transform.localPosition.y, battery.transform.localPosition.z);
		batteryTween.duration = 0.5f;	
		
		StartCoroutine(AfterOut(completed));
	}
	
	private IEnumerator MoveOutScreenDelay (float delaySec, MoveCompleted completed)
	{
		yield return new WaitForSeconds(delaySec);
		MoveOutScreen(completed);
	}
	
	private IEnumerator AfterOut (MoveCompleted completed)
	{
		// Waiting 0.6 s gives the 0.5 s tweens time to finish before the flag clears and the
		// callback runs.
		yield return new WaitForSeconds(0.6f);
		start_moveout = false;
		if (completed != null)
			completed();
	}
	
	private IEnumerator AfterIn ()
	{
		yield return new WaitForSeconds (0.6f);
		start_movein = false;
	}
	
	private void MoveIntoScreen()
	{
		// Only a running move-in is blocked here, so a move-in can replace an outgoing tween, and
		// that slide's AfterOut still fires its callback.
		if (start_movein)
			return;
		
		if (shop == null || battery == null)
			return ;
		
		start_movein = true;
		TweenPosition shopTween = shop.GetComponent<TweenPosition>();
		if (shopTween != null)
			GameObject.Destroy(shopTween);
		shopTween = shop.AddComponent<TweenPosition>();
		shopTween.from = new Vector3(shop_startx+offset, shop.transform.localPosition.y, shop.transform.localPosition.z);
		shopTween.to = new Vector3(shop_startx, shop.transform.localPosition.y, shop.transform.localPosition.z);
		shopTween.duration = 0.5f;

		TweenPosition batteryTween = battery.GetComponent<TweenPosition>();
		if (batteryTween != null)
			GameObject.Destroy(batteryTween);
		batteryTween = battery.AddComponent<TweenPosition>();
		batteryTween.from = new Vector3 (battery_startx+offset, battery.transform.localPosition.y, battery.transform.localPosition.z);
		batteryTween.to = new Vector3 (battery_startx, battery.transform.localPosition.y, battery.transform.localPosition.z);
		batteryTween.duration = 0.5f;
	
		StartCoroutine(AfterIn());
	}
	
	
	public static void SendMsg (int msgtype, MoveCompleted completed=null)
	{
		// Does nothing when no instance is enabled or msgtype is unknown; completed is used only
		// for RightOutScreen.
		if (instance == null)
			return;

		switch (msgtype)
		{
		case RightOutScreen:
			instance.MoveOutScreen(completed);
			break;
		case RightTopIdle:
			instance.MoveIntoScreen ();
			break;
		case Reset:
			instance.ResetPosition ();
			break;
		}
	}
	
	
}
