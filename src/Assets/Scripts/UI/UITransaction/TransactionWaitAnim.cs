/*
 * Fades a sprite out over _Time seconds, then destroys its object.
 */
using UnityEngine;

public class TransactionWaitAnim : MonoBehaviour {

    public UISprite Bg;
    public float _Time = 5f;
    private float O_Time = 0f;
    private float u_Time = 0.1f;
    private float cutAlpha;
	// Use this for initialization
	void Start ()
    {
        // This equals u_Time/_Time, so alpha = 1 - elapsed/_Time; the default is 5 seconds.
        cutAlpha =100f/ (_Time / u_Time) / 100f;
	}
	
	// Update is called once per frame
	void Update ()
    {
        O_Time += Time.deltaTime / Time.timeScale;
        Bg.alpha = 1f - (O_Time / u_Time) * cutAlpha;
        if (Bg.alpha <= 0)
        {
            Destroy(gameObject);
        }
	}
}
