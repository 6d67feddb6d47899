/*
 * Shows one shop entry: name, price, icon and a quality frame. It also hands buy and tip clicks to
 * its owning PortableShop. Init stores the item data and the owning shop. SetItemIcon is called
 * once a material is ready and applies the quality that Init saved. Update spins a loading
 * indicator while the icon has no texture and cycles the shine effect's frames while it is active.
 */
using UnityEngine;

public class PortableShopBuyItem : MonoBehaviour
{
    public int mItemID;
    public int mPrice;
    private PortableShop mPortableShop;
    public InterMsg.InterGoods mInterGoods;

    public UILabel mItemName;
    public UILabel mItemPrice;
    public UISprite mTitle;
    public UITexture mItemIcon;
    public GameObject mLoading;
    /// <summary>
    /// Time gathered toward the next loading-spinner step.
    /// </summary>
    private float mLoadingTime = 0;

    public UISprite itemeffect;
    private int quality = 0;

    public GameObject shining;//闪光特效
    private float shineTime;
    private int shineIndex;

    public void Init(int itemID, string itemName, int price, int mquality, InterMsg.InterGoods interGoods, PortableShop portableShop)
    {
        mItemID = itemID;
        mItemName.text = itemName;
        mInterGoods = interGoods;
        mPrice = price;
        mItemPrice.text = price.ToString();
        mPortableShop = portableShop;
        this.quality = mquality;
    }

    private void Update()
    {
        if(mItemIcon.mainTexture == null)
        {
            // Dividing by timeScale turns scaled frame time back into real time, so the spinner
            // and shine keep their speed when the game is slowed.
            mLoadingTime += Time.deltaTime / Time.timeScale;
            if(mLoadingTime >= 0.01f)
            {
                if(!mLoading.activeSelf)
                {
                    mLoading.SetActive(true);
                }
                mLoadingTime = 0;
                mLoading.transform.Rotate(new Vector3(0,0,-8));
            }
        }
        else
        {
            if(mLoading.activeSelf)
            {
                mLoading.SetActive(false);
            }
        }

        if (shining != null)
        {
            if (shining.activeSelf)
            {
                // Changes frame every 0.2s, cycling sprite names "0001" to "0004"; shineIndex
                // starts at 0, so the first frame shown is "0001".
                shineTime += Time.deltaTime / Time.timeScale;
                if (shineTime >= 0.2f)
                {
                    shineTime = 0;
                    shineIndex++;
                    if (shineIndex > 4)
                    {
                        shineIndex = 1;
                    }
                    shining.GetComponent<UISprite>().spriteName = "000" + shineIndex;
                }
            }
        }
    }

    public void SetItemIcon(Material mat)
    {
        mItemIcon.material = mat;
        // Uses the quality stored by Init, so the frame appears together with the icon.
        SetQuality(quality);
    }

    public void SetQuality(int quality)
    {

        // The frame is hidden when EquipUtil gives an empty sprite name, or when the quality is
        // outside 1 to 5.
        itemeffect.gameObject.SetActive(true);
        UISprite sprite = itemeffect;
        sprite.spriteName = EquipUtil.GetEffectColor(quality);
        if (sprite.spriteName.Equals(string.Empty))
        {
            itemeffect.gameObject.SetActive(false);
        }
        switch (quality)
        {
            case 1:

                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                break;
            case 5:
                break;
            default:
                itemeffect.gameObject.SetActive(false);
                break;
        }
    }





    public void Buy()
    {
        mPortableShop.BuyPanel(this);
    }

    public void IconClick()
    {
        // Passes the shine object so the shop can work with this entry's effect.
        mPortableShop.ItemTip(mInterGoods.type_id, shining);
    }
}
