using UnityEngine;

/// <summary>
/// Fills in the fixed captions of the spirit panel and its popup. The value labels are not set
/// here.
/// </summary>
public class SpiritTextShow : MonoBehaviour
{
		public UILabel spiritATNLabel;      	// 灵气物攻数值
        public UILabel spiritINTLabel;          // 灵气智力数值
		public UILabel spiritTITLabel;      	// 灵气反击数值
		public UILabel spiritDEFLabel;      	// 灵气物防数值
        public UILabel spiritRESLabel;          // 灵气智敏数值
		public UILabel spiritLIFELabel;     	// 灵气生命数值	
		public UILabel curHasLabel;         	// 当前拥有的数值（元修）
	
	
		public UILabel spiritHelpTitle;     	// 元修帮助标题
		public UILabel spiritHelpContent;   	// 元修帮助内容
		
	
		// 弹出框部分	
	
		public UILabel descPanelCurLevel;		// 当前等级
		public UILabel descPanelNextLevel;	// 下一等级
		public UILabel descPanelLevel1;		// 元修等级
		public UILabel descPanelLevel2;		// 境界等级
		public UILabel descPanelDian1;		// 元修的 点
		public UILabel descPanelDian2;		// 元修的 点
		
		public UILabel buyPanelNotEnough; 	// 元修不足（按钮下）
		
		/// <summary>
		/// Start runs only once, so these captions are applied only on first activation.
		/// </summary>
		void Start ()
		{
				InitializeCharacter ();
		}
		
		void InitializeCharacter ()
		{		
				spiritHelpTitle.text = "元神境界帮助说明"; // 帮助标题
			
				descPanelCurLevel.text = "当前等级:";	// 当前等级
				descPanelNextLevel.text = "下一等级:";	// 下一等级
				descPanelLevel1.text = "级";	// 元修等级
				descPanelLevel2.text = "级";	// 境界等级
				descPanelDian1.text = "点"; // 元修的 点
				descPanelDian2.text = "点"; // 元修的 点
		}
}
