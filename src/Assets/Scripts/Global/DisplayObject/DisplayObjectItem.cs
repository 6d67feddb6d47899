/*
 * Item display object. Display_ObjectItem stores the icon index, grade and type id and positions
 * the object, TheInit loads the item/<iconIdx> sprite data, and ShowIcon draws frame 0 scaled by
 * the grade. Update retries ShowIcon until it succeeds, so an icon whose data is not yet available
 * appears later.
 */
using UnityEngine;
using InterSource;

public class DisplayObjectItem : DisplayPixesObject
{
    [HideInInspector]
    public int mIconIdx;
    [HideInInspector]
    public float mGrade = 1f;
    [HideInInspector]
    public int mItemTypeID;

    private VDD mVDD;
    private bool mIconShown;

    public void Display_ObjectItem(int x, int y, int iconIdx, float grade, int typeID)
    {
        mIconIdx = iconIdx;
        mGrade = grade;
        mItemTypeID = typeID;
        // Cleared so that Update draws the icon for the new index.
        mIconShown = false;
        set_position(x, y);
    }

    public void TheInit(NetLoaderVDD loader)
    {
        mVDD = loader != null ? loader.LoadVDDLocal("item/" + mIconIdx, false) : null;
        ShowIcon();
    }

    void Update()
    {
        if (mTextName != null && mTextName.gameObject.activeSelf != mTextNameShow)
        {
            mTextName.gameObject.SetActive(mTextNameShow);
        }
        if (!mIconShown)
        {
            ShowIcon();
        }
    }

    private void ShowIcon()
    {
        tk2dSpriteCollectionData data = mVDD != null ? mVDD.getAF() : null;
        if (data == null || Clothing_sprite == null || !data.IsValidSpriteId(0))
        {
            return;
        }
        Clothing_sprite.SetSprite(data, 0);
        // The grade scales both size and offset: grade 1.5 gives a scale of 150 and an offset of
        // 1.5 × getPX(0).
        Clothing_sprite.transform.localScale = new Vector3(100f * mGrade, 100f * mGrade, 1f);
        Clothing_sprite.transform.localPosition = new Vector3(mVDD.getPX(0) * mGrade, -mVDD.getPy(0) * mGrade, Clothing_sprite.transform.localPosition.z);
        Clothing_sprite.gameObject.SetActive(true);
        mIconShown = true;
    }

    public override void DestroyTheEnd(bool _destroy)
    {
        mVDD = null;
        base.DestroyTheEnd(_destroy);
    }
}
