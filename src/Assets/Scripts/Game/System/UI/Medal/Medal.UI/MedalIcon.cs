/*
 * Shows one medal icon slot: a spinner runs until the texture at a URL is downloaded through
 * Global.netload. The texture is then put on a new material with mItemShader. mIconUrl blocks
 * reloading when the same URL is set again. The quality effect colour is reapplied to the
 * background every frame through EquipUtil.
 */
using UnityEngine;
using AFEngine;

public class MedalIcon : MonoBehaviour {

    public UITexture mIcon;
    public UISprite mQualityBG;
    public GameObject mLoading;
    public Shader mItemShader;
	float mLoadingTime = 0f;
	string mIconUrl = string.Empty;

	string EffectColor = string.Empty;
	
	// Use this for initialization
	public void Init () {
        mIcon.gameObject.SetActive(false);
        mLoading.SetActive(true);
	}
	
	// Update is called once per frame
	void Update () {
		if (mLoading.activeSelf)
        {
			mLoadingTime += Time.deltaTime / Time.timeScale;
            // Steps at most once per frame, turning -8 degrees each time at least 0.01 s of real
            // time has passed.
            if (mLoadingTime >= 0.01f)
            {
                mLoadingTime = 0f;
                mLoading.transform.Rotate(0, 0, -8);
            }
        }
		// Applied every frame, so the effect follows EffectColor, including the empty value left
		// by ClearIcon.
		EquipUtil.AddItemEffect (mQualityBG, EffectColor);
	}

	public void SetMedalIcon(string url, int quality)
	{
		if (url == mIconUrl)
		{
			return;
		}
		mLoading.SetActive (true);
		mIconUrl = url;
		// ClearIcon empties EffectColor, so the new colour must be set after it. Swapping these
		// two lines would lose the quality effect.
		ClearIcon ();
		EffectColor = EquipUtil.GetEffectColor (quality);
		SetMedalTexture(mIconUrl);
	}

    public void ClearIcon()
    {
        mIcon.mainTexture = null;
        mIcon.material = null;
		EffectColor = string.Empty;
		EquipUtil.AddItemEffect (mQualityBG, EffectColor);
    }

	void SetMedalTexture(string url)
    {
        if (url == mIconUrl)
        {
            Global.netload.LoadData(url, LoadDone, null, false);
        }
    }

    /// <summary>
    /// If the bytes are null or decoding fails, the method returns with the spinner still showing
    /// and the old icon already cleared. Each successful load creates a new material.
    /// </summary>
    void LoadDone(object retValue, object param)
    {
        byte[] bytes = (byte[])retValue;
        if (bytes == null)
        {
            return;
        }
        //读到内存中
        Texture2D tex2d = Global.byte2texture(bytes);
        if (tex2d == null)
        {
            return;
        }

        Material mtl = new Material(mItemShader);
        mtl.mainTexture = tex2d;
        mIcon.material = mtl;
        mIcon.gameObject.SetActive(true);
        mLoading.SetActive(false);
	}

}
