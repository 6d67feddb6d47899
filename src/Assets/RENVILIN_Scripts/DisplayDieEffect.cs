/*
 * Plays a seven-frame death animation on the mEffect sprite, then destroys its own object. It is
 * also destroyed once the target is missing, inactive or no longer in state 7. Start reads the
 * shared loader from DisplayMap. Init runs every second; when this object has no loader and
 * DisplayMap.mAnimLoader exists, it creates the shared one and stops repeating. Update steps
 * frames on a clock that ignores time scaling.
 */
using UnityEngine;
using InterSource;

public class DisplayDieEffect : MonoBehaviour {
    public DisplayObjectPlayer mTarget;
    public tk2dSprite mEffect;
    int DieEffectFrame = 1;

    float Sp_time = 0;  //spcial time - 特殊化时间
    float mTick = 0f;
    float mGap = 0.075f;  //间隔
    DisplayAnim mAnim;

    void Start()
    {
        mAnim = DisplayMap.mMonsterDieAnimLoader;

        InvokeRepeating("Init", 0, 1);

        mTarget.mTextName.text = string.Empty;
        mTarget.Clothing_sprite.gameObject.SetActive(false);
    }

    void Init()
    {
        if (mAnim == null && DisplayMap.mAnimLoader != null)
        {
            DisplayMap.mMonsterDieAnimLoader = DisplayMap.mAnimLoader.LoadAnim("e/10001/1");

            CancelInvoke("Init");
        }
    }

    void Update()
    {
        // Dividing by timeScale cancels game time scaling, so frames advance at real-time speed.
        Sp_time += Time.deltaTime / Time.timeScale;
        // mTick advances 0.075 s per pass, so a slow frame runs several passes: with 0.2 s elapsed
        // from zero, passes run at 0, 0.075 and 0.15, up to three frames.
        while (mTick < Sp_time)
        {
            if (mAnim != null && DieEffectFrame < 8)
            {
                tk2dSpriteCollectionData mTxAsset = mAnim.GetGameObject();
                if (mTxAsset != null)
                {
                    // Sprites are looked up by name, "1" to "7" in the loaded collection.
                    mEffect.SetSprite(mTxAsset, DieEffectFrame.ToString());
                    DieEffectFrame++;
                    if (DieEffectFrame > 7)
                    {
                        DestroyTheEnd();
                    }
                }
                mTxAsset = null;
            }
            mTick += mGap;
        }

        // This check runs every frame, independent of the animation, so the effect is removed as
        // soon as its target leaves state 7.
        if (mTarget == null || !mTarget.gameObject.activeSelf || mTarget.mState != 7)
        {
            DestroyTheEnd();
        }
    }

    private void DestroyTheEnd()
    {
        Destroy(this.gameObject);
    }
}
