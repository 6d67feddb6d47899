/*
 * Shows a map connection marker. SetMapConnData places it on the cell grid, labels it with the
 * destination map name and restarts its animation. Update then steps through the shared
 * map-connection sprite collection at 0.1 seconds per frame and wraps to frame 0 past the last
 * valid sprite id.
 */
using UnityEngine;
using InterSource;

public class DisplayObjectConn : MonoBehaviour
{
    private const float FRAME_GAP = 0.1f;

    public tk2dSprite mSprite;
    public UILabel mTextName;

    [HideInInspector]
    public string mDesMapName = string.Empty;
    [HideInInspector]
    public int mLogicPositionX;
    [HideInInspector]
    public int mLogicPositionY;

    private int mFrame;
    private float mFrameTime;

    public void SetMapConnData(string desname, int x, int y)
    {
        mDesMapName = desname;
        mLogicPositionX = x;
        mLogicPositionY = y;
        gameObject.name = "MapConn_" + desname;
        transform.localScale = Vector3.one;
        // Logic y is negated: cell (3, 2) sits at (3 × mCellWidth, −2 × mCellHeight).
        transform.localPosition = new Vector3(x * DisplayGround.mCellWidth, -y * DisplayGround.mCellHeight, 0f);
        if (mTextName != null)
        {
            mTextName.text = desname;
        }
        gameObject.SetActive(true);
        mFrame = 0;
        mFrameTime = 0f;
        ShowFrame();
    }

    void Update()
    {
        mFrameTime += Time.deltaTime;
        // This is a loop rather than an if, so a 0.25 s frame advances two frames and carries 0.05
        // s forward.
        while (mFrameTime >= FRAME_GAP)
        {
            mFrameTime -= FRAME_GAP;
            mFrame++;
            ShowFrame();
        }
    }

    private void ShowFrame()
    {
        VDD vdd = DisplayMap.mMapconnVDD;
        tk2dSpriteCollectionData data = vdd != null ? vdd.getAF() : null;
        if (data == null || mSprite == null)
        {
            return;
        }
        if (!data.IsValidSpriteId(mFrame))
        {
            mFrame = 0;
            if (!data.IsValidSpriteId(mFrame))
            {
                return;
            }
        }
        mSprite.SetSprite(data, mFrame);
        mSprite.transform.localPosition = new Vector3(vdd.getPX(mFrame), -vdd.getPy(mFrame), mSprite.transform.localPosition.z);
    }
}
