/*
 * Drives one item slot's visuals every frame: a spinner while the icon texture is missing, a
 * quality glow, and the cross, tag and "new" badges set through EquipUtil and the two adders.
 * Update reapplies the public fields it reads on each frame, so changes to the item or glow
 * settings show without a separate refresh. The upgrade count, arrow title and lock marker are set
 * on demand by their own methods.
 */
using UnityEngine;
using InterMsg;
using System.Collections.Generic;
using System.Collections;

public class EquipSpr : MonoBehaviour
{
    public UIMsgReceive _UiMsgReceive;
    public EquipButton EquipBt;
    public InterItem it;
    public bool Binding = true;
    public UITexture TheTexture;
    public UILabel TheLabel;
	public UIToggle mGraySprite;
    public bool mTradeItem = false;
    private float LoadingTime = 0;
    public GameObject Loading;
    public UIDragScrollView UIDragPanel;


    public UILabel mUpgradeCount;
    public UISprite mLockTitle;
    public UISprite mEquipTitle;
    public UISprite ItemEffect;
    public bool OpenEffect = false;
    public string EffectColor = string.Empty;
    public GameObject spriteX;


    void Start()
    {
        // The glow starts hidden and takes the shared effect atlas; StartItemEffect shows it once
        // it is enabled.
        if (ItemEffect != null)
        {
            ItemEffect.gameObject.SetActive(false);
            ItemEffect.atlas = Global.uiMsgReceive.Res_ItemEffect;
        }
    }

    void Update()
    {

        //装备Item镜像材质黑问题
        if (Loading != null)
        {
            if (TheTexture.mainTexture == null)
            {
                // Real-time steps of 0.01 s or more turn the spinner by -8 degrees; at 60 fps each
                // 0.0167 s frame passes the step, so it turns 8 degrees per frame.
                LoadingTime += Time.deltaTime / Time.timeScale;
                if (LoadingTime >= 0.01f)
                {
                    if (!Loading.activeSelf)
                        Loading.SetActive(true);
                    LoadingTime = 0;
                    Loading.transform.Rotate(new Vector3(0, 0, -8));
                }
            }
            else
            {
                if (Loading.activeSelf)
                    Loading.SetActive(false);
            }
        }

        StartItemEffect();

        // These run every frame; the adders find their badge child by name, so no duplicates pile
        // up.
        EquipUtil.SetSpriteXActive(spriteX, it);
        EquipTagAdder.AddTag(TheTexture, it);
        EquipNewTipAdder.AddTag(TheTexture, it);

        if (TheTexture.material != null)
        {
            TheTexture.MakePixelPerfect();
        }
    }

    private void StartItemEffect()
    {
        // The glow shows only when it is enabled, present, has an atlas and has a colour name; the
        // next block hides it in every other case.
        if (OpenEffect && ItemEffect != null && ItemEffect.atlas != null && EffectColor != string.Empty)
        {
            if (!ItemEffect.gameObject.activeSelf)
            {
                ItemEffect.gameObject.SetActive(true);
            }
            EquipUtil.AddItemEffect(ItemEffect, EffectColor);
            if (ItemEffect.color.a < 98f || ItemEffect.color.a > 102f)
            {
                ItemEffect.color = Color.white;
            }
        }

        if (!OpenEffect || ItemEffect == null || ItemEffect.atlas == null || EffectColor == string.Empty)
        {
            if (ItemEffect != null && ItemEffect.gameObject.activeSelf)
            {
                ItemEffect.gameObject.SetActive(false);
            }
        }
    }

    public void SetUpgradeCount(int upgradeCount)
    {
        if (mUpgradeCount == null)
        {
            return;
        }
        // A count of zero or less hides the label; for example, 3 shows "+3".
        mUpgradeCount.text = "+" + upgradeCount;
        mUpgradeCount.gameObject.SetActive(upgradeCount > 0);
    }

    public void EquipTitleInit(int status)
    {
        // Down, up and unavailable statuses each pick an arrow sprite; any other status hides the
        // title.
        switch (status)
        {
            case (int)EquipTitleType.DownArrow:
                mEquipTitle.spriteName = "jiantou_xia";
                mEquipTitle.gameObject.SetActive(true);
                break;
            case (int)EquipTitleType.UpArrow:
                mEquipTitle.spriteName = "jiantou_shang";
                mEquipTitle.gameObject.SetActive(true);
                break;
            case (int)EquipTitleType.Unavailable:
                mEquipTitle.spriteName = "Notavailable";
                mEquipTitle.gameObject.SetActive(true);
                break;
            default:
                mEquipTitle.gameObject.SetActive(false);
                break;
        }
        // Resizing is done one frame later by the coroutine.
        StartCoroutine(DealyToMakePixelPerfect());
    }

    IEnumerator DealyToMakePixelPerfect()
    {
        // Yielding a plain value resumes the coroutine on the next frame.
        yield return 1;
        mEquipTitle.MakePixelPerfect();
    }

    public void SetEquipItemLockStatus(bool isLock)
    {
        mLockTitle.gameObject.SetActive(isLock);
        mLockTitle.MakePixelPerfect();
    }
}
