/*
 * In Awake, loads the frames for three UniversalFBTipAnimTexture animators from fixed texture
 * paths. Start then hides the particle object, starts Anim2 and shows the particles at render
 * queue 3003, and Update pushes that queue back onto any particle controller whose queue has
 * changed. The animators read AnimCount, Anim2 and Anim3 to chain one animation into the next.
 */
using System;
using UnityEngine;
using AFEngine;

public class UniversalFBTipNext : MonoBehaviour
{
    #region 逻辑

    public GameObject Partycle;

    public UniversalFBTipAnimTexture Anim1;
    public UniversalFBTipAnimTexture Anim2;
    public UniversalFBTipAnimTexture Anim3;
    public ParticleRenderQ mRD;
    public int AnimCount = 1;

    #endregion

    private void Awake()
    {
        Anim1.AllTexture.Add(Global.TextAssetToTexture("tongguan/guang/0"));

        Anim2.AllTexture.Add(Global.TextAssetToTexture("tongguan/logo/0"));
        Anim2.AllTexture.Add(Global.TextAssetToTexture("tongguan/logo/1"));
        Anim2.AllTexture.Add(Global.TextAssetToTexture("tongguan/logo/2"));
        Anim2.AllTexture.Add(Global.TextAssetToTexture("tongguan/logo/3"));
        Anim2.AllTexture.Add(Global.TextAssetToTexture("tongguan/logo/4"));

        Anim3.AllTexture.Add(Global.TextAssetToTexture("tongguan/lizi/0"));
        Anim3.AllTexture.Add(Global.TextAssetToTexture("tongguan/lizi/1"));
        Anim3.AllTexture.Add(Global.TextAssetToTexture("tongguan/lizi/2"));
        Anim3.AllTexture.Add(Global.TextAssetToTexture("tongguan/lizi/3"));
    }

    /// <summary>
    /// Render queue shared by ShowPanel and Update.
    /// </summary>
    int depth = 3003;
	void Start ()
    {
        Partycle.SetActive(false);

        ShowPanel();
	}
	
	void Update ()
    {
        foreach (SortingLayerController RenderQ in mRD.AllParticle)
        {
            // Only controllers whose queue differs are reset and flagged.
            if (RenderQ.mRenderQueue != depth)
            {
                RenderQ.mRenderQueue = depth;
                RenderQ.mUpdate = true;
            } 
        }
    }

    void OnDestroy()
    {
        // Unloads assets that are no longer referenced, such as the textures loaded in Awake once
        // this panel is gone, then forces a collection.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    #region 业务逻辑

    void ShowPanel()
    {
        Anim2.StartAnim();

        Partycle.SetActive(true);
        mRD.SetRenderQ(depth, false);
    }



    #endregion
}
