/*
 * Shows a notice card for a function that unlocks at a level. SetLevel fills in the name, the
 * level text and the icon. PlayEmergy then runs one coroutine that scales the card up from zero,
 * holds it, shrinks it back to zero and calls the callback. Rate() is read on every frame, so FAST
 * mode makes each phase four times quicker and cuts the 4 s run to about 1 s.
 */
using System.Collections;
using UnityEngine;

public class NewFunPreNotice : MonoBehaviour
{
	public enum AnimationType
	{
		NORMAL,
		FAST,
	}

	public const float EMERGE_TIME = 0.5f;
	public const float SHOW_TIME = 3f;
	public const float FAST_RATE = 4f;

	public UITexture funcTexture;
	public UILabel levelLabel;
	public UILabel nameLabel;

	public AnimationType animType = AnimationType.NORMAL;
	public string function = string.Empty;

	public void SetLevel(string level, string tex_path, string generic)
	{
		function = generic ?? string.Empty;
		nameLabel.text = function;
		levelLabel.text = string.IsNullOrEmpty(level) ? string.Empty : level + "级开启";
		if (!string.IsNullOrEmpty(tex_path))
		{
			funcTexture.mainTexture = Global.TextAssetToTexture("NewFunction/" + tex_path);
		}
	}

	public void PlayEmergy(System.Action onCompleted)
	{
		// Stopping the earlier run means a replay starts again from scale zero. The stopped run
		// never calls its own callback.
		StopAllCoroutines();
		StartCoroutine(Emerge(onCompleted));
	}

	private float Rate()
	{
		return animType == AnimationType.FAST ? FAST_RATE : 1f;
	}

	private IEnumerator Emerge(System.Action onCompleted)
	{
		float t = 0f;
		while (t < EMERGE_TIME)
		{
			// In NORMAL mode, at t = 0.25 the scale is 0.25 / 0.5 = 0.5.
			transform.localScale = Vector3.one * (t / EMERGE_TIME);
			yield return null;
			t += Time.deltaTime * Rate();
		}
		transform.localScale = Vector3.one;

		t = 0f;
		while (t < SHOW_TIME)
		{
			yield return null;
			t += Time.deltaTime * Rate();
		}

		t = 0f;
		while (t < EMERGE_TIME)
		{
			transform.localScale = Vector3.one * (1f - t / EMERGE_TIME);
			yield return null;
			t += Time.deltaTime * Rate();
		}
		transform.localScale = Vector3.zero;

		if (onCompleted != null)
		{
			onCompleted();
		}
	}
}
