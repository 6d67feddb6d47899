/*
 * Plays a frame-by-frame animation on the UITexture of the same object once StartAnim has been
 * called, with Update advancing through AllTexture every FreshTime seconds. AnimType selects the
 * behaviour. Type 1 only spins the texture, and it starts Anim2 of mFBStatistics while that
 * object's AnimCount is above zero. Type 2 starts Anim3 when frame index 3 is reached. SetScale
 * applies a per-type scale at start and on frame changes. Setting RePlay from outside restarts a
 * non-looping animation on the next frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class FBAnimTexture : MonoBehaviour
{
    public FBStatistics mFBStatistics;
    public List<Texture> AllTexture = new List<Texture>();
    /// <summary>
    /// -1 means no frame is shown; StartAnim sets it to 0, and hiding at the end sets it back to
    /// -1.
    /// </summary>
    public int CurIndex = -1;
    public float FreshTime = 0.1f;
    public int AnimType;
    public bool Loop;
    public bool EndHide;
    public bool RePlay;

    private bool IsStart;
    private UITexture mTexture;
    private float mTime;

    private void Update()
    {
        // A looping animation never reaches a final frame, so EndHide is forced off whenever Loop
        // is set.
        if (this.Loop)
        {
            this.EndHide = false;
        }
        if (this.mTexture != null && this.IsStart)
        {
            if (this.AnimType == 1)
            {
                // Each frame with a positive AnimCount starts Anim2 once and decrements the count,
                // so a count of 2 starts it on two consecutive frames.
                if (this.mFBStatistics.AnimCount > 0)
                {
                    this.mFBStatistics.Anim2.StartAnim();
                    this.mFBStatistics.AnimCount--;
                }
                // Type 1 never changes frames; it rotates half a degree around z on every frame.
                this.mTexture.transform.Rotate(new Vector3(0, 0, -0.5f));
            }
            else
            {
                this.mTime += Time.deltaTime;
                if (this.mTime > this.FreshTime)
                {
                    this.mTime = 0f;
                    this.CurIndex++;
                    // Index 3 is reached after three FreshTime periods from StartAnim; when
                    // looping, Anim3 starts again on every pass through index 3.
                    if (this.AnimType == 2 && this.CurIndex == 3)
                    {
                        this.mFBStatistics.Anim3.StartAnim();
                    }
                    // Past the last frame, Loop wraps to 0 and EndHide stops and clears the
                    // texture. Otherwise the index holds on the last frame: with 5 textures, index
                    // 5 becomes 4 and keeps being redrawn.
                    if (this.CurIndex > this.AllTexture.Count - 1)
                    {
                        if (this.Loop)
                        {
                            this.CurIndex = 0;
                        }
                        else
                        {
                            if (this.EndHide)
                            {
                                this.IsStart = false;
                                this.CurIndex = -1;
                                this.mTexture.mainTexture = null;
                                return;
                            }
                            this.CurIndex = this.AllTexture.Count - 1;
                        }
                    }
                    if (this.AllTexture[this.CurIndex] != null)
                    {
                        this.mTexture.mainTexture = this.AllTexture[this.CurIndex];
                        this.mTexture.MakePixelPerfect();
                    }
                    // Type 2 gets its scale only from StartAnim, because SetScale for that type
                    // starts a shrink tween that would restart on every frame.
                    if (this.AnimType != 2)
                    {
                        this.SetScale();
                    }
                }
            }
        }
        if (this.RePlay)
        {
            this.RePlay = false;
            // Only non-looping animations restart; for a looping one the flag is still cleared but
            // nothing else happens.
            if (!this.Loop)
            {
                this.IsStart = false;
                this.StartAnim();
            }
        }
    }

    public void StartAnim()
    {
        // Update does nothing until this runs, since it needs the UITexture fetched here and
        // IsStart set below.
        this.mTexture = base.GetComponent<UITexture>();
        this.CurIndex = 0;
        if (this.AllTexture.Count > 0 && this.AllTexture[this.CurIndex] != null)
        {
            this.mTexture.mainTexture = this.AllTexture[this.CurIndex];
            this.mTexture.MakePixelPerfect();
        }
        // The scale is applied even when AllTexture is empty.
        this.SetScale();
        this.IsStart = true;
    }

    private void SetScale()
    {
        switch (this.AnimType)
        {
            case 1:
                this.mTexture.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                break;
            case 2:
                this.mTexture.transform.localScale = new Vector3(2.5f, 2.5f, 1f);
                // Type 2 pops in, starting at 2.5 and shrinking to 1 over 0.3 s with an
                // overshooting ease.
                iTween.ScaleTo(this.mTexture.gameObject, iTween.Hash(new object[]
                {
                    "scale",
                    Vector3.one,
                    "time",
                    0.3f,
                    "easeType",
                    iTween.EaseType.easeOutBack,
                    "islocal",
                    true
                }));
                break;
            case 3:
                this.mTexture.transform.localScale = new Vector3(1.25f, 1.25f, 1f);
                break;
        }
    }
}
