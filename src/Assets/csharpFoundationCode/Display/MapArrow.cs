/*
 * Shows one pulsing direction arrow on the map. SetArrow stores the tile position and direction
 * and places the object at 48 by 32 pixels per tile. It then rotates the sprite for one of eight
 * directions and starts a fade that alternates between ChangeAlphaDown and ChangeAlphaUp every 0.1
 * seconds with no end.
 */
using UnityEngine;

/// <summary>
/// 地图箭头组件
/// </summary>
public class MapArrow : MonoBehaviour 
{
    public tk2dSprite mSprite;
    public int mPos_X ;
    public int mPos_Y;
    public int mDir;

    // 动画播放时间（秒）
    private float AnimTime = 0.6f;

    /// <summary>
    /// 设置箭头的出生位置和方向
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="dir"></param>
    public void SetArrow(int x,int y ,int dir)
    {
        mPos_X = x;
        mPos_Y = y;
        mDir = dir;

        // 设置显示位置
        SetPos();

        // 设置显示方向
        SetDir();

        // 开始动画
        AnimStart();
    }

    private void SetPos()
    {
        // Tile (3,2) becomes (144,-64); Y is negated so rows further down the map sit lower on
        // screen.
        this.transform.localPosition = new Vector3(mPos_X * 48, -mPos_Y * 32);
    }

    private void SetDir()
    {
        // Even directions tilt the sprite 60 degrees on x and odd ones 48, while z steps round the
        // compass; values outside 0 to 7 leave the rotation unchanged.
        switch (mDir)
        {
            case 0:
                mSprite.transform.localEulerAngles = new Vector3(60, 0, 38);
                break;
            case 1:
                mSprite.transform.localEulerAngles = new Vector3(48, 0, 0);
                break;
            case 2:
                mSprite.transform.localEulerAngles = new Vector3(60, 0, 322);
                break;
            case 3:
                mSprite.transform.localEulerAngles = new Vector3(48, 0, 270);
                break;
            case 4:
                mSprite.transform.localEulerAngles = new Vector3(60, 0, 218);
                break;
            case 5:
                mSprite.transform.localEulerAngles = new Vector3(48, 0, 180);
                break;
            case 6:
                mSprite.transform.localEulerAngles = new Vector3(60, 0, 140);
                break;
            case 7:
                mSprite.transform.localEulerAngles = new Vector3(48, 0, 90);
                break;
        }
    }

    private void AnimStart()
    {
        InvokeRepeating("ChangeAlphaDown", 0, 0.1f); 
    }

    /// <summary>
    /// Runs every 0.1 s and takes 0.2 alpha each time, so a fade from 1 to 0 lasts about half a
    /// second. At the bottom it snaps to white at alpha 0, cancels itself and starts ChangeAlphaUp,
    /// so only one of the pair repeats at a time.
    /// </summary>
    private void ChangeAlphaDown()
    {
        mSprite.color = mSprite.color - new Color(0,0,0,0.2f);
        if (mSprite.color.a <= 0)
        {
            mSprite.color = new Color(1, 1, 1, 0);
            CancelInvoke("ChangeAlphaDown");
            InvokeRepeating("ChangeAlphaUp", 0, 0.1f);
        }
    }

    private void ChangeAlphaUp()
    {
        mSprite.color = mSprite.color + new Color(0, 0, 0, 0.2f);
        if (mSprite.color.a >= 1)
        {
            mSprite.color = new Color(1, 1, 1, 1);
            CancelInvoke("ChangeAlphaUp");
            InvokeRepeating("ChangeAlphaDown", 0, 0.1f);
        }
    }
}
