/*
 * A click sends StatClick to _Target, with ButtonId as its argument.
 */
using UnityEngine;

public class AttributeStatItem : MonoBehaviour {

	public int ButtonId;	
	public UISprite ItemBg;
	public GameObject _Target = null ;
	
	private void OnClick()
	{
		_Target.SendMessage("StatClick", ButtonId);
	}
}
