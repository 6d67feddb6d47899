/*
 * Animates a slider filling from 0 to 1 over time seconds after Restart, dimming mSpriteLabel to
 * 0.4 alpha during the fill and restoring full alpha at the end.
 */
using UnityEngine;

public class SliderShower : MonoBehaviour
{
    public UISlider mUISlider;
    public UISprite mSpriteLabel; 
    public float time = 0.7f;
          
    private bool isStarting = false;
    private float currentValue;
    private float timeElapsed;
     
    void Update()
    {
        if(isStarting)
        {
            Color c = mSpriteLabel.color;
            mSpriteLabel.color = new Color(c.r, c.g, c.b, 0.4f);

            // Dividing by timeScale keeps the fill in real time. With time 0.7 the 0.99 stop is
            // reached after about 0.69 s, and the value is then set to exactly 1.
            timeElapsed += Time.deltaTime / Time.timeScale;
            currentValue = Mathf.Lerp(0, 1, timeElapsed / time);
            mUISlider.value = currentValue;
            if(currentValue >= 0.99f)
            {
                mSpriteLabel.color = new Color(c.r, c.g, c.b, 1); 
                mUISlider.value = 1;
                isStarting = false;
            }
        }
    }

    public void Restart()
    {
        // A restart during a running fill is ignored.
        if(!isStarting)
        {
            timeElapsed = 0;
            currentValue = 0;
            isStarting = true;
        }
    }
}
