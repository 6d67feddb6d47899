/*
 * Fills an Attribute panel from Global.mInterClient.mMainCharacter, and does nothing while there
 * is no main character. UpdateAttribute writes the name, power, HP and MP with their bars, the
 * ranged attack and defence stats, and other values. It hands job, level and luck to helpers.
 * AdjustWeaponPosition resizes the equipment textures, then places the weapon from one of two
 * fixed tables, chosen by gender and keyed by job.
 */
using UnityEngine;
using InterMsg;
using AFEngine;
using System.Collections.Generic;

namespace AttributeSpace
{
	public class AttributeHelper
	{
		private Attribute attribute;
		
		/// <summary>
		/// The job must be one of these three keys, or the lookup in AdjustWeaponPosition throws.
		/// manWeaponPosDic follows the same rule.
		/// </summary>
		private Dictionary<int, Vector3> womenWeaponPosDic = new Dictionary<int, Vector3>(){
			{(int)Global.job.job_zhanshi, new Vector3(-307f, -114f, -4f)},
			{(int)Global.job.job_fashi, new Vector3(-272f, -89f, -4f)},
			{(int)Global.job.job_daoshi, new Vector3(-313f, -128f, -4f)},
		};
		private Dictionary<int, Vector3> manWeaponPosDic = new Dictionary<int, Vector3>(){
			{(int)Global.job.job_zhanshi, new Vector3(-331f, -134f, -4f)},
			{(int)Global.job.job_fashi, new Vector3(-264f, -80f, -4f)},
			{(int)Global.job.job_daoshi, new Vector3(-313f, -130f, -4f)},
		};
		
		public AttributeHelper(Attribute attribute)
		{
			this.attribute = attribute;
		}
		
		public void UpdateAttribute()
		{
			if (Global.mInterClient.mMainCharacter == null)
			{
				return ;
			}
			attribute.nameLbl.text = Global.mInterClient.mMainCharacter.mName.ToString();
			attribute.Power.text = Global.mInterClient.mMainCharacter.mAllce.ToString();
			UpdateJob();
			UpdateLevel();
			attribute.life.text = Global.mInterClient.mMainCharacter.mHp.ToString() + "/" + Global.mInterClient.mMainCharacter.mMaxHp.ToString();
			// The bar shows the HP ratio; for example, 300 of 400 gives 0.75.
			attribute.lifeBar.value = (float)Global.mInterClient.mMainCharacter.mHp/ (float)Global.mInterClient.mMainCharacter.mMaxHp;
			attribute.magic.text = Global.mInterClient.mMainCharacter.mMp.ToString() + "/" + Global.mInterClient.mMainCharacter.mMaxMp.ToString();
			attribute.magicBar.value = (float)Global.mInterClient.mMainCharacter.mMp/ (float)Global.mInterClient.mMainCharacter.mMaxMp;;
			// Attack and defence stats show as min-max, for example "12-30".
			attribute.DC.text = Global.mInterClient.mMainCharacter.mDC.ToString() + "-" +Global.mInterClient.mMainCharacter.mMaxDC.ToString();
			attribute.MC.text = Global.mInterClient.mMainCharacter.mMC.ToString() + "-" + Global.mInterClient.mMainCharacter.mMaxMC.ToString();
			attribute.SC.text = Global.mInterClient.mMainCharacter.mSC.ToString() + "-" + Global.mInterClient.mMainCharacter.mMaxSC.ToString();
			attribute.AC.text = Global.mInterClient.mMainCharacter.mAC.ToString() + "-" +Global.mInterClient.mMainCharacter.mMaxAC.ToString();
			attribute.MAC.text = Global.mInterClient.mMainCharacter.mMAC.ToString()+ "-" + Global.mInterClient.mMainCharacter.mMaxMAC.ToString();
			attribute.ZhunQue.text = Global.mInterClient.mMainCharacter.mAccuracy.ToString();
			attribute.ShanBi.text = Global.mInterClient.mMainCharacter.mDodge.ToString();
			// mCritRate is counted in hundredths of a percent, so 1250 shows "12.50%".
			attribute.BaoJi.text = ((float)Global.mInterClient.mMainCharacter.mCritRate/100.0f).ToString("#0.00") + "%";
			attribute.Shenshi.text = Global.mInterClient.mMainCharacter.mShenshi.ToString();
			attribute.PK.text = Global.mInterClient.mMainCharacter.mPKValue.ToString();
			attribute.GongXun.text = Global.mInterClient.mMainCharacter.mZhenqi.ToString();
			attribute.MeiLi.text = "暂时没有魅力值数据"; 
			UpdateLuck();
		}
		
		private void UpdateLevel()
		{
			attribute.Level.text =Global.mInterClient.mMainCharacter.mLevel.ToString();
			// With a reborn level, the reborn tag is set and Level and Job move to fixed x
			// positions. With a reborn level of zero, the tag and positions are left as they were.
			if (Global.mInterClient.mMainCharacter.mRebornLevel > 0) {
				attribute.Rebornlevel.text = "[" +Global.mInterClient.mMainCharacter.mRebornLevel + "转]";
				Vector3 vector = attribute.Level.transform.localPosition;
				vector.x = -151f;
				attribute.Level.transform.localPosition = vector;
				vector = attribute.Job.transform.localPosition;
				vector.x = 49f;
				attribute.Job.transform.localPosition = vector;
			}
		}
		
		private void UpdateJob()
		{
			// Any other job value leaves the label's text and colour as they were.
			switch (Global.mInterClient.mMainCharacter.mJob) {
			case (int)Global.job.job_zhanshi:
				attribute.Job.text = "战士";
				attribute.Job.color = new Color(1 ,0,0, 1);
				break;
			case (int)Global.job.job_fashi:
				attribute.Job.text = "法师";
				attribute.Job.color = new Color(0 ,1,1, 1);
				break;
			case (int)Global.job.job_daoshi:
				attribute.Job.text = "道士";
				attribute.Job.color = new Color(0 ,1,0, 1);
				break;
			}
		}

		private void UpdateLuck ()
		{
			// The first mLuckyValue markers turn white and the rest turn black. For example, luck
			// 3 with 7 markers gives 3 white and 4 black.
			for (int i = 0; i < attribute.LUK.Count; i++) {
				if (i < Global.mInterClient.mMainCharacter.mLuckyValue) {
				    attribute.LUK[i].color = Color.white;
				}else {
				   attribute.LUK[i].color = Color.black;
				}
			}
		}
		
		public void AdjustWeaponPosition()
		{
			attribute.Clothing.BuiTexture.MakePixelPerfect();
			attribute.Weapon.BuiTexture.MakePixelPerfect();
			int job =  Global.mInterClient.mMainCharacter.mJob;
			if(Global.mInterClient.mMainCharacter.mGender == (int)Global.gender.gender_female)
			{
				attribute.Weapon.transform.localPosition = womenWeaponPosDic[job];
			}else
			{
			attribute.Weapon.transform.localPosition = manWeaponPosDic[job];
			}
		}
	}
}
