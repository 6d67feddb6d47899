/*
 * Turns swipes on its area into page flips. On press it records where the touch began: the single
 * touch, or among several the one in the Began phase. On release it takes the touch in the Ended
 * phase the same way. If the drag is longer than 30 pixels and its angle falls in 0–90° or
 * 180–270°, it calls page.OnSlider.
 */
using UnityEngine;

public class SkillSettingSlider : MonoBehaviour
{

	// 滑动的触摸
	private Vector2 startPos2;

    public SkillSettingPage page;
    
    private void OnPress(bool isDown)
    {
        if(isDown)
        {
            // If several touches exist but none is in Began, the start point stays at (0, 0).
            Vector3 pos = Vector3.zero;
            if(Input.touchCount == 1)
            {
                pos = Input.GetTouch(0).position;
            }
            else
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    if (Input.GetTouch(i).phase == TouchPhase.Began)
                    {
                        pos = Input.GetTouch(i).position;
                        break;
                    }
                } 
            }
            startPos2 = new Vector2(pos.x, pos.y);
        }
        else
        {
            // A release with no active touches, such as mouse input, is ignored.
            if (Input.touchCount <= 0) return;

            Vector3 pos = Vector3.zero;
            if(Input.touchCount == 1)
            {
                pos = Input.GetTouch(0).position;
            }
            else
            {
                for(int i= 0; i < Input.touchCount; i++)
                {
                    if(Input.GetTouch(i).phase == TouchPhase.Ended)
                    {
                        pos = Input.GetTouch(i).position;
                        break;
                    }
                }
                
            }
            Vector2 endPos = new Vector2(pos.x, pos.y);
            Vector2 des = endPos - startPos2;
            if (des.magnitude > 30)
            {
                // Atan2 is converted to degrees and shifted into 0–360. For example, a drag of
                // (40, 10) gives about 14° and flips the page, (-40, -10) gives about 194° and
                // flips, and (-40, 10) gives about 166° and does not flip.
                float fAngle = Mathf.Atan2(des.y, des.x) * (360 / (2 * Mathf.PI));
                fAngle = (fAngle + 360) % 360;
                if (fAngle >= 0 && fAngle < 90)
                {
					page.OnSlider();
                }
                else if (fAngle >= 180 && fAngle < 270)
                {
					page.OnSlider();
                }
            }
        }
    }
}
