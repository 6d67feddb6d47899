/*
 * Builds a shortcut-assignment panel. SetDetail parses a semicolon-separated string and starts
 * asynchronous icon loads for nine skill slots, one attack entry and one quick-button entry. The
 * attack and quick-button entries are each drawn on three textures. LoadDone turns the loaded
 * bytes into a texture and applies it through a masked material. FixedUpdate loops a hand-pointer
 * animation. KuaijielanClick passes the chosen slot, with targetid, flag and itempos, to
 * Rotary.SetKuaijiejian and then destroys the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ShortcutGrayPanel : MonoBehaviour
{
	public Shader Item_Shader;
	public Texture yuanMask;
	public Texture diamondMask;
	public UISprite handTip;
	public List<UITexture> skillTextures=new List<UITexture>();
	public List<UITexture> attackTextures=new List<UITexture>();
	public List<UITexture> quickButtonTextures=new List<UITexture>();
	public int targetid;
	public int flag;
	public int itempos=-1;

	public float time;
	public float firstduration=1.0f;
	public float secondduratoin=1.0f;
	public Transform zhiyinbtn;
	public bool guide=false;
	public float speed=40.0f;

	// Use this for initialization
	void Start ()
	{
		handTip.alpha=0.7f;
		handTip.transform.localPosition=Vector3.zero;
		handTip.transform.localScale=new Vector3(1.2f,1.2f,1.2f);
		time=0;
		if(guide){
			handTip.gameObject.SetActive(false);
		}
	}

	void FixedUpdate(){
		time+=Time.fixedDeltaTime;
		// With the defaults, the hand moves and fades in for 0 to 1 s, holds for 1 to 1.3 s, moves
		// and fades out for 1.3 to 2.3 s, and then resets. The first phase raises alpha by 0.3 in
		// total and lowers scale by 0.2 in total, from 1.2 to 1.0.
		if(time<firstduration){
			handTip.transform.localPosition+=new Vector3(-1,1,0)*speed*Time.fixedDeltaTime;
			float al=0.3f/firstduration*Time.deltaTime;
			float sc=0.2f/firstduration*Time.deltaTime;
			handTip.transform.localScale-=Vector3.one*sc;
			handTip.alpha+=al;
		}
		else if(time<firstduration+0.3f){
			handTip.alpha=1.0f;
			handTip.transform.localScale=Vector3.one;
		}
		else if(time<(firstduration+0.3f+secondduratoin)){
			handTip.transform.localPosition+=new Vector3(-1,1,0)*speed*Time.fixedDeltaTime;
			// The fade-out rate is based on firstduration, not secondduratoin.
			float al=0.3f/firstduration*Time.deltaTime;
			handTip.alpha-=al;
		}
		else
		{
			handTip.transform.localPosition=Vector3.zero;
			handTip.transform.localScale=new Vector3(1.2f,1.2f,1.2f);
			handTip.alpha=0.7f;
			time=0;
		}
	}

	public void SetDetail(string detail)
	{
		if(string.IsNullOrEmpty(detail))
		{
			return;
		}
		try{
			// Each entry takes five fields, and fields 0, 1 and 3 are id, type and icon. For
			// example, slot 2 reads splits[10], [11] and [13]. The last entry reads index 53, so
			// at least 54 fields are needed. A shorter string or a non-numeric field throws, and
			// the exception is logged; slots that were set before the failure keep their loads.
			string[] splits=detail.Split(new char[]{';'});
			int type,id,icon;

			for(int i=0;i<=8;i++)
			{
				id=int.Parse(splits[5*i]);
				type=int.Parse(splits[5*i+1]);
				icon=int.Parse(splits[5*i+3]);
				SetOneSkill(skillTextures[i],id,type,icon,diamondMask);
			}

			int num=9;
			id=int.Parse(splits[5*num]);
			type=int.Parse(splits[5*num+1]);
			icon=int.Parse(splits[5*num+3]);
			SetOneSkill(attackTextures[0],id,type,icon,diamondMask);
			SetOneSkill(attackTextures[1],id,type,icon,diamondMask);
			SetOneSkill(attackTextures[2],id,type,icon,diamondMask);

			num=10;
			id=int.Parse(splits[5*num]);
			type=int.Parse(splits[5*num+1]);
			icon=int.Parse(splits[5*num+3]);
			SetOneSkill(quickButtonTextures[0],id,type,icon,yuanMask);
			SetOneSkill(quickButtonTextures[1],id,type,icon,yuanMask);
			SetOneSkill(quickButtonTextures[2],id,type,icon,yuanMask);
		}
		catch(Exception e)
		{
			Debug.Log("equip skill failed:" + e.Message);
		}
	}

	private void SetOneSkill(UITexture skillTexture,int id,int type,int iconid,Texture maskTex)
	{
		LoadParam param;
		param=new LoadParam();
		param.texture=skillTexture;
		param.maskTexture=maskTex;

		// A type other than SKILL or ITEM starts no load, and that texture stays unchanged.
		if(type==(int)SkillTypeDefine.SKILL)//技能
		{
			int skillID=id;
			// A skill image is looked up by id, while an item image further down uses iconid.
			string skillPath1="data/s/skill"+skillID+".jpg";
			Global.netload.LoadData(skillPath1, LoadDone, param,false);
		}
		else if(type==(int)SkillTypeDefine.ITEM)//物品
		{
			string skillPath2="data/i/"+ToolsID2String.tran(iconid)+".png";
			Global.netload.LoadData(skillPath2,LoadDone, param,false);
		}
	}

	private struct LoadParam{
		public UITexture texture;
		public Texture maskTexture;
	}

	private void LoadDone(object retValue, object param)
	{
		// A null result or a failed conversion leaves the texture as it was.
		byte[] bytes=(byte[])retValue;
		var item_param=(LoadParam)param;
		
		if(bytes!=null)
		{
			var tex=Global.byte2texture(bytes);
			if(tex!=null)
			{
				SetSkillTexture(item_param.texture,tex,item_param.maskTexture);
			}
		}
	}
	
	private void SetSkillTexture(UITexture uiTexture,Texture icon,Texture maskTexture)
	{
		// Each call makes a new material; the mask goes into the shader's _Mask property.
		Material material=new Material(Item_Shader);
		material.mainTexture=icon;
		material.SetTexture("_Mask",maskTexture);
		uiTexture.material=material;
	}

	//快捷按钮被点击
	public void KuaijielanClick(string str)
	{
		// A non-numeric string throws, and nothing here catches it.
		int i=int.Parse(str);
		if(i>=0&&i<=10)
		{
			// Slot 10 with flag 1 shows an alert and keeps the panel open. A number outside 0 to
			// 10 closes the panel without assigning anything.
			if(i==10&&flag==1)
			{
				Global.Alert("该快捷栏只能设置物品");
			}
			else
			{
				Global.uiMsgReceive.Rotary.SetKuaijiejian(targetid,i,flag,itempos);
				Destroy(gameObject);
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
