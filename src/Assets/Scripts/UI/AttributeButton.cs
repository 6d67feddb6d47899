/*
 * Drives one item slot button. SetItem clears the slot, hides its position label, stores the item,
 * takes an effect colour from the item's quality in mItemDesp2 and shows its upgrade count. Each
 * frame, Update turns the Loading object while StartLoading is set and BuiTexture has no texture.
 * It also reapplies the effect colour and the spriteX state from the stored item, and keeps
 * BuiTexture pixel-perfect. A click sends "ShowPanel" to Target.
 */
using UnityEngine;
using InterMsg;
public class AttributeButton : MonoBehaviour {

	public GameObject Target;
    public GameObject Loading;
	private string EffectColor = string.Empty;
	public UILabel mUpgradeCount;
	public GameObject spriteX;
	public GameObject positionName;
    public UISprite ItemEffect;
    public UITexture BuiTexture;

    private string ClickMessage = "ShowPanel";
    [HideInInspector ]
    public bool StartLoading = false;
    [HideInInspector]
    public int buttonPos = 0;
    private float LoadingTime=0;

	private InterItem it;

	private UIMsgReceive uiMsgReceive;

	public void HideTexture()
	{
		BuiTexture.gameObject.SetActive(false);
		SetLabelTipActive(true);
		EffectColor = string.Empty;  
	}

	public void ClearData()
	{
		if (spriteX != null)
		{
			spriteX.SetActive(false);
		}
        if (ItemEffect != null)
		{
			ItemEffect.gameObject.SetActive(false);
		}
		EffectColor = string.Empty;
        if (Loading != null)
        {
            Loading.SetActive(false);
        }
	
	}

	// Use this for initialization
	void Start () {
        uiMsgReceive = Global.uiMsgReceive;
        if (ItemEffect != null)
        {
            ItemEffect.gameObject.SetActive(false);
            // The atlas comes from the shared Global.uiMsgReceive resources, and the effect starts
            // hidden.
            ItemEffect.atlas = uiMsgReceive.Res_ItemEffect;
        }
	}

	public void Init()
	{
		if (mUpgradeCount != null)
		{
			mUpgradeCount.text = string.Empty;
		}

		SetLabelTipActive(true);
	}

	public void SetLabelTipActive(bool isActive)
	{
		if (positionName != null)
		{
			positionName.SetActive(isActive);
		}
	}

	public void SetItem(InterItem it)
	{
		SetLabelTipActive(false);
		ClearData();
		this.it = it;
        // The item's type must already have a description in mItemDesp2 before SetItem is called.
        EffectColor = EquipUtil.GetEffectColor(Global.mInterClient.mItemDesp2[it.mTypeID].mQuality);
		SetUpgradeCount(it.mUpgradeCount);
	}

	public void SetUpgradeCount(int upgradeCount)
	{
		if (mUpgradeCount == null) {
            return;
        }
        // A count of 3 shows "+3"; zero or a negative count hides the label.
        if (upgradeCount > 0) {
            mUpgradeCount.text = "+" + upgradeCount;
            mUpgradeCount.gameObject.SetActive(true);
        } else {
            mUpgradeCount.gameObject.SetActive(false);
        }
	}

    void Update()
    {
        if (Loading!=null && !BuiTexture.gameObject.activeSelf)
   {
       Loading.SetActive(false);
        }
        if (Loading != null)
        {
            if (StartLoading && BuiTexture.mainTexture == null)
            {

                // Dividing by timeScale measures unscaled time, so the spinner keeps its speed
                // when the game is slowed. At 60 fps a frame takes about 0.0167 s, which passes
                // the 0.01 s threshold, so Loading turns 8 degrees every frame.
                LoadingTime += Time.deltaTime / Time.timeScale;
                if (LoadingTime >= 0.01f)
                {
                    if (Loading.activeSelf == false)
                    {
                        Loading.SetActive(true);
                    }
                    LoadingTime = 0.0f;
                    Loading.transform.Rotate(new Vector3(0, 0, -8f));
                }

            }
            else if (Loading.activeSelf == true)
            {
                Loading.SetActive(false);
            }

        }
        // These run every frame, so the effect and cross follow EffectColor and the stored item as
        // soon as either changes.
        EquipUtil.AddItemEffect(ItemEffect, EffectColor);

        EquipUtil.SetSpriteXActive(spriteX, it);

        if (BuiTexture != null && BuiTexture.material != null)
        {
            BuiTexture.MakePixelPerfect();
        }
        
    }
   
    public void OnClick() {
		if (Target != null) {
            // The receiver gets this AttributeButton as its argument.
            Target.SendMessage(ClickMessage, this);
		}
	}
}
