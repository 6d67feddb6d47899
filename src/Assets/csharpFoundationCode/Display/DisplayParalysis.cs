/*
 * Loops a paralysis effect: Start loads one animation through DisplayMap's shared loader, and
 * Update steps mParalysisEffect through frames 1 to 9 every 0.08 s, wrapping back to 1.
 */
using UnityEngine;
using InterSource;

public class DisplayParalysis : MonoBehaviour
{

	public NetLoaderAnimation mLoader;
	public tk2dSprite mParalysisEffect;
	
	DisplayAnim ParalysisAnim = null;
	
	private int ParalysisFrame = 1;
	private float Sp_time = 0;
	private float mTick = 0; 
	private float mGap = 0.08f;
	void Start() 
	{
		mLoader = DisplayMap.mAnimLoader;
		Init();
	}
	
	private void Init()
	{
		ParalysisAnim = null;
		ParalysisAnim = mLoader.LoadAnim("m/0/0", false, false);
	}

	void Update()
	{
		// Time is unscaled here, and the loop catches up on missed steps; for example, 0.2 s
		// elapsed from zero advances three frames.
		Sp_time += Time.deltaTime/Time.timeScale;
		while(mTick < Sp_time)
		{
			if (ParalysisAnim != null)
			{
				tk2dSpriteCollectionData effectSp = ParalysisAnim.GetGameObject();
				if (effectSp != null)
				{
					mParalysisEffect.SetSprite(effectSp, ParalysisFrame);
					ParalysisFrame = ParalysisFrame + 1;
					if(ParalysisFrame > 9)
					{
						ParalysisFrame = 1;
					}
				}
			}
			mTick += mGap;
		}
	}

}
