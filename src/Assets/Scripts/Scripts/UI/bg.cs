/*
 * Builds a resizable window frame from a background sprite, four corner sprites and four edge
 * sprites by setting transform scales and positions from width and height. Start does this only
 * when isLarge is set, and also places the optional close button and title. Init sets pivots and
 * redoes the layout with the edges fixed at 5 units thick. Each edge is stretched between its
 * corners and overlaps them.
 */
using UnityEngine;

public class bg : MonoBehaviour {
	public float width;
	public float height;
	public UISprite bgSprite;
	public UISprite BSprite;
	public UISprite LBSprite;
	public UISprite LSprite;
	public UISprite LTSprite;
	public UISprite RBSprite;
	public UISprite RSprite;
	public UISprite RTSprite;
	public UISprite TSprite;
	//相关标题切分，关闭按钮切分，比普通切分稍微小一点
	public UISprite title;
	public UISprite Close;
	public bool isLarge = true;
	// Use this for initialization
	void Start () 
    {
		if (this.isLarge)
		{
			this.bgSprite.transform.localScale = new Vector3(width,height,1);
			this.bgSprite.transform.localPosition = Vector3.zero;
			this.LTSprite.transform.localPosition = Vector3.zero;
			// Side edges overlap each corner by 10 units. With height 300 and both left corners 40
			// tall, the left edge starts at y -30 and is 300 - 40 - 40 + 20 = 240 long.
			this.LSprite.transform.localPosition = new Vector3(0, -(this.LTSprite.transform.localScale.y - 10), 0);
			// The two-argument Vector3 sets this scale's z to 0, and RSprite later copies that z.
			this.LSprite.transform.localScale = new Vector3(this.LSprite.transform.localScale.x  , this.bgSprite.transform.localScale.y - this.LTSprite.transform.localScale.y - this.LBSprite.transform.localScale.y + 20);
			this.LBSprite.transform.localPosition = new Vector3(0, - this.bgSprite.transform.localScale.y,1);
			// The bottom edge starts 10 units inside the bottom-left corner and extends 10 units
			// into the bottom-right one.
			this.BSprite.transform.localPosition = new Vector3(this.LBSprite.transform.localScale.x - 10, - this.bgSprite.transform.localScale.y, 0);
			this.BSprite.transform.localScale = new Vector3(this.bgSprite.transform.localScale.x - this.LBSprite.transform.localScale.x - this.RBSprite.transform.localScale.x + 20, this.BSprite.transform.localScale.y, 1);
			this.RBSprite.transform.localPosition = new Vector3(this.bgSprite.transform.localScale.x, - this.bgSprite.transform.localScale.y, 0);
			this.RSprite.transform.localPosition = new Vector3(this.bgSprite.transform.localScale.x, - this.bgSprite.transform.localScale.y +  this.RBSprite.transform.localScale.y - 10, 0);
			this.RSprite.transform.localScale = new Vector3(this.RSprite.transform.localScale.x, this.LSprite.transform.localScale.y, this.LSprite.transform.localScale.z);
			this.RTSprite.transform.localPosition = new Vector3(this.bgSprite.transform.localScale.x, 0, 0);
			// The top edge overlaps each top corner by 15 units instead of 10, hence the +15 and
			// +30.
			this.TSprite.transform.localPosition = new Vector3(this.RTSprite.transform.localPosition.x - this.RTSprite.transform.localScale.x+15, 0, 0);
			this.TSprite.transform.localScale = new Vector3(this.bgSprite.transform.localScale.x - this.RTSprite.transform.localScale.x - this.LTSprite.transform.localScale.x+30, this.TSprite.transform.localScale.y, 1);
			
            //调整bg大小
			if(this.Close != null)
            {
				// The close and title positions use the background width before the background is
				// shrunk below.
				this.Close.transform.localPosition = new Vector3(this.bgSprite.transform.localScale.x-4, -6, 0);
			}
			if(this.title != null)
            {
				this.title.transform.localPosition = new Vector3(this.bgSprite.transform.localScale.x/2, -10 , 0);
			}
			// Shrinking the height by 10 while moving down 10 keeps the background's bottom at
			// -height and starts it 10 units below the frame top. This has to come after the edges
			// are computed, or every edge would be 10 units shorter.
			this.bgSprite.transform.localScale = new Vector3(this.bgSprite.transform.localScale.x, this.bgSprite.transform.localScale.y - 10, 1);
			this.bgSprite.transform.localPosition = new Vector3(0, -10, 0);
        }
    }

	//for flexible resolutions
	public void Init()
	{
		// Pivots are set before the layout, so the positions below refer to these anchor points.
		bgSprite.pivot=UIWidget.Pivot.TopLeft;
		BSprite.pivot=UIWidget.Pivot.BottomLeft;
		LBSprite.pivot=UIWidget.Pivot.BottomLeft;
		LSprite.pivot=UIWidget.Pivot.TopRight;
		LTSprite.pivot=UIWidget.Pivot.TopLeft;
		RBSprite.pivot=UIWidget.Pivot.BottomRight;
		RSprite.pivot=UIWidget.Pivot.BottomLeft;
		RTSprite.pivot=UIWidget.Pivot.TopRight;
		TSprite.pivot=UIWidget.Pivot.TopRight;

		// Unlike Start, Init skips the close button, the title and the final background shrink.
		this.bgSprite.transform.localScale = new Vector3(width,height,1);
		this.bgSprite.transform.localPosition = Vector3.zero;
		this.LTSprite.transform.localPosition = Vector3.zero;
		this.LSprite.transform.localPosition = new Vector3(0, -(this.LTSprite.transform.localScale.y - 10), 0);
		// The computed left-edge length goes into the x scale with y fixed at 5, and RSprite
		// copies this whole scale.
		this.LSprite.transform.localScale = new Vector3(this.bgSprite.transform.localScale.y - this.LTSprite.transform.localScale.y - this.LBSprite.transform.localScale.y + 20, 5, 1);
		this.LBSprite.transform.localPosition = new Vector3(0, - this.bgSprite.transform.localScale.y,1);
		this.BSprite.transform.localPosition = new Vector3(this.LBSprite.transform.localScale.x - 10, - this.bgSprite.transform.localScale.y, 0);
		this.BSprite.transform.localScale = new Vector3(this.bgSprite.transform.localScale.x - this.LBSprite.transform.localScale.x - this.RBSprite.transform.localScale.x + 20, 5, 1);
		this.RBSprite.transform.localPosition = new Vector3(this.bgSprite.transform.localScale.x, - this.bgSprite.transform.localScale.y, 0);
		this.RSprite.transform.localPosition = new Vector3(this.bgSprite.transform.localScale.x, - this.bgSprite.transform.localScale.y +  this.RBSprite.transform.localScale.y - 10, 0);
		this.RSprite.transform.localScale = this.LSprite.transform.localScale;
		this.RTSprite.transform.localPosition = new Vector3(this.bgSprite.transform.localScale.x, 0, 0);
		this.TSprite.transform.localPosition = new Vector3(this.RTSprite.transform.localPosition.x - this.RTSprite.transform.localScale.x+15, 0, 0);
		this.TSprite.transform.localScale = new Vector3(this.bgSprite.transform.localScale.x - this.RTSprite.transform.localScale.x - this.LTSprite.transform.localScale.x+30, 5, 1);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
