/*
 * Builds and runs a framed item-tip panel. Start sizes a 400-wide background, edges and corners to
 * a height derived from the anchor, sets the clip region and pins the close button, reward icon
 * and effect sprite. Update keeps the button and icon pinned and cycles effect frames. SetEffect
 * finds the item's quality in the shared description table, under its lock, and shows an effect
 * when the matching DisplayMap flag is on; for an unknown item it requests the description and
 * retries in UpdateData. SetBindingSprite chooses the bound or unbound texture, and ClosePanel and
 * ClickPanel raise flags.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShowPanel : MonoBehaviour
{
    public UISprite bgSprite;

    public UISprite DSprite;

    public UISprite LDSprite;

    public UISprite LSprite;

    public UISprite LTSprite;

    public UISprite RDSprite;

    public UISprite RSprite;

    public UISprite RTSprite;

    public UISprite TSprite;

    public UISprite Close;

    public UISprite EffectSP;

    public UIPanel panel;

    public UITexture texture;

    public UITexture bdTexture;

    public UITexture cube;

    public UILabel label;

    public Texture Res_Binding;

    public Texture Res_UnBinding;

    private int width;

    private int height;

    private Vector3 MoveVec;

    public bool isClosePanel;

    public bool isClickPanel;

    /// <summary>
    /// Counts description requests over the object's lifetime, capped at 10; nothing resets it.
    /// </summary>
    private int mIndex = 0;

    private UIMsgReceive _uiMsgRec;

    // 只有一个特效
    private bool mShowEffect = false;

    /// <summary>
    /// Unscaled seconds since the last frame change; a frame advances every mEffectUpdateTime (0.25
    /// s).
    /// </summary>
    private float mEffectTime = 0;

    private float mEffectUpdateTime = 0.25f;

    void Start()
    {
        isClosePanel = false;
        isClickPanel = false;
        width = 400;
        // The anchor's y doubled and made positive, e.g. anchor y -320 gives 640.
        height = Mathf.Abs((int)(Global.mRTAnchor.transform.localPosition.y + Global.mRTAnchor.transform.localPosition.y));
        Transform tr = bgSprite.transform;
        bgSprite.transform.localScale = new Vector3(width, height, 1);
        cube.transform.localScale = new Vector3(width, height, 1);
        LSprite.transform.localPosition = new Vector3(tr.localPosition.x, tr.localPosition.y - height / 2, -2);
        // Side edges are 50 wide and 50 shorter than the panel; top and bottom edges are 50 tall
        // and 50 narrower.
        LSprite.transform.localScale = new Vector3(50f, height - 50, 1f);
        LDSprite.transform.localPosition = new Vector3(tr.localPosition.x, tr.localPosition.y - height, -2);
        LTSprite.transform.localPosition = new Vector3(tr.localPosition.x, tr.localPosition.y, -2);
        RSprite.transform.localScale = new Vector3(50f, height - 50, 1f);
        RSprite.transform.localPosition = new Vector3(tr.localPosition.x + width, tr.localPosition.y - height / 2, -1);
        RDSprite.transform.localPosition = new Vector3(tr.localPosition.x + width, tr.localPosition.y - height, -2);
        RTSprite.transform.localPosition = new Vector3(tr.localPosition.x + width, tr.localPosition.y, -2);
        bdTexture.transform.position = RDSprite.transform.position;
        bdTexture.transform.localPosition += new Vector3(-60, 65, 0);
        TSprite.transform.localPosition = new Vector3(tr.localPosition.x + width / 2, tr.localPosition.y, -1);
        TSprite.transform.localScale = new Vector3(width - 50, 50, 0);
        DSprite.transform.localPosition = new Vector3(tr.localPosition.x + width / 2, tr.localPosition.y - height, -1);
        DSprite.transform.localScale = new Vector3(width - 50, 50, 0);
        // Clip center sits half the width right of and half the height below the background
        // origin, e.g. background at (0,0) and height 640 give (200, -320, 400, 629).
        panel.baseClipRegion = new Vector4(width / 2f + tr.localPosition.x, -(height / 2f - tr.localPosition.y), width, (height - 11));
        Close.transform.localPosition = new Vector3(Close.transform.localPosition.x - 5, tr.localPosition.y - 5, -5);
        // MoveVec is recorded only here; Update compares its y.
        MoveVec = Close.transform.localPosition;
        // 调整奖励的小图标位置
        texture.transform.localPosition = new Vector3(Close.transform.localPosition.x - Close.transform.localScale.x - 235, Close.transform.localPosition.y, -5);
        texture.transform.localScale = new Vector3(90, 90, 1);

        EffectSP.transform.localPosition = new Vector3(texture.transform.localPosition.x, texture.transform.localPosition.y, -6);
    }

    void Update()
    {
        // Whenever anchor y minus this object's y minus 10 differs from MoveVec.y, the button
        // moves to 5 below the background top and the icon sits 235 plus the button's scale to its
        // left, repeated each frame the values differ.
        if (MoveVec.y != Global.mRTAnchor.transform.localPosition.y - base.gameObject.transform.localPosition.y - 10)
        {
            Close.transform.localPosition = new Vector3(Close.transform.localPosition.x, bgSprite.transform.localPosition.y - 5, -5);
            // 调整奖励的小图标位置
            texture.transform.localPosition = new Vector3(Close.transform.localPosition.x - Close.transform.localScale.x - 235, Close.transform.localPosition.y, -5);
        }

        if (mShowEffect)
        {
            if (mEffectTime < mEffectUpdateTime)
            {
                // Dividing by timeScale gives unscaled time, so the frame rate of the effect
                // ignores the game's time scale.
                mEffectTime += Time.deltaTime / Time.timeScale;
            }
            else
            {
                mEffectTime = 0;
                int m = 0;
                // Frames are named base_n; n advances and wraps after 3, e.g. "blue_3" becomes
                // "blue_0", and a name without '_' becomes name_1.
                string[] vStr = EffectSP.spriteName.Split('_');
                if (vStr.Length > 1)
                {
                    int.TryParse(vStr[1], out m);
                }
                m++;
                if (m > 3)
                {
                    m = 0;
                }
                EffectSP.spriteName = vStr[0] + "_" + m;
            }
        }

    }

    /// <summary>
    /// Hides the effect first. A miss under the cap requests the description, starts UpdateData and
    /// returns without touching mShowEffect; past the cap quality stays 0 and nothing shows.
    /// </summary>
    public void SetEffect(string item_name)
    {
        EffectSP.gameObject.SetActive(false);
        _uiMsgRec = Global.mUIReceive.GetComponent<UIMsgReceive>();

        bool isFinded = false;
        int quality = 0;
        bool showEffect = false;
        lock (Global.mInterClient.mItemDesp2)
        {
            foreach (InterMsg.InterItemDef itemDef in Global.mInterClient.mItemDesp2.Values)
            {
                if (itemDef.mName == item_name)
                {
                    quality = itemDef.mQuality;
                    isFinded = true;
                    break;
                }
            }
        }
        if (!isFinded && mIndex < 10)
        {
            mIndex++;
            Global.mInterClient.GetItemDesp(0, item_name);
            StopCoroutine("UpdateData");
            StartCoroutine(UpdateData(item_name));
            return;
        }

        // Qualities 1 to 5 each map to one DisplayMap flag; any other value shows nothing.
        switch (quality)
        {
            case 1:
                if (DisplayMap.mBlueEffectFlag)
                {
                    showEffect = true;
                }
                break;
            case 2:
                if (DisplayMap.mPurpleEffectFlag)
                {
                    showEffect = true;
                }
                break;
            case 3:
                if (DisplayMap.mGoldenEffectFlag)
                {
                    showEffect = true;
                }
                break;
            case 4:
                if (DisplayMap.mOrangeEffectFlag)
                {
                    showEffect = true;
                }
                break;
            case 5:
                if (DisplayMap.mRedEffectFlag)
                {
                    showEffect = true;
                }
                break;
        }
        if (showEffect)
        {
            EffectSP.gameObject.SetActive(true);
            EffectSP.atlas = _uiMsgRec.Res_ItemEffect;
            EffectSP.spriteName = EquipUtil.GetEffectColor(quality);
        }

        mShowEffect = showEffect;

    }


    /// <summary>
    /// Checks again 0.5 s after a request; another miss under the cap requests again and starts a
    /// new pass, and a hit shows the effect as SetEffect would.
    /// </summary>
    IEnumerator UpdateData(string item_name)
    {

        yield return new WaitForSeconds(0.5f);
        bool isFinded = false;
        int quality = 0;
        bool showEffect = false;
        lock (Global.mInterClient.mItemDesp2)
        {
            foreach (InterMsg.InterItemDef itemDef in Global.mInterClient.mItemDesp2.Values)
            {
                if (itemDef.mName == item_name)
                {
                    quality = itemDef.mQuality;
                    isFinded = true;
                    break;
                }
            }
        }
        if (!isFinded && mIndex < 10)
        {
            mIndex++;
            Global.mInterClient.GetItemDesp(0, item_name);
            StopCoroutine("UpdateData");
            StartCoroutine(UpdateData(item_name));
        }
        if (isFinded)
        {
            switch (quality)
            {
                case 1:
                    if (DisplayMap.mBlueEffectFlag)
                    {
                        showEffect = true;
                    }
                    break;
                case 2:
                    if (DisplayMap.mPurpleEffectFlag)
                    {
                        showEffect = true;
                    }
                    break;
                case 3:
                    if (DisplayMap.mGoldenEffectFlag)
                    {
                        showEffect = true;
                    }
                    break;
                case 4:
                    if (DisplayMap.mOrangeEffectFlag)
                    {
                        showEffect = true;
                    }
                    break;
                case 5:
                    if (DisplayMap.mRedEffectFlag)
                    {
                        showEffect = true;
                    }
                    break;
            }
            if (showEffect)
            {
                EffectSP.gameObject.SetActive(true);
                EffectSP.atlas = _uiMsgRec.Res_ItemEffect;
                EffectSP.spriteName = EquipUtil.GetEffectColor(quality);
            }
        }
    }

    public void Init(float y)
    {

    }

    public void SetBindingSprite(InterMsg.InterItem item)
    {
        // Bit 1 always binds. Otherwise only non-dissipative items consult bit 2, so flags 2 on a
        // dissipative item show the unbound texture.
        if ((((((uint)item.mItemFlags) & 1) != 0) || (!InterMsg.InterItemDef.IsDissipative(item.mTypeID))))//不消失或者绑定
        {
            if ((((uint)item.mItemFlags & 1) != 0))
            {
                bdTexture.mainTexture = Res_Binding;
            }
            else if ((item.mItemFlags & 2) != 0)
            {
                bdTexture.mainTexture = Res_Binding;
            }
            else
            {
                bdTexture.mainTexture = Res_UnBinding;
            }
        }
        else
        {
            bdTexture.mainTexture = Res_UnBinding;
        }
    }

    void ClosePanel()
    {
        // With DisplayMap.mShowXunzhang set, the flag is cleared and the panel destroyed;
        // otherwise only isClosePanel is raised.
        if (DisplayMap.mShowXunzhang)
        {
            DisplayMap.mShowXunzhang = false;
            Destroy(base.gameObject);
        }
        else
        {
            isClosePanel = true;
        }
    }

    void ClickPanel()
    {
        isClickPanel = true;
    }
}
