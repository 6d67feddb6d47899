/*
 * Drives one icon slot on a skill setting page. InitData stores the slot data, marks whether the
 * matching learned skill is in use, and starts loading a skill or item icon. When the download
 * decodes, SetTexture gives the slot a masked material, hides the loading marker, tells the page,
 * and starts a one-second cooldown sweep that Update advances each frame. IsHasSkill reports a
 * filled slot as one with a non-null material.
 */
using UnityEngine;
using AFEngine;
using InterMsg;

public class SkillSettingButton : MonoBehaviour {
    public UISprite spriteCD;
    public Transform light;
    public AFFrameAnimation cdOverLight;
    public GameObject objUsingLight;
    public UITexture texture;

    public SkillSettingPage page;
    public GameObject objLoading;

    private bool mCDBegin = false;
    private float mCurCDTime = 0;
    private float mCDTime = 0;

    /// <summary>
    /// Slot data set by InitData; CheckActive and LoadIcon read its id, type and iconid.
    /// </summary>
    private SkillSettingIconData data;

    /// <summary>
    /// Callback state for the icon download, boxed as object and unboxed in LoadIconDone. It
    /// captures the target texture and the page's mask at request time.
    /// </summary>
    struct LoadParam {
        public UITexture texture;
        public Texture maskTexture;
    }

    private void Awake() {
        objLoading.SetActive(false);
        spriteCD.fillAmount = 0;
        light.gameObject.SetActive(false);
    }

    /// <summary>
    /// Finds the learned skill whose type ID matches the slot: a non-zero mParam1 turns the in-use
    /// light on, and zero or no match turns it off. Must run after InitData has set data.
    /// </summary>
    public void CheckActive() {
        lock (Global.mInterClient.mMainCharacter.mSkills) {
            foreach (object value in Global.mInterClient.mMainCharacter.mSkills.Values) {
                InterSkill interSkill = (InterSkill)value;

                if (interSkill.mTypeID == data.id) {
                    if (interSkill.mParam1 == 0) {
                        SetUsingLightActive(false);
                    }
                    else {
                        SetUsingLightActive(true);
                    }

                    return;
                }
            }

            SetUsingLightActive(false);
        }
    }

    public void SetUsingLightActive(bool active) {
        objUsingLight.SetActive(active);
    }

    public void InitData(SkillSettingIconData data) {
        this.data = data;
        CheckActive();
        SetCDFillAMount(0);

        // Clearing the material first makes IsHasSkill false until the new icon finishes loading;
        // id 0 marks an empty slot with no download.
        texture.material = null;

        if (data.id == 0) {
            objLoading.SetActive(false);
        }
        else {
            objLoading.SetActive(true);
            LoadIcon(texture, data);
        }        
    }

    public void BeginCD(float CDTime) {
        SetCDFillAMount(0);
        mCDTime = CDTime;
        mCDBegin = true;
        mCurCDTime = 0;
    }

    /// <summary>
    /// value is the elapsed fraction from 0 to 1. The light marker rotates to 360 * (1 - value), so
    /// 0.25 gives 270 degrees, and it is hidden at exactly 0 or 1. From 0.99 up, every call plays
    /// the finish animation.
    /// </summary>
    public void SetCDFillAMount(float value) {
        spriteCD.fillAmount = value;

        if (value >= 0.99f) {
            cdOverLight.PlayOnce();
        }

        if (value == 1) {
            light.gameObject.SetActive(false);           
        }
        else if (value == 0) {
           
            light.gameObject.SetActive(false);
        }
        else {
            TransformUtil.SetEulerAnglesZ(light, 360f * (1 - value));

            if (!light.gameObject.activeSelf) {
                light.gameObject.SetActive(true);
            }
        }
    }

    void Update() {
        if (mCDBegin) {
            // Dividing scaled delta time by timeScale gives real elapsed time, so the sweep keeps
            // its speed when the game is slowed: at timeScale 0.5 a scaled 0.01 becomes 0.02.
            mCurCDTime += Time.deltaTime / Time.timeScale;

            SetCDFillAMount(mCurCDTime / mCDTime);

            // Once the sweep is full, the fill resets to 0 and the sweep stops until BeginCD is
            // called again.
            if (spriteCD.fillAmount >= 1) {
                SetCDFillAMount(0);
                mCDBegin = false;
            }
        }
    }

    public bool IsHasSkill() {
        return texture.material != null;
    }

    private void LoadIcon(UITexture skillTexture, SkillSettingIconData data) {
        LoadParam param;
        param.texture = skillTexture;
        param.maskTexture = page.maskTex;

        // Type 32807 loads a skill image by id, and type 32805 loads an item image named from
        // iconid; any other type starts no download.
        if (data.type == 32807) {
            string skillUrl = "data/s/skill" + data.id + ".jpg";
            Global.netload.LoadData(skillUrl, LoadIconDone, param, false);
        }
        else if (data.type == 32805) {
            string iconUrl = "data/i/" + ToolsID2String.tran(data.iconid) + ".png";
            Global.netload.LoadData(iconUrl, LoadIconDone, param, false);
        }
    }

    private void LoadIconDone(object retValue, object param) {
        byte[] data = (byte[])retValue;
        LoadParam info = (LoadParam)param;

        if (data == null) {
            return;
        }

        Texture tex = Global.byte2texture(data);

        if (tex == null) {
            return;
        }

        // Missing data or a failed decode returns early, leaving objLoading shown and no material
        // set.
        SetTexture(info.texture, tex, info.maskTexture);
    }

    private void SetTexture(UITexture uiTexture, Texture icon, Texture maskTexture) {
        Material mat = new Material(page.skillIconShader);
        mat.mainTexture = icon;
        mat.SetTexture("_Mask", maskTexture);
        uiTexture.material = mat;
        objLoading.SetActive(false);
        page.SetSliderTipActive();
        BeginCD(1);
    }
}
