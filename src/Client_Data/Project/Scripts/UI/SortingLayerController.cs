// 设置ngui渲染层级与场景渲染物体层级、渲染队列

using UnityEngine;

public class SortingLayerController : MonoBehaviour
{
    /// <summary>
    /// Setting mUpdate to true makes the next Update apply the layer and queue once more, after
    /// which the flag clears itself.
    /// </summary>
    public bool mUpdate = false;

    public string mLayer = "default";

    public int mRenderQueue = 3000;

    /// <summary>
    /// When false, Start applies nothing, and the values take effect only through mUpdate or the
    /// setters.
    /// </summary>
    public bool mInitData = true;

    private Renderer mRend = null;

    void Start()
    {
        if (mInitData) Init();
    }

    void Update()
    {
        if (mUpdate)
        {
            mUpdate = false;
            Init();
        }
    }
    
    void Init()
    {
        if (mRend == null)
        {
            mRend = GetComponent<Renderer>();
        }

        if (mRend != null)
        {
            mRend.sortingLayerName = mLayer;

            if (mRend.sharedMaterial != null)
            {
                // This writes to sharedMaterial, so the render queue changes for every renderer
                // that uses the same material asset.
                mRend.sharedMaterial.renderQueue = mRenderQueue;
            }
        }
    }

    public void SetRenderQueue(int renderQueue)
    {
        if(mRend == null)
        {
            mRend = GetComponent<Renderer>();
        }
        // With no Renderer or no material the call does nothing, and the value is not stored for
        // later.
        if (mRend != null && mRend.sharedMaterial != null)
        {
            mRend.sharedMaterial.renderQueue = renderQueue;
        }
    }

    public void SetRenderLayer(string layer)
    {
        if(mRend == null)
        {
            mRend = GetComponent<Renderer>();
        }

        if (mRend != null)
        {
            mRend.sortingLayerName = layer;
        }
    }
}
