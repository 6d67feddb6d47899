/*
 * Shows, and handles clicks on, a button that sends the main character to DisplayMap's last
 * searched map and coordinates. ShowFlyButton fills the label with VIP or the counted item stacks
 * and may show a first-use tip. Click_FlyButton does one of three things: it sends a shop tip
 * message, raises an alert, or stops walking, plays an effect and a sound and calls Fly half a
 * second later through Invoke. Fly passes the stored destination to Global.mInterClient and
 * destroys the button's object. Instance holds the last object that ran Awake.
 */
using UnityEngine;
using AF_Graphics;
using AFEngine;
using Text;
using InterMsg;

public class FlyShoeButton : MonoBehaviour 
{
	const int ADD_SKILL_EFFECT = 32790;
	const int ADD_GOTO_SHOP_TIPS = 32808;
	const int SHOP_TYPE_AT_ONCE = 2;
	const int MAX_ITEM = 49;
	const int LITTLE_ZHOU_ID = 19067;

	public static FlyShoeButton Instance;
	public GameObject FirstThreeTips;
	public UILabel mFlyShoeNum;
	public SceneSound _SceneSound;
	
	void Awake()
	{
		Instance = this;
		FirstThreeTips.SetActive(false);
	}

	public void ShowFlyButton()
	{
		// Without a client, a target or DisplayMap.CouldUseFeiXie, the method returns early and
		// the button keeps its current active state.
		if(Global.mInterClient == null || DisplayMap.mTarget == null || !DisplayMap.CouldUseFeiXie)
		{
			return;
		}
		if(VIP.VIPTIME > 0)
		{
			mFlyShoeNum.applyGradient = true;
			mFlyShoeNum.text = "VIP";
		}
		else
		{
			mFlyShoeNum.applyGradient = false;
			mFlyShoeNum.text = "x" + CountShoeNum().ToString(); 
		}
		// The counter is stored in PlayerPrefs per character name, so the tip shows on the first
		// three calls. An absent key is set to 1 and the tip shown; 1 and 2 are shown and raised
		// to 2 and 3; at 3 the tip stays hidden from then on.
		string FlyShoeKey = ((InterGhost)Global.mInterClient.mMainCharacter).mName + "FlyShoe";
		if(PlayerPrefs.HasKey(FlyShoeKey))
		{
			int FlyShoeNum = PlayerPrefs.GetInt(FlyShoeKey);
			if(FlyShoeNum < 3)
			{
				FirstThreeTips.SetActive(true);
				FlyShoeNum++;
				PlayerPrefs.SetInt(FlyShoeKey,FlyShoeNum);
			}
			else
			{
				FirstThreeTips.SetActive(false);
			}
		}
		else
		{
			PlayerPrefs.SetInt(FlyShoeKey,1);
			FirstThreeTips.SetActive(true);			
		}
		
		gameObject.SetActive(true);
	}
	
	public void HideFlyButton()
	{
		DisplayMap.mFlyToFight = false;
		gameObject.SetActive(false);
	}
	
	public void Click_FlyButton()
	{
        if (DisplayMap.mTarget != null && DisplayMap.mTarget.mPetrifaction)
        {
            return;
        }
		// With VIP time the item count is not checked, so a VIP player can fly while holding none.
		if(VIP.VIPTIME <= 0 && CountShoeNum() <= 0)
		{
			MsgDispatch.SendMsg(ADD_GOTO_SHOP_TIPS,SHOP_TYPE_AT_ONCE);
		}
		else
		{
			if(!DisplayMap.mLastFindMap.Contains(Global.mInterClient.mMap.mMap_ID))
			{
				DisplayMap.mTarget.StopGoto();
				PlayFlyEffect();
				PlaySound();
				Invoke("Fly",0.5f);
			}
			else
			{
				Global.Alert("路程太短没必要使用飞鞋!");
			}
			
		}
		HideFlyButton();
	}
	
	/// <summary>
	/// 飞！
	/// </summary>
	void Fly()
	{
        if (Global.mInterClient != null)
        {
            Global.mInterClient.Fly(DisplayMap.mLastFindMap, DisplayMap.mLastFindMapX, DisplayMap.mLastFindMapY, 1, DisplayMap.mLastFindTargetName, 0);
            Destroy((Object)gameObject);
        }
	}

    void PlayFlyEffect()
    {
        if (DisplayMap.mTarget == null) { return; }
        System.Collections.Generic.Dictionary<object, object> _dic = new System.Collections.Generic.Dictionary<object, object>();
        _dic["skill_name"] = "skill406";
        _dic["skill_type"] = 406;
        _dic["paramID"] = DisplayMap.mTarget.mParam;
        _dic["resID"] = 0;
        _dic["ownerID"] = DisplayMap.mTarget.mParam;
        _dic["paramX"] = DisplayMap.mTarget.mPixelPositionX;
        _dic["paramY"] = DisplayMap.mTarget.mPixelPositionY;
        _dic["local"] = true;
        MsgDispatch.SendMsg(ADD_SKILL_EFFECT, _dic);
    }

	void PlaySound()
	{
		if(_SceneSound == null)
		{
			return;
		}
		if(_SceneSound.feixie == null)
		{
			_SceneSound.feixie = Resources.Load("Audio/tulongaudio/feixie", typeof(AudioClip)) as AudioClip;
		}
		AudioSource mAudioSource = _SceneSound.GetComponent<AudioSource>();
		if(mAudioSource != null)
		{
			mAudioSource.volume = 1;
			if(mAudioSource.isPlaying)
			{
				mAudioSource.Stop();
			}
		}
		_SceneSound.PlaySound("feixie");
	}
	
	/// <summary>
	/// 计算飞鞋个数
	/// </summary>
	int CountShoeNum()
	{
		int num = 0;
		// Scans slots 0 to MAX_ITEM - 1 and sums the stack size of each item whose type is
		// LITTLE_ZHOU_ID; stacks of 5 and 3 give 8, which shows as "x8".
		lock(Global.mInterClient.mMainCharacter.mItems)
		{
			for(int i = 0;i < MAX_ITEM;++i)
			{
				if(Global.mInterClient.mMainCharacter.mItems.ContainsKey(i))
				{
					InterItem _tmpItem = (InterItem)Global.mInterClient.mMainCharacter.mItems[i];
					if(_tmpItem.mTypeID == LITTLE_ZHOU_ID)
					{
						num += _tmpItem.mZipNum;
					}
				}
			}
		}
		return num;
	}
}
