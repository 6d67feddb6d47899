/*
 * Plays a frame animation on a tk2d sprite. StartDraw resets all playback state and loads the
 * animation by url. Each Update then shows one frame for every 0.12 seconds of elapsed time,
 * setting the sprite and shifting it by that frame's offsets from the animation data, on top of
 * the base offset. The frame index wraps to 0 once it leaves the collection's valid sprite ids.
 * The first frame actually drawn hides the loading tip.
 */
using UnityEngine;
using InterSource;

public class DrawMount : MonoBehaviour
{
    private const float FRAME_GAP = 0.12f;

    private tk2dSprite mTarget;
    private DisplayAnim mAnim;
    private Vector3 mOffset;
    private int mFrame;
    private float mFrameTime;
    private bool mShown;

    public void StartDraw(string url, tk2dSprite target, int id, Vector3 offset)
    {
        mTarget = target;
        mOffset = offset;
        mFrame = 0;
        mFrameTime = 0f;
        mShown = false;
        // An id of 0 or less, or no loader, leaves mAnim null; Update then does nothing and the
        // target is hidden.
        mAnim = id > 0 && DisplayMap.mAnimLoader != null ? DisplayMap.mAnimLoader.LoadAnim(url, false, false) : null;
        if (mTarget != null)
        {
            mTarget.transform.localPosition = offset;
            mTarget.gameObject.SetActive(id > 0);
        }
    }

    void Update()
    {
        if (mAnim == null || mTarget == null)
        {
            return;
        }
        mFrameTime += Time.deltaTime;
        // The loop catches up after slow frames: 0.30 seconds accumulated shows two frames and
        // carries 0.06 forward.
        while (mFrameTime >= FRAME_GAP)
        {
            mFrameTime -= FRAME_GAP;
            ShowFrame();
            mFrame++;
        }
    }

    private void ShowFrame()
    {
        tk2dSpriteCollectionData data = mAnim.GetGameObject();
        if (data == null)
        {
            return;
        }
        // If sprite ids 0 to 7 are valid, frame 8 wraps back to 0; if even id 0 is invalid,
        // nothing is drawn.
        if (!data.IsValidSpriteId(mFrame))
        {
            mFrame = 0;
            if (!data.IsValidSpriteId(mFrame))
            {
                return;
            }
        }
        mTarget.SetSprite(data, mFrame);
        mTarget.transform.localPosition = new Vector3(mOffset.x + mAnim.mVDD.getPX(mFrame), mOffset.y + mAnim.mVDD.getPy(mFrame), mOffset.z);
        if (!mShown)
        {
            mShown = true;
            if (Global.uiMsgReceive != null)
            {
                Global.uiMsgReceive.HideLoadingTip();
            }
        }
    }
}
