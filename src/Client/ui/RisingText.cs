/*
 * Animates floating combat text with iTween. Start chooses a path by LabelType: heals pop up at a
 * random offset, and damage is placed according to LabelDir and then chained by CutType. Each
 * chain runs through oncomplete methods named as strings, so renaming one breaks it. Every chain
 * ends in Destroy_this, while experience text waits for OnExpAniOver. Once a chain sets
 * AlphaBegin, Update fades the panel or label, and OnDestroy stops any tweens still running.
 */
using UnityEngine;
using System.Collections;

public class RisingText : MonoBehaviour {
	public enum CutType
	{
		Empty,		//扣血
		Highest,	//暴击扣血
		Double,	//双倍
		Miss		//闪避
	}
	public enum LabelType
	{
		AddHp,		//加血
		CutHp,		//扣血
		AddExp,		//加经验
	}
	public enum LabelDir
	{
		Left,		//往左
		Right,		//往右
		Top,		//往上
		Down		//往下
	}
	private float reviseY = 83.0f;				//加血扣血的文本的垂直修正位置
	public LabelDir RisingTextDir = LabelDir.Left;	//搬移方向
	public UILabel Label;
	public UISprite LabelAppend1;
	public UISprite LabelAppend2;
	public UIPanel mPanel;
	public LabelType RisingTextType = LabelType.AddExp;//加血扣血文本类型
	public CutType RisingCutType = CutType.Empty;		//加血扣血类型
	private Transform MyTransform;				//transform组件缓存
	private Vector3 Posv3;						//起始位置缓存
	private float reviseX;						//X轴修正(白色大字)
	/// <summary>
	/// Final scale for damage text. The pop reaches 6 × 1.6 = 9.6 and then settles back to 6.
	/// </summary>
	private int ScaleX = 6;						//sacle缩放倍数
	public GameObject HighestSprite;			//暴击标签
	public GameObject DoubleInjurySprite;      	//双倍标签
	
	private bool AlphaBegin;      				//开始淡出
	private float AlphaTime;					//淡出计时器
	
	/// <summary>
	/// 经验条入栈后经验加完消息
	/// </summary>
	public void OnExpAniOver()
	{
		Destroy(gameObject);
	}
	/// <summary>
	/// 开始设定
	/// </summary>
	void Start () 
	{
		//transform缓存
		MyTransform = this.gameObject.transform;
		//起始位置缓存
		Posv3 = this.gameObject.transform.localPosition;
		// Plain text starts at scale 0.1 so the pop can grow it. Critical, double and miss text
		// keep their prefab scale.
		if(RisingCutType==CutType.Empty && RisingTextType!=LabelType.AddExp)
		{
			MyTransform.localScale = new Vector3(0.1f,0.1f,1.0f);
		}		
		switch(RisingTextType)
		{
			case LabelType.AddHp:			//加血
				#region 加血文本的动画
				// The float range includes both ends. The integer range for reviseY excludes its
				// maximum, giving 68 to 114.
				reviseX = UnityEngine.Random.Range(-40.0f,40.0f);
				reviseY = UnityEngine.Random.Range(68,115);
				MyTransform.localPosition+=new Vector3(reviseX,reviseY,0.0f);
				iTween.ScaleTo(this.gameObject,iTween.Hash("scale",new Vector3(ScaleX*1.6f,ScaleX*1.6f,1.0f),"time",0.5f,
															"EaseType",iTween.EaseType.easeOutElastic, 
															"oncomplete","next","oncompleteTarget",this.gameObject));
				#endregion
				break;
			
			//--------------------------------------------------------
			case LabelType.CutHp:			//扣血
			#region 扣血文本的动画
				Vector3 v3Scale = MyTransform.localPosition;
				float x1 = 0f;
				float y1 = 0f;
				// Double damage skips the direction offset and animates in place.
				if(RisingCutType!=CutType.Double)
				{
					switch(RisingTextDir)
					{
					case LabelDir.Left:		//向左
						// Left: lifts the text 40 above its start, then targets 70 left and 5 to
						// 35 higher. Starting at (0,0), for example, it goes from (0,40) toward
						// (-70, 40 + y1).
						v3Scale = new Vector3(MyTransform.localPosition.x,Posv3.y+40f,MyTransform.localPosition.z);
						MyTransform.localPosition = v3Scale;
						y1 = UnityEngine.Random.Range(5,36);
						v3Scale = new Vector3(v3Scale.x-70f,v3Scale.y +y1,v3Scale.z);
						break;
					case LabelDir.Right:	//向右
						v3Scale = new Vector3(Posv3.x+34f,Posv3.y+40f,MyTransform.localPosition.z);
						MyTransform.localPosition = v3Scale;
						y1 = UnityEngine.Random.Range(5,36);
						v3Scale = new Vector3(v3Scale.x+70f,v3Scale.y+y1,v3Scale.z);
						break;
					case LabelDir.Top:		//向上
						v3Scale = new Vector3(Posv3.x+26f,Posv3.y+83f,MyTransform.localPosition.z);
						MyTransform.localPosition = v3Scale;
						x1 = UnityEngine.Random.Range(-5,6);
						v3Scale = new Vector3(v3Scale.x+x1,v3Scale.y+30f,v3Scale.z);
						break;
					case LabelDir.Down:		//向下
						// Subtracting (-6,40) moves the text 6 right and 40 down.
						v3Scale -= new Vector3(-6.0f,40.0f,0.0f);
						x1 = UnityEngine.Random.Range(-5,6);
						MyTransform.localPosition = v3Scale;
						v3Scale = new Vector3(v3Scale.x+x1,v3Scale.y-15f,v3Scale.z);
						break;
					}
				}
				switch(RisingCutType)
				{
					case CutType.Empty:
						#region 扣血
						// The scale pop (0.25 s) runs alongside a faster 0.12 s move, and the
						// move's completion drives the next step.
						iTween.ScaleTo(this.gameObject,iTween.Hash("scale",new Vector3(ScaleX*1.6f,ScaleX*1.6f,1f),"time",0.25f,"EaseType",iTween.EaseType.easeOutBack));
						iTween.MoveTo(this.gameObject,iTween.Hash("position",v3Scale,"time",0.12f,"islocal",true,
										"EaseType",iTween.EaseType.linear, 
										"oncomplete","CutHpNext","oncompleteTarget",this.gameObject));
						#endregion
						break;
					case CutType.Double:
						#region 双倍
						DoubleInjurySprite.SetActive(true);
						// The current scale is passed through oncompleteparams so that
						// DoubleCutHpNext can shrink back to it.
						v3Scale = MyTransform.localScale;
						iTween.ScaleTo(this.gameObject,iTween.Hash("scale",new Vector3(MyTransform.localScale.x*1.6f,MyTransform.localScale.y*1.6f,1),"time",0.05f,"EaseType",iTween.EaseType.linear,"oncomplete","DoubleCutHpNext",
													"oncompleteparams",v3Scale,
													"oncompleteTarget",this.gameObject));
						#endregion
						break;
					case CutType.Highest:
						#region 暴击
						HighestSprite.SetActive(true);
						// Critical text first gets the direction offset above, then jumps another
						// 40 to 64 up and slides 70 left.
						y1 = UnityEngine.Random.Range(40,65);
						v3Scale = new Vector3(v3Scale.x,v3Scale.y+y1,MyTransform.localPosition.z);
						MyTransform.localPosition  = v3Scale;
						v3Scale = new Vector3(v3Scale.x-70,v3Scale.y,v3Scale.z);
						iTween.MoveTo(this.gameObject,iTween.Hash("position",v3Scale,"time",0.18f,"islocal",true,
										"EaseType",iTween.EaseType.easeOutCubic, 
										"oncomplete","HighestCutHpNext","oncompleteTarget",this.gameObject));
						#endregion
						break;
					case CutType.Miss:
						#region Miss
						// Miss text scales to an absolute 0.8, not relative to its start.
						iTween.ScaleTo(this.gameObject,iTween.Hash("scale",new Vector3(0.8f,0.8f,1.0f),"time",0.5f,"EaseType",iTween.EaseType.easeOutBack));
						iTween.MoveTo(this.gameObject,iTween.Hash("position",v3Scale,"time",0.15f,"islocal",true,
										"EaseType",iTween.EaseType.linear, 
										"oncomplete","CutHpNext","oncompleteTarget",this.gameObject));
						#endregion
						break;
				}
				#endregion
				break;
			
			//--------
			case LabelType.AddExp:	//经验文本
				break;
		}
	}
	//Ani执行完毕
	void next()
	{
		iTween.ScaleTo(this.gameObject,iTween.Hash("scale",new Vector3(0.1f,0.1f,1.0f),"time",0.2,
				"EaseType",iTween.EaseType.linear,"delay",0.5f,
				"oncomplete","Destroy_this","oncompleteTarget",this.gameObject));
	}
	//扣血文本NEXT1,延时有点长,用协程
	void CutHpNext()
	{
		StartCoroutine(CutHpNextWaitTime());
	}	
	private IEnumerator CutHpNextWaitTime()
	{
		// Holds the text for 0.35 s before the final drift.
		yield return new WaitForSeconds(0.35f);
		CutHpNext2();
	}
	//扣血文本NEXT1,变小
	void CutHpNext2()
	{
		Vector3 v3Scale = MyTransform.localPosition;
		float x1 = 0f;
		float y1 = 0f;
		int xy = 0;
		switch(RisingTextDir)
		{
			case LabelDir.Left:		//向左
				// Left drifts 5 to 12 left and 50 to 59 up or down at random; Right uses 60 to 69
				// vertically.
				x1 = UnityEngine.Random.Range(5,13);
				y1 = UnityEngine.Random.Range(50,60);
				xy = UnityEngine.Random.Range(0,2);
				if(xy==0)
				{
					v3Scale = new Vector3(v3Scale.x-x1,v3Scale.y+y1,v3Scale.z);
				}
				else
				{
					v3Scale = new Vector3(v3Scale.x-x1,v3Scale.y-y1,v3Scale.z);
				}
				break;
			case LabelDir.Right:	//向右
				x1 = UnityEngine.Random.Range(5,13);
				y1 = UnityEngine.Random.Range(60,70);
				xy=UnityEngine.Random.Range(0,2);
				if(xy==0)
				{
					v3Scale = new Vector3(v3Scale.x+x1,v3Scale.y+y1,v3Scale.z);
				}
				else
				{
					v3Scale = new Vector3(v3Scale.x+x1,v3Scale.y-y1,v3Scale.z);
				}
				break;
			case LabelDir.Top:		//向上
				v3Scale = new Vector3(v3Scale.x,v3Scale.y+45f,v3Scale.z);
				break;
			case LabelDir.Down:		//向下
				v3Scale = new Vector3(v3Scale.x,v3Scale.y-40f,v3Scale.z);
				break;
		}
		// Miss text never fades or rescales and only drifts before being destroyed.
		if(RisingCutType!=CutType.Miss)
		{
			AlphaBegin = true;
		}
		if(RisingCutType!=CutType.Miss)
		{
			iTween.ScaleTo(this.gameObject,iTween.Hash("scale", new Vector3(ScaleX,ScaleX,1.0f),"time",0.25f,"EaseType",iTween.EaseType.linear));
		}
		iTween.MoveTo(this.gameObject,iTween.Hash("position",v3Scale,"time",0.3f,"islocal",true,
										"EaseType",iTween.EaseType.linear, 
										"oncomplete","Destroy_this","oncompleteTarget",this.gameObject));
	}
	//双倍扣血文本NEXT1	
	void DoubleCutHpNext(Vector3 v3)
	{
		// Double damage shrinks back in 0.05 s, then holds for 1.5 s and is destroyed without
		// fading.
		iTween.ScaleTo(this.gameObject,iTween.Hash("scale", new Vector3(v3.x,v3.y,1.0f),"time",0.05f,
															"EaseType",iTween.EaseType.linear,
															"oncomplete","DoubleCutHpNext2",
															"oncompleteTarget",this.gameObject));
	}
	//扣血文本NEXT2,延时有点长,用协程
	void DoubleCutHpNext2()
	{
		StartCoroutine(DoubleCutHpNextWaitTime());
	}
	private IEnumerator DoubleCutHpNextWaitTime()
	{
		yield return new WaitForSeconds(1.5f);
		Destroy_this();
	}
	//暴击
	void HighestCutHpNext()
	{
		StartCoroutine(HighestCutHpNextWaitTime());
	}
	private IEnumerator HighestCutHpNextWaitTime()
	{
		// Critical text holds for a random 0.2 to 0.5 s before drifting.
		float randomTime = UnityEngine.Random.Range(0.2f,0.5f);
		yield return new WaitForSeconds(randomTime);
		HighestCutHpNext2();
	}
	//暴击2
	void HighestCutHpNext2()
	{
		Vector3 v3Scale = MyTransform.localPosition;
		float x1 = 0f;
		int xy = 0;
		// Drifts 15 to 42 units left or right at random while fading.
		x1 = UnityEngine.Random.Range(15,43);
		xy = UnityEngine.Random.Range(0,2);
		if(xy==0)
		{
			v3Scale = new Vector3(v3Scale.x-x1,v3Scale.y,v3Scale.z);
		}
		else
		{
			v3Scale = new Vector3(v3Scale.x+x1,v3Scale.y,v3Scale.z);
		}
		AlphaBegin = true;
		iTween.MoveTo(this.gameObject,iTween.Hash("position",v3Scale,"time",0.45f,"islocal",true,
										"EaseType",iTween.EaseType.linear, 
										"oncomplete","Destroy_this","oncompleteTarget",this.gameObject));
	}
	/// <summary>
	/// 销毁方法
	/// </summary>
	void Destroy_this()
	{
		Destroy(gameObject);
	}
	void OnDestroy()
	{
		// Removes this object's tweens so that none of them run against a destroyed object.
		iTween.Stop(gameObject);
	}
	//淡出动画
	void Update()
	{
		if(AlphaBegin)
		{
			// Unscaled time. Every 0.05 s alpha drops by 0.04, so about 6 steps, or 0.24, fit into
			// the 0.3 s drift of CutHpNext2 before it is destroyed.
			AlphaTime += Time.deltaTime/Time.timeScale;
			if(AlphaTime >= 0.05f)
			{
				AlphaTime = 0f;
				if(mPanel!=null){	
					mPanel.alpha -=0.04f;
				}else{
					Label.alpha -=0.04f;
				}
			}
		}
	}
}
