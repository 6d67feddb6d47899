/*
 * Shows one mount good as an entry in the appearance list. Init stores the good and the owning
 * panel, loads the mount texture, applies a per-resource position and scale correction, and then
 * runs Refresh. Refresh sets the equipped marker, the activation-state sprite and the KING_GUILD
 * badge from the main character's mount state, and it runs again whenever ACTIVATED_MOUNT is
 * dispatched. Clicks go to the panel, which switches the yellow selection light through
 * SetLightActive.
 */
using System.Collections.Generic;
using UnityEngine;
using InterMsg;
using AFEngine;

public class MountAppearanceItem : MonoBehaviour
{
    public Shader shader;
    public Shader grayShader;
    public UITexture textureMount;
    public UISprite spriteActivated;
    public UIDragScrollView dragView;

    public GameObject yellowLight;
    public GameObject equiping;
    public GameObject huangchengzhuanshu;
    /// <summary>
    /// Owning panel, set in Init; OnItemClick calls back into it, so Init must run before any
    /// click.
    /// </summary>
    MountAppearancePanel panel;

    MountShopGood good;

    /// <summary>
    /// Texture corrections keyed by mount resource id, not by mount def id; a resource with no
    /// entry keeps the texture's current size and position.
    /// </summary>
    private Dictionary<int, ItemParam> itemParamDic = new Dictionary<int, ItemParam>();

    /// <summary>
    /// Fills the correction table when the component is created, before Awake; each entry is a
    /// local offset in UI units plus a uniform scale that is applied after MakePixelPerfect.
    /// </summary>
    public MountAppearanceItem()
    {
        itemParamDic.Add(1, new ItemParam(new Vector2(8.3f, -4.6f), 0.85f));
        itemParamDic.Add(2, new ItemParam(new Vector2(0.4f, 1.5f), 0.9f));
        itemParamDic.Add(3, new ItemParam(new Vector2(1.9f, -8.5f), 0.8f));
        itemParamDic.Add(4, new ItemParam(new Vector2(-1.4f, -16.3f), 0.77f));
        itemParamDic.Add(5, new ItemParam(new Vector2(0f, -2f), 0.9f));
        itemParamDic.Add(6, new ItemParam(new Vector2(-5.2f, 7.2f), 0.8f));
        itemParamDic.Add(7, new ItemParam(new Vector2(-2.9f, -5.1f), 0.75f));
        itemParamDic.Add(8, new ItemParam(new Vector2(-8f, 5.9f), 0.8f));
        itemParamDic.Add(9, new ItemParam(new Vector2(0.3f, 2.1f), 0.75f));
        itemParamDic.Add(10, new ItemParam(new Vector2(2.3f, 4.7f), 0.85f));
        itemParamDic.Add(20, new ItemParam(new Vector2(-6f, 3f), 0.75f));
    }

#region Mono
    void Awake()
    {
        // Paired with the removal in OnDestroy, so a destroyed item stops receiving activation
        // events.
        MsgDispatch.AddListener((int)EventTypeID.ACTIVATED_MOUNT, OnNotifyActivatedMount);
    }

    void OnDestroy()
    {
        MsgDispatch.RemoveListener((int)EventTypeID.ACTIVATED_MOUNT, OnNotifyActivatedMount);
    }

    void Start()
    {
    }

    void OnNotifyActivatedMount(object param)
    {
        Refresh();
    }
    #endregion

    public void Init(MountShopGood good, MountAppearancePanel panel)
    {
        this.good = good;
        this.panel = panel;

        // The definition's resource id drives both the texture and its correction.
        InterMountDef def = Global.mInterClient.mMountDesp[good.mMountDefID];
        Texture2D tex2d = MountUtil.LoadMountTexture(def.mResource_id);
        SetTexture(tex2d);

        // Starts unselected; the panel lights the clicked item.
        yellowLight.SetActive(false);

        Refresh();
    }

    void SetTexture(Texture2D texture2D)
    {
        textureMount.mainTexture = texture2D;

        InterMountDef def = Global.mInterClient.mMountDesp[good.mMountDefID];

        InitItemParam(def.mResource_id);
    }

    public MountShopGood GetGood()
    {
        return good;
    }

    void Refresh()
    {
        // Equipped when this good's mount def id matches the main character's currently activated
        // mount.
        bool equip = Global.mInterClient.mMainCharacter.mMountSystem.mActivatedMount == good.mMountDefID;
        equiping.SetActive(equip);

        ShowJiHuo();

        huangchengzhuanshu.SetActive(good.mNeedType == (int)NeedType.KING_GUILD);
    }

    void ShowJiHuo()
    {
        bool activated = Global.mInterClient.mMainCharacter.IsMountActivated(good.mMountDefID);
        // An activated mount shows yijihuo. Otherwise kejihuo appears only for a KING_GUILD good
        // while the character is in the king guild and no king war runs, and weijihuo covers every
        // other case. For example, a KING_GUILD good seen during a king war shows weijihuo even to
        // a guild member.
        if (activated)
        {
            spriteActivated.spriteName = "yijihuo";
        }
        else
        {
            if (good.mNeedType == (int)NeedType.KING_GUILD && MountUtil.IsMainCharacterInKingGuild() && (!MountUtil.IsInKingWar()))
            {
                spriteActivated.spriteName = "kejihuo";
            }
            else
            {
                spriteActivated.spriteName = "weijihuo";
            }
        }
    }

    public void SetScrollView(UIScrollView scrollView)
    {
        this.dragView.scrollView = scrollView;
    }

    public void SetLightActive(bool active)
    {
        yellowLight.SetActive(active);
    }

    //外形修正
    void InitItemParam(int ID)
    {
        if (!itemParamDic.ContainsKey(ID))
        {
            return;
        }

        ItemParam param = itemParamDic[ID];
        // MakePixelPerfect runs first, so the scale multiplies the native size rather than an
        // earlier scaled size; resource 4, for example, ends at 0.77 of native size, shifted to
        // (-1.4, -16.3).
        textureMount.MakePixelPerfect();
        textureMount.transform.localPosition = param.position;
        TransformUtil.SetScale(textureMount.transform, param.scale);
    }

    public void OnItemClick()
    {
        panel.ClickItem(this);
    }

    #region Inner Class
    private class ItemParam
    {
        public Vector3 position;
        public float scale;

        public ItemParam(Vector2 position, float scale)
        {
            // z is fixed at 0 so the offset keeps the texture on the item's own plane.
            this.position = new Vector3(position.x, position.y, 0);
            this.scale = scale;
        }
    }

    #endregion
}
