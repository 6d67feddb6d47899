/*
 * Plays a short tip that removes itself. Start places the sprite, invisible, at x 25, tweens it to
 * x 50 over 0.5 s and schedules CloseTips for 1.5 s later. FixedUpdate fades alpha in at 2 per
 * second. Once CloseTips sets mCloseFlag, it fades the sprite out and destroys the object near
 * zero.
 */
using UnityEngine;

public class TaskAnimation : MonoBehaviour 
{
	public UISprite mAnimSprite;

    public float mTaskAnimTime;
    public int mTaskAnimCount;

	bool mShowFlag = false;
	bool mCloseFlag = false;
	
	void Start()
	{
        mAnimSprite.alpha = 0;
        mAnimSprite.transform.localPosition = new Vector3(25f, 0, 0);
        iTween.MoveTo(mAnimSprite.gameObject, iTween.Hash("position", new Vector3(50f, 0, 0), "time", 0.5f, "islocal",true, "EaseType", iTween.EaseType.linear));
		Invoke("CloseTips",1.5f);
	}

    void FixedUpdate()
    {
        if (mAnimSprite != null)
        {
            if (!mShowFlag && mAnimSprite.alpha < 1f)
            {
                mAnimSprite.alpha += Time.deltaTime * 2f;
                if (mAnimSprite.alpha >= 0.999f)
                {
                    mShowFlag = true;
                }
            }
            else if (mCloseFlag && mShowFlag && mAnimSprite.alpha > 0f)
            {
                mAnimSprite.alpha -= Time.deltaTime * 2f;
                if (mAnimSprite.alpha <= 0.001f)
                {
					Destroy((Object)gameObject);
                }
            }
        }
    }

    void CloseTips()
	{
        mCloseFlag = true;
		iTween.MoveTo(mAnimSprite.gameObject, iTween.Hash("position", new Vector3(30f, 0, 0), "time", 0.5f, "islocal", true, "EaseType", iTween.EaseType.linear));
	}
	
    /// <summary>
    /// Stops any tween still running on the sprite so it does not keep acting on an object being
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        iTween.Stop(mAnimSprite.gameObject);
    }
}
