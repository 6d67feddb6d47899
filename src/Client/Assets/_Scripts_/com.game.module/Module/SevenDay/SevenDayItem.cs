/*
 * Represents one item slot. It holds the item's type id, count and widgets, shows a spinning
 * loading icon until its texture arrives, and each frame updates the quality effect and equipment
 * tag from TypeID and EffectColor. Clicks are forwarded by SendMessage to the GameObject given to
 * init, using CallBackMeth or "Item_Click", and Selected sends "Selected_Click". Callers such as
 * SDTDragObj fill in TypeID, EffectColor, OpenEffect and the texture after init, and ClearItemObj
 * resets the slot for reuse.
 */
using UnityEngine;
using System.Collections.Generic;
using InterMsg;
using AFEngine;


public class SevenDayItem : MonoBehaviour
{
    public UILabel Name;
    public UILabel Num;
    public UILabel UpGradeCount;
    public UILabel Day;
    public UISprite ItemBG;
    public UISprite ItemEffect;
    public UISprite Tips;
    public UITexture ItemTex;

    public int TypeID = 0;
    public int Pos = int.MaxValue;
    public string CallBackMeth = string.Empty;

    public int mEffectID = 0;

    public GameObject Loading = null;
    public int mDay = 0;

    public GameObject DianJiLabel;
    public GameObject Suo;
    public GameObject ZheZhao;
    public GameObject Gou;
    public GameObject Double;
    public GameObject HideSelect;
    public GameObject spriteX;

    public List<UISprite> mItemSprite = new List<UISprite>();

    public bool StartLoading = false;
    public bool OpenEffect = false;

    void Awake()
    {
        // Starting true makes a fresh slot show the spinner until a texture is assigned.
        StartLoading = true;
    }
    // Use this for initialization
    void Start()
    {
        foreach (UISprite itemSprite in mItemSprite)
        {
            if (itemSprite != null)
            {
                itemSprite.atlas = Global.ItemAtlas;
            }
        }
    }

    public string EffectColor = "";

    float mItemEffectTime = 0f;
    // Update is called once per frame
    float LoadingTime = 0f;
    void Update()
    {
        // 当上下架的时候，防止图标占位符被激活而不被关闭
        if (Loading != null && !ItemTex.gameObject.activeSelf)
            Loading.SetActive(false);
        
        if (Loading != null)
        {
            if (StartLoading && ItemTex.mainTexture == null)
            {
                // Dividing by timeScale undoes game time scaling, so the spinner keeps the same
                // pace when the game is slowed down.
                LoadingTime += Time.deltaTime / Time.timeScale;
                if (LoadingTime >= 0.01f)
                {
                    // 打开进度条图标活动中转圈圈
                    if (!Loading.activeSelf)
                        Loading.SetActive(true);
                    LoadingTime = 0;

                    // Turns 8 degrees clockwise each time at least 0.01 seconds have built up,
                    // which is nearly every frame.
                    Loading.transform.Rotate(new Vector3(0, 0, -8));
                }
            }
            else if (Loading.activeSelf)
            {
                Loading.SetActive(false);
            }
        }

        StartItemEffect();
        EquipTagAdder.AddTag(ItemTex, TypeID);

        if (ItemTex != null && ItemTex.material != null)
        {
            ItemTex.MakePixelPerfect();
        }

    }

    public void CheckNaiJiu(InterMsg.InterItem mItem)
    {
        if (spriteX != null && mItem != null)
        {
            EquipUtil.SetSpriteXActive(spriteX, mItem);
        }
    }

    void OnClick()
    {
        // Clicks are ignored until init has given a target.
        if (mtarget != null)
        {
            if (string.IsNullOrEmpty(CallBackMeth))
                this.mtarget.SendMessage("Item_Click", this.gameObject);
            else
                this.mtarget.SendMessage(CallBackMeth, this.gameObject);
        }
    }

    public void Selected()
    {
        if (this.mtarget != null)
        {
            this.mtarget.SendMessage("Selected_Click", this.gameObject);
        }
    }

    GameObject mtarget = null;

    /// <summary>
    /// The target is stored before the character check, so clicks work even without character data.
    /// pos selects an entry in the character's item table, and when it exists its durability marker
    /// and upgrade count are shown.
    /// </summary>
    public void init(GameObject target, int pos = int.MaxValue)
    {
        mtarget = target;
        if (Global.mInterClient == null || Global.mInterClient.mMainCharacter == null)
            return;

        lock (Global.mInterClient.mMainCharacter.mItems)
        {
            if (Global.mInterClient.mMainCharacter.mItems.ContainsKey(pos))
            {
                InterMsg.InterItem mItem = (InterMsg.InterItem)Global.mInterClient.mMainCharacter.mItems[pos];

                CheckNaiJiu(mItem);

                SetUpgrade(mItem);
            }
        }


    }
    #region 设置装备强化数
    private void SetUpgrade(InterItem it)
    {
        // A count of 0 or less leaves the label empty, while a count of 3 shows "+3".
        UpGradeCount.text = "+" + it.mUpgradeCount;
        if (it.mUpgradeCount > 0)
        {
            UpGradeCount.text = "+" + it.mUpgradeCount;
        }
        else
        {
            UpGradeCount.text = string.Empty;
        }
    }
    #endregion

    public void PlaySound()
    {
        Global.OpenCloseSound();
    }

    private void StartItemEffect()
    {
        // Without a texture, any effect is cleared and nothing else is done.
        if (ItemTex.mainTexture == null)
        {
            EquipUtil.AddItemEffect(ItemEffect, string.Empty);
            return;
        }

        ItemEffect.atlas = Global.uiMsgReceive.Res_ItemEffect;
        if (OpenEffect)
        {
            if (ItemEffect != null && ItemEffect.atlas != null && EffectColor != string.Empty)
            {
                if (!ItemEffect.gameObject.activeSelf)
                    ItemEffect.gameObject.SetActive(true);

                EquipUtil.AddItemEffect(ItemEffect, EffectColor);

                if (ItemEffect.color.a < 98 || ItemEffect.color.a > 102)
                    ItemEffect.color = Color.white;
            }
        }

        // Hides the effect whenever it is switched off, has no atlas or has no colour.
        if (!OpenEffect || ItemEffect.atlas == null || EffectColor == string.Empty)
        {
            if (ItemEffect != null && ItemEffect.gameObject.activeSelf)
                ItemEffect.gameObject.SetActive(false);
        }
    }

    #region 清空ItemObj

    public void ClearItemObj()
    {
        TypeID = 0;
        if (Num != null) Num.text = string.Empty;
        // Stopping loading keeps the spinner hidden for an empty slot.
        StartLoading = false;
        ItemEffect.atlas = null;
        ItemTex.material = null;
        ItemTex.mainTexture = null;
        EquipTagAdder.ClearTag(ItemTex);
    }
    #endregion
}
