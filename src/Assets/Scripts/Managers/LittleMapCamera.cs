/*
 * While LittleMap.mapEmergy is set, refreshes a mini-map every 0.14 s. Each refresh moves and
 * rotates the self marker to DisplayMap.mTarget and shows certain mid-layer buildings as tk2d
 * sprites under showPool. Sprites come from 40 pre-made inactive objects in otherList, and more
 * are instantiated when that list runs out. Children of showPool are reused by index, and surplus
 * ones are hidden rather than returned to the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class LittleMapCamera : MonoBehaviour
{
	public GameObject self;
	public GameObject otherPrefab;
	public GameObject otherPool;
	public GameObject showPool;
	
	const int InitNumber = 40;
	float updatetime = 0.0f;
	
	List<GameObject> otherList = new List<GameObject>();
	
	void Start()
	{
		InitPool();
	}
	
	void InitPool()
	{
		for(int i = 0; i < InitNumber; i++)
		{
			GameObject new_prefab = GameObject.Instantiate(otherPrefab) as GameObject;
			new_prefab.name = "Other";
			new_prefab.SetActive(false);
			new_prefab.transform.parent = otherPool.transform;
			new_prefab.transform.localScale = Vector3.one;
			
			otherList.Add(new_prefab);
		}
	}
	
	public void UpdateLittleMapCamera()
	{
		if(!LittleMap.mapEmergy)
			return ;
		
		// Time is counted as fixedDeltaTime per call, so the interval is measured in calls; with a
		// 0.02 s step, about seven or eight calls pass between refreshes.
		updatetime += Time.fixedDeltaTime;
		if(updatetime > 0.14f)
		{
			UpdateSelf();
			UpdateOther();
			
			if(!gameObject.activeSelf)
				gameObject.SetActive(true);

			updatetime = 0.0f;
			
			if(DisplayMap.mTarget!=null)
			{
				int dir = DisplayMap.mTarget.mPlayer.Direction;
				// For example, direction 2 gives a z rotation of -90 degrees.
				self.transform.localEulerAngles = new Vector3(0,0,dir*-45);
			}
			
		}
	}
	
	void UpdateSelf()
	{
		if(DisplayMap.mTarget == null)
			return ;
		Vector3 playerPos = DisplayMap.mTarget.transform.position ;

		self.transform.position = playerPos ;
		TransformUtil.SetZ(self.transform, 100);
		
		if(!self.activeSelf)
			self.SetActive(true);
	}
	
	void UpdateOther()
	{
		List<OtherStruct> list = GetNeedToShowList();
		int next_count = list.Count;
		int cur_count = showPool.transform.childCount;
		GameObject show_sprite = null;
		int LittleMap = LayerMask.NameToLayer("LittleMap");
		for(int k = 0; k < next_count; k++)
		{
			// Entries beyond the children already under showPool take an object from the pool,
			// which is scaled to 39 only once, when it is first added.
			if(k >= cur_count)
			{
				show_sprite = GetGameObject();
				
				show_sprite.transform.parent = showPool.transform;
				TransformUtil.SetScale(show_sprite.transform , 39);
			}
			else
			{
				show_sprite = showPool.transform.GetChild(k).gameObject;
			}
			show_sprite.transform.localPosition = list[k].pos;
			show_sprite.GetComponent<tk2dSprite>().SetSprite(list[k].spriteName);
			
            show_sprite.SetActive(true);
			show_sprite.layer = LittleMap;
			
		}
		
		// Surplus children are only deactivated, so showPool keeps every object it has ever
		// received.
		for(int j = 0; j < cur_count - next_count; j++)
		{
			showPool.transform.GetChild(next_count + j).gameObject.SetActive(false);
		}
	}
	
	struct OtherStruct
	{
		public Vector3 pos;
		public string spriteName;
	}
	
	List<OtherStruct> GetNeedToShowList()
	{
		DisplayMap.mSceneCharactersNum = 0;
		
		List<OtherStruct> infectedlist = new List<OtherStruct>();
		List<DisplayPixesObject> allObjs_mid = DisplayMap.mLayerMid.mObjs;
		// Walking backwards puts the last object of mObjs first, so that object gets showPool
		// child 0.
		for (int i = allObjs_mid.Count - 1; i >=0 ; i--)
		{
			DisplayPixesObject obj = allObjs_mid[i];
			string spName = GetShowSpriteName(obj);
			if (string.IsNullOrEmpty(spName))
				continue;
			
			OtherStruct other;
            other = new OtherStruct();
            // Pixel y is negated to give the map's local y, and z is fixed at 387.
            other.pos = new Vector3(obj.mPixelPositionX, -obj.mPixelPositionY, 387);
            other.spriteName = spName;
			
			infectedlist.Add(other);	

		}
		return infectedlist;
		
	}
	
	/// <summary>
	/// Only these three building types appear on the map; any other type returns an empty name and
	/// is skipped by the caller.
	/// </summary>
	string GetShowSpriteName(DisplayPixesObject dpObject)
	{
		switch (dpObject.mObjectType)
		{
		case EPixmapObjType.Building_Type_Jungle:
				return "hong";
		case EPixmapObjType.Building_Neutral:
				return "cheng";
		case EPixmapObjType.Building_Garden:
				return "lv";
		default:
				return string.Empty;
		}
	}

	GameObject GetGameObject() 
	{
		if(otherList.Count > 0)
		{
			GameObject ret = otherList[0];
			otherList.Remove(ret);
			return ret;
		}
		else
		{
			// When the pool is empty, a new object is made here and the caller then moves it under
			// showPool.
			GameObject new_prefab = GameObject.Instantiate(otherPrefab) as GameObject;
			new_prefab.name = "OtherEx";
			new_prefab.SetActive(false);
			new_prefab.transform.parent = otherPool.transform;
			
			return new_prefab;
		}
	}
}
