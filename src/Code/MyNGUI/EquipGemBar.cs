/*
 * Shows the up to four gems held by one equipment slot, either for the local player or, once
 * SetTargetID is called, for another player. Init looks up the slot's gem info and requests each
 * gem's item description. OnGetDesp then starts an icon download, whose bytes LoadDone turns into
 * the slot texture, and sets a quality glow sprite. Each slot's texture and glow pair travels
 * through these callbacks inside a GetDespParam.
 */
using UnityEngine;
using InterMsg;

public class EquipGemBar : MonoBehaviour {
    public int position;
    public bool isOtherPlayer = false;
    public UITexture texture1;
    public UITexture texture2;
    public UITexture texture3;
    public UITexture texture4;
    public UISprite spriteEffect1;
    public UISprite spriteEffect2;
    public UISprite spriteEffect3;
    public UISprite spriteEffect4;

    /// <summary>
    /// -10 marks the local player; any other value is passed to the gem lookup as the player to
    /// show.
    /// </summary>
    int targetID = -10;

    /// <summary>
    /// Stores the player and reloads all four slots at once.
    /// </summary>
    public void SetTargetID(int targetID) {
        this.targetID = targetID;
        Init(position);
    }

	void Start () {
		spriteEffect1.atlas = Global.uiMsgReceive.Res_ItemEffect;
		spriteEffect2.atlas = Global.uiMsgReceive.Res_ItemEffect;
		spriteEffect3.atlas = Global.uiMsgReceive.Res_ItemEffect;
		spriteEffect4.atlas = Global.uiMsgReceive.Res_ItemEffect;
		ClearData();
		// Other players' bars stay empty until SetTargetID supplies the player.
		if (!isOtherPlayer) {
			Init(position);
		}
	}

	/// <summary>
	/// Hides all four glows so that slots without a glowing gem show none.
	/// </summary>
	private void ClearData() {
		spriteEffect1.gameObject.SetActive(false);
		spriteEffect2.gameObject.SetActive(false);
		spriteEffect3.gameObject.SetActive(false);
		spriteEffect4.gameObject.SetActive(false);
	}

	public void Init(int position) {
        EquipGemInfo gemInfo = null;
        if (targetID == -10) {
            gemInfo = EquipUtil.GetEquipGemInfo(position);
        }
        else {
            gemInfo = EquipUtil.GetEquipGemInfo(position, targetID);
        }
        // Each request carries its own texture and glow pair, so the callback fills the right
        // slot.
        EquipUtil.GetDesp(gemInfo.mHoldItemId1, OnGetDesp, new GetDespParam(texture1, spriteEffect1));
        EquipUtil.GetDesp(gemInfo.mHoldItemId2, OnGetDesp, new GetDespParam(texture2, spriteEffect2));
        EquipUtil.GetDesp(gemInfo.mHoldItemId3, OnGetDesp, new GetDespParam(texture3, spriteEffect3));
        EquipUtil.GetDesp(gemInfo.mHoldItemId4, OnGetDesp, new GetDespParam(texture4, spriteEffect4));
    }

    void OnGetDesp(InterItemDef itemDef, object param) {
        if (param != null) {
            GetDespParam p = (GetDespParam)param;
            if (p != null) {
                // Items with no entry in mItemDesp2 get neither an icon nor a glow.
                if (Global.mInterClient != null && Global.mInterClient.mItemDesp2.ContainsKey(itemDef.mTypeID)) {
                    int iconID = Global.mInterClient.mItemDesp2[itemDef.mTypeID].mIconID;
                    string url = "data/i/" + ToolsID2String.tran(iconID) + ".png";
                    if (p.texture != null) {
                        UITexture t = p.texture;
                        // The texture is passed as the load parameter and comes back to LoadDone.
                        Global.netload.LoadData(url, LoadDone, t, false);
                    }
                    if (p.spriteEffect != null && itemDef != null) {
                        UISprite sp = p.spriteEffect;
                        SetItemEffect(sp, itemDef.mQuality);
                    }
                }
            }
        }
    }

    private void SetItemEffect(UISprite sprite, int quality) {
        string effect = GetEffect(quality);
        sprite.spriteName = effect;
        // A quality with no glow maps to an empty name, which hides the sprite.
        sprite.gameObject.SetActive(!string.IsNullOrEmpty(effect));
    }

    /// <summary>
    /// Maps the five listed quality values to glow sprite names; any other value returns empty.
    /// </summary>
    private string GetEffect(int quality) {
        switch (quality) {
            case (int)QualityType.Blue:
                return "Blue3";
            case (int)QualityType.Purple:
                return "Purple3";
            case (int)QualityType.Yellow:
                return "Yellow3";
            case (int)QualityType.Orange:
                return "Orange3";
            case (int)QualityType.Red:
                return "Red3";
            default:
                return string.Empty;
        }
    }

    private void LoadDone(object retValue, object param) {
        byte[] bt = (byte[])retValue;

        UITexture tex = (UITexture)param;
        Texture2D t = Global.byte2texture(bt);
        // A failed conversion leaves the texture that was already there.
        if (t == null)
            return;
        tex.mainTexture = t;
    }

    /// <summary>
    /// Pairs one slot's icon texture with its glow sprite for the description callback.
    /// </summary>
    class GetDespParam {
        public UITexture texture;
        public UISprite spriteEffect;

        public GetDespParam(UITexture texture, UISprite spriteEffect) {
            this.texture = texture;
            this.spriteEffect = spriteEffect;
        }
    }
}
