/*
 * Scrolls the texture offset of one shared material during each period, holds it for waittime,
 * then resets it and swaps between showing the up/down lights and the left light; the first cycle
 * starts only after delay has counted down.
 */
using UnityEngine;

public class AttackButtonUv : MonoBehaviour {

	public float delay = 0f;

	private float time = 0f;
	public float period = 0.5f;
	public float waittime = 0.5f;
	public Renderer upLight;
	public Renderer downLight;
	public Renderer leftLight;
	private Material sameMaterial;
	public float yfactor = 1.0f;
	public float xfactor = 1.0f;
	private bool isShowUpAndDown = true;

	void Start () {
		// The material is shared, so every renderer that uses it scrolls together; it starts at
		// offset (1,1).
		sameMaterial = upLight.sharedMaterial;
		sameMaterial.mainTextureOffset = new Vector2(1.0f,1.0f);
	}
	
	void Update () {
		if(delay <= 0)
		{
			time += Time.deltaTime;
			if(time < period)
			{
				// Steps add up to about 0.5 per period. For example, with period 0.5 and 1/60 s
				// frames, each step is 1/60, and 30 frames give 0.5 before the factors apply.
				float value = 0.5f* Time.deltaTime / period;
				Vector2 off = new Vector2(value, value);
				off.x *= xfactor;
				off.y *= yfactor;
				sameMaterial.mainTextureOffset += off;
			}
			
			else if(time > period + waittime)
			{
				sameMaterial.mainTextureOffset = new Vector2(0.0f, 0.0f);
				time = 0f;
				ChangeRenderer();
			}
		}
		else
		{
			delay -= Time.deltaTime;
		}
	}
	
	private void ChangeRenderer()
	{
		isShowUpAndDown = !isShowUpAndDown;
		upLight.enabled = downLight.enabled = isShowUpAndDown;
		leftLight.enabled = !isShowUpAndDown;
		
	}
}
