/*
 * Shows a reward panel built from a '#'-separated message. SetDate keeps the text before the first
 * '?', and one second later ShowPanel parses button text, a claim code, a cost and two
 * '_'-separated lists of "IDxCount" entries, making one SevenDayItem per entry: the first four go
 * under TopItem and the rest under DownItem. GetItemTexture waits until each item's description
 * exists, then loads its PNG, and LoadDone caches one material per icon ID. Update animates the
 * selection frame, runs a countdown that claims the free reward, and keeps the particles on the
 * panel's render queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using InterMsg;
using AFEngine;
using System;

public class FBStatistics : AFUI
{
	public int AnimCount = 1;			//第一个动画的循环次数

	public Shader Item_Shader;

	//文字
	public UILabel ButtonFont;
	public UILabel NeedVcoin;
	public UILabel CountLabel;

	//光圈
	public UISprite SelectedEffect;
	//圆币
	public UISprite YBSprite;

	//物品实体
	public GameObject ItemPrefab;
	//按钮
	public GameObject Button1;
	public GameObject Button2;

	//粒子
	public GameObject Partycle;
	public ParticleRenderQ mRD;

	//奖品父控件
	public Transform TopItem;
	public Transform DownItem;

	//动画控件
	public FBAnimTexture Anim1;
	public FBAnimTexture Anim2;
	public FBAnimTexture Anim3;


	private int SelectedState = 1;		//物品选择框状态
	private int mCount = 8;				//自动领取倒计时
	/// <summary>
	/// Replaced in ShowPanel with the panel's startingRenderQueue + 1; Update pushes it to every
	/// particle.
	/// </summary>
	private int depth = 3003;

	private float mTime = 0;
	private float sTime = 0;

	private string BTMsg;

	public override void AFUIInit(object param)
	{
		this.gameObject.transform.localPosition = new Vector3 (UICamera.mainCamera.orthographicSize,UICamera.mainCamera.orthographicSize,1);
		SetDate (param);
	}

	private UIMsgReceive _UIMsgReceive;
	private UIPanel mPanel;
	private void Awake()
	{
		// Needs a GameObject named "UI" carrying UIMsgReceive; SetDate repeats the lookup in case
		// it runs before Awake.
		_UIMsgReceive = GameObject.Find ("UI").GetComponent<UIMsgReceive> ();
		mPanel = this.GetComponent<UIPanel> ();

		//读取动画资源
		Anim1.AllTexture.Add (Global.TextAssetToTexture ("tongguan/guang/0"));

		Anim2.AllTexture.Add (Global.TextAssetToTexture ("tongguan/logo/0"));
		Anim2.AllTexture.Add (Global.TextAssetToTexture ("tongguan/logo/1"));
		Anim2.AllTexture.Add (Global.TextAssetToTexture ("tongguan/logo/2"));
		Anim2.AllTexture.Add (Global.TextAssetToTexture ("tongguan/logo/3"));
		Anim2.AllTexture.Add (Global.TextAssetToTexture ("tongguan/logo/4"));

		Anim3.AllTexture.Add (Global.TextAssetToTexture ("tongguan/lizi/0"));
		Anim3.AllTexture.Add (Global.TextAssetToTexture ("tongguan/lizi/1"));
		Anim3.AllTexture.Add (Global.TextAssetToTexture ("tongguan/lizi/2"));
		Anim3.AllTexture.Add (Global.TextAssetToTexture ("tongguan/lizi/3"));

		// Init sets the panel alpha to 0, so nothing shows until ShowPanel sets it back to 1.
		Init ();
	}

	//初始化
	private void Init()
	{
		//清除物品
		foreach(Transform child in TopItem)
		{
			if(child.name != "Selected")
				Destroy(child.gameObject);
		}

		foreach(Transform child in DownItem)
		{
			if(child.name != "Selected")
				Destroy(child.gameObject);
		}


		// A null atlas stops the frame animation in Update until SetDate assigns one.
		SelectedEffect.atlas = null;
		SelectedEffect.gameObject.SetActive (false);
		mTime = 0;
		SelectedState = 1;

		ItemMat.Clear ();
		Items.Clear ();

		BTMsg = mmsg = string.Empty;
		mPanel.alpha = 0;
	}

	private List<SevenDayItem> Items = new List<SevenDayItem>();
	private void Start () 
	{
		CountLabel.text = "(8s)";
		Partycle.SetActive (false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		//选择框动画
		if(SelectedEffect.atlas!=null)
		{
			mTime = mTime + Time.deltaTime;
			// Every 0.2 s SelectedState steps 1→2→3→4→1, giving sprite names "0001" to "0004".
			if(mTime >= 0.2)
			{
				mTime = 0;
				SelectedState = SelectedState + 1;
				if(SelectedState > 4)
				{
					SelectedState = 1;
				}
				SelectedEffect.spriteName = "000"+SelectedState.ToString();
			}
		}

		//领取倒计时
		sTime = sTime + Time.deltaTime;
		// Starting from 8, the label shows 7 … 0 over eight seconds, and the ninth tick goes below
		// zero and claims.
		if(sTime >= 1)
		{
			sTime = 0;
			mCount = mCount -1;
			if(mCount < 0)
			{
				mCount = 0;
				CountLabel.text = string.Empty;

				// mCount is held at 0, so every later second goes below zero again and calls
				// Free_Click again while the panel exists.
				Free_Click();
			}
			else
			{
				CountLabel.text = "("+mCount.ToString()+"s)";
			}
		}
	
		//粒子置于前端
		foreach(SortingLayerController QQ in mRD.AllParticle)
		{
			// Only particles with a different queue are changed, and mUpdate is set so they apply
			// the new value.
			if(QQ.mRenderQueue != depth)
			{
				QQ.mRenderQueue = depth;
				QQ.mUpdate = true;
			}
		}
	}

	private string mmsg = string.Empty;
	public void SetDate(object msg)
	{
		if (_UIMsgReceive == null) 
		{
			_UIMsgReceive = GameObject.Find ("UI").GetComponent<UIMsgReceive> ();
		}

		if (mPanel == null) 
		{
			mPanel = GetComponent<UIPanel> ();
		}

		SelectedEffect.atlas = _UIMsgReceive.SelectedEffect;

		// Only the text before the first '?' is kept, e.g. "a#b?c" becomes "a#b"; a param that is
		// not a string throws on the cast.
		mmsg = ((string)msg).Split('?')[0];
		Invoke ("ShowPanel", 1f);
	}

	private void ShowPanel()
	{
		AFUIManager.GetInstance().Close("afmenu");

		mPanel.alpha = 1;
		Anim2.StartAnim ();

		//显示粒子
		Partycle.SetActive(true);

		//设置粒子队列
		UIPanel QQ = this.gameObject.GetComponent<UIPanel> ();				//获取Panel
		// One above the panel's starting queue, so the particles come after the panel's own
		// widgets in draw order.
		depth = QQ.startingRenderQueue + 1;
		mRD.SetRenderQ (depth, false);


		//拆分物品
		List<string> stringg = new List<string>();
		List<string> stringz = new List<string>();

		if( mmsg.Contains("#"))
		{
			string[] testss = mmsg.Split('#');

			// Needs at least five fields: [0] button text, [1] code sent by Vcoin_Click, [2] cost
			// label, [3] first item list, [4] second item list; with fewer fields, no items or
			// button changes are made.
			if(testss.Length > 4)
			{
				ButtonFont.text = testss[0];
				BTMsg = testss[1];
				NeedVcoin.text = testss[2];
				// SetYBPos reads NeedVcoin.width, so it runs shortly after the cost text is set.
				Invoke("SetYBPos",0.25f);

				if(!string.IsNullOrEmpty(testss[3]))
				{
					if (testss [3].Contains ("_")) 
					{
						// Empty pieces are skipped, e.g. "5x1_7x2_" gives two entries.
						string[] m = testss [3].Split ('_');
						for (int i = 0; i < m.Length; i++) 
						{
							if (!string.IsNullOrEmpty (m [i])) 
							{
								stringg.Add (m [i]);
							}
						}
					} 
					else 
					{
						stringg.Add (testss [3]);
					}
				}


				// An empty fifth field shows only Button1, centred; any other value shows both
				// buttons side by side.
				if(string.IsNullOrEmpty(testss [4]))
				{
					Button1.SetActive(true);
					Button2.SetActive(false);
					Button1.transform.localPosition = new Vector3(0,-258,0);
				}
				else
				{
					// The value "2" adds no second-list items but still shows both buttons.
					if (testss [4] != "2") 
					{
						if (testss [4].Contains ("_")) 
						{
							string[] m = testss [4].Split ('_');
							for (int i = 0; i < m.Length; i++) 
							{
								if (!string.IsNullOrEmpty (m [i])) 
								{
									stringz.Add (m [i]);
								}
							}
						} 
						else 
						{
							stringz.Add (testss [4]);
						}
					}

					Button1.SetActive(true);
					Button2.SetActive(true);
					Button1.transform.localPosition = new Vector3(-167,-258,0);
					Button2.transform.localPosition = new Vector3(167,-258,0);
				}
			}
		}


		// Items are counted across both lists, e.g. 3 + 2 = 5: indexes 0–3 go under TopItem and 4
		// goes under DownItem.
		int alluse = stringg.Count + stringz.Count;

		if (alluse > 0) 
		{
			TopGrid = TopItem.GetComponent<UIGrid> ();
			DownGrid = DownItem.GetComponent<UIGrid> ();

			for (int i = 0; i < alluse; i++) 
			{
				GameObject tt = GameObject.Instantiate (ItemPrefab) as GameObject;
				if (i < 4) 
				{
					tt.transform.parent = TopItem;
				} 
				else 
				{
					tt.transform.parent = DownItem;
				}

				tt.transform.localScale = Vector3.one;
				tt.transform.localPosition = Vector3.zero;




				SevenDayItem script = tt.GetComponent <SevenDayItem> ();
				script.init (gameObject);

				string ItemID = "0";
				string ItemCount = "1";

				// Entries without an 'x' keep ID "0" and count "1"; "1001x3" gives ID 1001 and
				// count 3, and "12x3x4" gives 12 and 3.
				if (i < stringg.Count) 
				{
					if (stringg [i].Contains ("x") && stringg [i].Split ('x').Length > 1) 
					{
						ItemID = stringg [i].Split ('x') [0];
						ItemCount = stringg [i].Split ('x') [1];
					}
				}
				else
				{
					if (stringz [i - stringg.Count].Contains ("x") && stringz [i - stringg.Count].Split ('x').Length > 1) 
					{
						ItemID = stringz [i - stringg.Count].Split ('x') [0];
						ItemCount = stringz [i - stringg.Count].Split ('x') [1];
					}
				}
                
                // TryParse writes 0 to TypeID when ItemID is not a number.
                int.TryParse(ItemID, out script.TypeID);

				script.Num.text = ItemCount;
				StartCoroutine (GetItemTexture (script));

				if(script.Double != null)
				{
					// Second-list items turn on Double and, if present, set Day to the first '#'
					// field, the same text as the button.
					if(i < stringg.Count)
					{
						script.Double.SetActive(false);
					}
					else
					{
						if(script.Day!=null)
						{
							script.Day.text = mmsg.Split('#')[0];
						}

						script.Double.SetActive(true);
					}
				}
			}

			// Both grids are laid out once, 0.1 s later, after every item has been added.
			Invoke("Reposition",0.1f);
		}
	}

	//调整控件排列
	private UIGrid TopGrid;
	private UIGrid DownGrid;
	private void Reposition()
	{
		TopGrid.Reposition ();
		DownGrid.Reposition ();
	}

	//关闭
	public void Close()
	{
		OnDestroy ();
	}

	//资源路径字典
	private Dictionary<string,Material> ItemMat = new Dictionary<string, Material>();

	//设置物品描述文件，获取图片
	private IEnumerator GetItemTexture ( SevenDayItem Item ,float waitCount = 0f)
	{
		// The first call waits 0 s; retries pass 0.5 s.
		yield return new WaitForSeconds( waitCount );

		if(Item != null)
		{
            if (Global.mInterClient != null)
            {
                lock (Global.mInterClient.mItemDesp2)
                {
                    // A missing description is requested, and the coroutine starts again every 0.5
                    // s until it appears, with no limit on tries.
                    if (!Global.mInterClient.mItemDesp2.ContainsKey(Item.TypeID))
                    {
                        Global.mInterClient.GetItemDesp(Item.TypeID, string.Empty);
                        StartCoroutine(GetItemTexture(Item, 0.5f));
                        yield break;
                    }

                    Items.Add(Item);

                    //转换物品ICON
                    string IconID = ToolsID2String.tran(Global.mInterClient.mItemDesp2[Item.TypeID].mIconID);

                    //显示特效
                    Item.ItemEffect.atlas = _UIMsgReceive.Res_ItemEffect;
                    Item.ItemEffect.spriteName = string.Empty;
                    Item.OpenEffect = true;
                    Item.StartLoading = true;
                    // Integer Random.Range excludes the upper bound, so the effect index is 0 to
                    // 3.
                    Item.mEffectID = UnityEngine.Random.Range(0, 4);

                    //设置特效颜色
                    int theQuality = Global.mInterClient.mItemDesp2[Item.TypeID].mQuality;
                    Item.EffectColor = EquipUtil.GetEffectColor(theQuality);
                    // An empty colour from GetEffectColor turns the effect off for that quality.
                    if (Item.EffectColor.Equals(string.Empty))
                    {
                        Item.OpenEffect = false;
                    }


                    string path = "data/i/" + IconID + ".png";

                    //异步加载
                    LoadParam lp = new LoadParam();
                    lp.IconID = IconID;
                    lp.ItemTex = Item.ItemTex;
                    // lp travels with the request so LoadDone knows which icon ID and texture the
                    // bytes belong to.
                    Global.netload.LoadData(path, new LoadCallback(LoadDone), lp, false);
                }
            }

        }
    }

	//资源下载回调
	private void LoadDone(System.Object retValue, System.Object param)
	{
		byte[] data = (byte[]) retValue;
		LoadParam lp = (LoadParam)param;
		if(data != null)
		{
			Texture2D tempT = Global.byte2texture(data);
			if(tempT != null)
			{
				//是否已加载过技能icon
				if(ItemMat.ContainsKey(lp.IconID))
				{
					lp.ItemTex.material = ItemMat[lp.IconID];
				}
				else
				{
					Material tempM = new Material( Item_Shader );
					tempM.mainTexture = tempT;
					lp.ItemTex.material = tempM;
					ItemMat[lp.IconID] = tempM;
				}
				
				tempT = null;
			}
			data = null;
		}
	}

	/// <summary>
	/// Holds the icon ID and target UITexture across the asynchronous load.
	/// </summary>
	class LoadParam
	{
		public string IconID;
		public UITexture ItemTex;
	}

	//领取按钮方法
	public void Free_Click()
	{
		if(Global.mInterClient != null)
		{
			// The free claim sends a fixed argument, while Vcoin_Click sends the code parsed from
			// the message.
			Global.mInterClient.IconTalk("UndercityAward",string.Empty,"101");
		}
	}

	//钻石领取按钮方法
	public void Vcoin_Click()
	{
		if(Global.mInterClient != null)
		{
			Global.mInterClient.IconTalk("UndercityAward",string.Empty,BTMsg);
		}
	}
	
	//玩具光圈位移
	private void Selected_Click(GameObject obj)
	{
		// Opens the item tip and moves the frame onto the clicked item by copying its parent,
		// scale and position.
		SevenDayItem ss = obj.GetComponent <SevenDayItem> ();
		ItemTipPanel.Instance.Init (null, ss.TypeID, string.Empty, true, true, -1);
		ItemTipPanel.Instance.mTargetTip = SelectedEffect.gameObject;
		SelectedEffect.gameObject.transform.parent  = obj.transform.parent;
		SelectedEffect.gameObject.transform.localScale = new Vector3 (obj.transform.localScale.x,obj.transform.localScale.y,obj.transform.localScale.z);
		SelectedEffect.gameObject.transform.localPosition = new Vector3 (obj.transform.localPosition.x,obj.transform.localPosition.y,obj.transform.localPosition.z);
		SelectedEffect.gameObject.SetActive(true);
	}

	//设置圆币位置-Invoke调用
	private void SetYBPos()
	{
		// The coin goes left of the cost label at x minus half the width minus 3, e.g. x 40 and
		// width 30 give 22; y is fixed at -51.
		YBSprite.transform.localPosition = new Vector3(NeedVcoin.transform.localPosition.x - NeedVcoin.width/2 - 3,-51);
	}

	//按钮音效
	public void PlaySound()
	{
		Global.OpenCloseSound ();
	}

	//销毁action
	void OnDestroy()
	{
		// Also unloads unused assets and forces a garbage collection when the panel goes away.
		Destroy (gameObject);
		Resources.UnloadUnusedAssets();
		GC.Collect ();
	}
}
