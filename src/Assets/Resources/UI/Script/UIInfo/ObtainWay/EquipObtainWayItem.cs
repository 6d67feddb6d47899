/*
 * Builds one entry of an obtain-way strip from an underscore-separated string. The first field
 * becomes the upper label and the third the lower label. The fourth and fifth fields are parsed
 * into colours, and the second is parsed as an integer and passed to the inherited AutoSetData.
 */
using UnityEngine;

public class EquipObtainWayItem : RewardItem {

	public UILabel labelUp;
	public UILabel labelDown;
	public GameObject spriteArrow;

	public UIDragScrollView dragView;

	public void Init(string content){
		//content格式：name_typeId_type_upColor_downColor
 		string[] splits = content.Split(new char[]{'_'},System.StringSplitOptions.RemoveEmptyEntries);
		string name = splits[0];
		string type = splits[2];
		string upColor = splits[3];
		string downColor = splits[4];
		string typeId = splits[1];
		
		ShowUpAndDownLabel(name,type,upColor,downColor);
		HandleTypeId(typeId);
	}

	public void HideArrow(){
		spriteArrow.SetActive(false);
	}

	public void SetDragView(UIScrollView view){
		dragView.scrollView = view;
	}

	private void ShowUpAndDownLabel(string name,string lvStr,string upColorStr,string downColorStr){
		labelUp.text = name;
		labelDown.text = lvStr;
		Color colorUp = AnalyzeColor(upColorStr);
		Color colorDown = AnalyzeColor(downColorStr);
		// The upper label shades from the up colour to the down colour, and the lower label uses
		// the up colour alone.
		labelUp.gradientTop = colorUp;
		labelUp.gradientBottom = colorDown;
		labelDown.color = colorUp;
	}

	private Color AnalyzeColor(string colorStr){
		// Expects a letter, then red, then 'G' green, then 'B' blue. For example, "R255G128B0"
		// splits into b = "0", then g = "128", and r = "255" once its first character is dropped.
		string[] splits = colorStr.Split(new char[]{'B'},System.StringSplitOptions.RemoveEmptyEntries);
		string b = splits[1];
		splits = splits[0].Split(new char[]{'G'},System.StringSplitOptions.RemoveEmptyEntries);
		string g = splits[1];
		string r = splits[0].Substring(1);
		return new Color(float.Parse(r)/255,float.Parse(g)/255,float.Parse(b)/255);
	}

	private void HandleTypeId(string typeIdStr){
		int typeId = int.Parse(typeIdStr);
		AutoSetData(typeId,"0");
	}
}
