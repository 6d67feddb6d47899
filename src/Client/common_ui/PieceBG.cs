/*
 * Lays out a nine-piece frame at Start. All pieces get unit scale, and BgSprite's local position
 * is used as the top-left corner. Corners and edge midpoints are placed at width and height
 * offsets, the center is sized to width × height, and the edges are sized to that length minus 50
 * with a thickness of 50. Corners keep their native pixel size.
 */
using UnityEngine;

public class PieceBG : MonoBehaviour {
	public  int width;
	public  int height;
	public UISprite BgSprite;
	public UISprite LSprite;
	public UISprite LDSprite;
	public UISprite LTSprite;
	public UISprite RSprite;
	public UISprite RDSprite;
	public UISprite RTSprite;
	public UISprite TSprite;
	public UISprite DSprite;
	void Start () 
	{
		Transform mt = BgSprite.transform;
		BgSprite.transform.localScale = Vector3.one;
		LSprite.transform.localScale = Vector3.one;
		LDSprite.transform.localScale = Vector3.one;
		LTSprite.transform.localScale = Vector3.one;
		RSprite.transform.localScale = Vector3.one;
		RDSprite.transform.localScale = Vector3.one;
		RTSprite.transform.localScale = Vector3.one;
		TSprite.transform.localScale = Vector3.one;
		DSprite.transform.localScale = Vector3.one;
		//设起点为左上角
		LSprite.transform.localPosition=new Vector3(mt.localPosition.x,mt.localPosition.y-height/2,0f);
		LDSprite.transform.localPosition=new Vector3(mt.localPosition.x,mt.localPosition.y-height,0f);
		LTSprite.transform.localPosition=new Vector3(mt.localPosition.x,mt.localPosition.y,0f);
		RSprite.transform.localPosition=new Vector3(mt.localPosition.x + width,mt.localPosition.y-height/2,1f);
		RDSprite.transform.localPosition=new Vector3(mt.localPosition.x + width,mt.localPosition.y-height,0f);
		RTSprite.transform.localPosition=new Vector3(mt.localPosition.x + width,mt.localPosition.y,0f);
		TSprite.transform.localPosition=new Vector3(mt.localPosition.x+width/2,mt.localPosition.y,0f);
		DSprite.transform.localPosition=new Vector3(mt.localPosition.x+width/2,mt.localPosition.y-height,0f);
		BgSprite.width = width;
		BgSprite.height = height;
		// Left and right edges get width height-50 and height 50. For example, height 300 gives
		// 250 × 50.
		LSprite.width = RSprite.width = height-50;
		LSprite.height = RSprite.height = 50;
		TSprite.width = DSprite.width = width-50;
		TSprite.height = DSprite.height = 50;
		// Corners use their sprite's own pixel size.
		RDSprite.MakePixelPerfect();
		LDSprite.MakePixelPerfect();
		RTSprite.MakePixelPerfect();
		LTSprite.MakePixelPerfect();
	}
}
