/*
 * Shows a preview of the next feature the main character unlocks by level: skill, mount, wing or
 * medal. Awake stores the component as a static instance, and the static Initialze, Refresh and
 * Hide calls go through it. PreLoad starts a job-specific image download that LoadDone decodes and
 * SetPicture draws through a mask material. Each frame Update spins the loading indicator and
 * steps the mount sprite in drawMount while the mount flags are set; Close clears them.
 */
using UnityEngine;
using System.Collections.Generic;
using AFEngine;
using InterMsg;
public class FunPreNotice : MonoBehaviour {

    /// <summary>
    /// Type codes returned by CheckLevel; OnBgClick tests currentType against the same values
    /// written as literals, and -1 means no preview.
    /// </summary>
    public const int Skill = 0;
    public const int Mount = 1;
    public const int Wing = 2;
    public const int Medal = 3;

    static FunPreNotice instance = null;
    public UITexture uiTexture;
    public UILabel tipBottom;
    public UILabel tipTop;

    public GameObject whole;
    public GameObject bg;
    private int currentType = -1;
    public List<UISprite> mItemSprite = new List<UISprite>();

    public UIPanel parentPanel;
    public Shader mat;
    public Shader transparent;
    private Material mat2;
    public Texture mask;

    string picstr;
    float loadingTime = 0;
    public GameObject medal;

    public FunPreNotice()
    {

    }

    void Awake()
    {
        instance = this;
    }

    tk2dSpriteCollectionData tk2dSpriteDefault;
    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(bg).onClick = OnBgClick;

        mLoader = DisplayMap.mAnimLoader;
        // 圖標ATLAS
        foreach (UISprite spr in mItemSprite)
        {
            if (spr != null)
                spr.atlas = Global.ItemAtlas;
        }

        // Puts the mount sprite's render queue two above the panel's starting queue; skipped when
        // either component is missing.
        SortingLayerController sc1 = TargetMount.GetComponent<SortingLayerController>();
        if (sc1 != null && parentPanel != null)
        {
            int curRender = parentPanel.GetComponent<UIPanel>().startingRenderQueue + 2;
            sc1.SetRenderQueue(curRender);
        }
    }
    void Update()
    {
        drawMount();
        // Resetting to zero rather than subtracting 0.01 allows at most one -8 degree turn per
        // frame, so the spin speed follows the frame rate.
        if (loading.activeSelf)
        {
            loadingTime += Time.deltaTime;
            if (loadingTime >= 0.01f)
            {
                loadingTime = 0;
                loading.transform.Rotate(new Vector3(0, 0, -8));
            }
        }
    }

    void OnBgClick(GameObject obj)
    {
        // Only the skill text uses the job-dependent level; any currentType outside 0 to 3 shows
        // no alert.
        int needlv = SkillHaveLevel();
        string txt = null;
        if (currentType == 0)
        {
            txt = needlv + "级可获得该技能";
        }
        else if (currentType == 1)
        {
            txt = "28级可获得坐骑雪豹";
        }
        else if (currentType == 2)
        {
            txt = "42级可获得恶魔之翼翅膀";
        }
        else if (currentType == 3)
        {
            txt = "44级可获得一级勋章";
        }

        if (txt != null)
        {
            Global.Alert(txt);
        }
    }

    void Init()
    {
        // CheckLevel gives -1 at level 44 and above, which hides the panel.
        int type = CheckLevel();
        if (type != -1)
            Show(type);
        else
            Close();
    }

    public static void Initialze()
    {
        if (instance == null)
            return;
        instance.PreLoad();
        instance.Init();
    }

    void PreLoad()
    {
        switch (Global.mInterClient.mMainCharacter.mJob)
        {
            case 100:
                LoadPicture("data/s/skill/103.jpg", true);
                break;
            case 102:
                LoadPicture("data/s/skill/401.jpg", true);
                break;
            case 101:
                LoadPicture("data/s/skill/504.jpg", true);
                break;
        }
    }

    public static void Refresh()
    {
        if (instance == null)
            return;
        int showtype = instance.CheckLevel();
        if (showtype > -1)
        {
            instance.Show(showtype);
        }
        else
        {
            instance.Close();
        }
    }

    int SkillHaveLevel()
    {
        // Skill unlock level by job code, -1 for an unlisted job; CheckLevel uses it as the
        // boundary between the skill and mount previews.
        int level = -1;
        switch (Global.mInterClient.mMainCharacter.mJob)
        {
            case 100:
                level = 8;
                break;
            case 102:
                level = 7;
                break;
            case 101:
                level = 7;
                break;
        }
        return level;
    }

    int CheckLevel()
    {
        // Traced for job 100 (skill level 8): levels 6 to 7 give Skill, 8 to 27 Mount, 28 to 41
        // Wing, 42 to 43 Medal, and all others -1. For an unlisted job the skill level is -1, so
        // every level below 28, even below 6, gives Mount.
        int userLevel = Global.mInterClient.mMainCharacter.mLevel;
        if (userLevel >= 6 && userLevel < SkillHaveLevel())
        {
            return Skill;
        }
        else if (userLevel >= SkillHaveLevel() && userLevel < 28)
        {
            return Mount;
        }
        else if (userLevel >= 28 && userLevel < 42)
        {
            return Wing;
        }
        else if (userLevel >= 42 && userLevel < 44)
        {
            return Medal;
        }
        return -1;
    }

    public void Show(int type)
    {
    }

    void LoadPicture(string picstr, bool nocallback = false)
    {
        Global.netload.LoadData(picstr, LoadDone, null, false);
    }

    void LoadDone(object retValue, object param)
    {
        // Null bytes or a texture that fails to decode leave the picture and the spinner
        // unchanged.
        byte[] bytes = (byte[])retValue;
        if (bytes != null)
        {
            Texture texture = Global.byte2texture(bytes);
            if (texture != null)
            {
                SetPicture(texture);
            }
        }
    }

    void SetPicture(Texture main)
    {
        // Each call builds a new material from the mat shader, with the loaded image bound to
        // _MainTex and the mask texture to _Mask.
        mat2 = new Material(mat);
        mat2.SetTexture("_MainTex", main);
        mat2.SetTexture("_Mask", mask);
        uiTexture.material = mat2;
        uiTexture.gameObject.SetActive(true);

        loading.SetActive(false);
    }
    public void Close(int type)
    {
        if (currentType == type)
        {
            currentType = -1;
            Close();
        }
    }

    public void Close()
    {

        whole.SetActive(false);

        mReLoadMount = false;
        mLoadMount = false;
    }

    public static void Hide()
    {
        if (instance == null)
            return;
        instance.Close();
    }

    public void Open()
    {

        whole.SetActive(true);
    }
    /// <summary>
    /// The frame name cycles 1, 2, 3, 0; mGap is the seconds between frames.
    /// </summary>
    int mMountFrame = 1;
    float mGap = 0.12f;
    void drawMount()
    {
        if (mLoadMount)
        {
            // Dividing by Time.timeScale undoes game time scaling, so the mount animation runs in
            // real time.
            mSp_time += Time.deltaTime / Time.timeScale;
            // Runs one step per 0.12 s of elapsed time, so a long frame catches up with several
            // steps in one Update.
            while (mTick < mSp_time)
            {
                // The first step after a reload request resets the sprite, reloads the animation
                // and opens the panel; frames are drawn only once the animation's sprite
                // collection exists.
                if (mReLoadMount)
                {
                    TargetMount.SetSprite(DisplayMap.GameItem, "default");
                    this.mMountAnim = null;

                    mReLoadMount = false;
                    this.mMountAnim = DisplayMap.mAnimLoader.LoadAnim(null, false, false);
                    Open();
                }

                if (mMountAnim != null)
                {
                    tk2dSpriteCollectionData gameobj = mMountAnim.GetGameObject();
                    if (gameobj != null)
                    {
                        TargetMount.SetSprite(gameobj, mMountFrame.ToString());
                        loading.SetActive(false);
                        mMountFrame++;
                        if (mMountFrame > 3)
                            mMountFrame = 0;
                    }
                }

                mTick += mGap;
            }
        }
    }
    float mSp_time = 0.0f;
    float mTick = 0.0f;
    public tk2dSprite TargetMount;
    int mMountID = 0;
    InterSource.DisplayAnim mMountAnim;

    public InterSource.NetLoaderAnimation mLoader = null;

    public GameObject loading;
    bool mLoadMount = false;
    bool mReLoadMount = false;

}
