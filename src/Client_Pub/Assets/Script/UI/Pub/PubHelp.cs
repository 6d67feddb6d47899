/*
 * Runs a help popup reached through the static Instance. ShowHelp sizes the background and pins
 * the close button to its top-right corner. It lays out a title and a description inside 30-unit
 * margins, with the description starting 80 units below the top edge. It then shows mContent, sets
 * the panel depth and scales the panel by the UI camera's orthographic size. Close, also reached
 * through a right-click mouse message, empties both labels and hides the content.
 */
using UnityEngine;
using AFEngine;

public class PubHelp : MonoBehaviour
{
	  /// <summary>
	  /// Assigned in Awake, so the most recently awakened instance is the one returned.
	  /// </summary>
	  public static PubHelp Instance;
	  public GameObject mContent;
	  public UIPanel mPanel;
	  public UISprite mBG;
	  public UISprite mClose;
	  public UILabel mTitle;
	  public UILabel mDesp;
	  
	  /// <summary>
	  /// Distance1 is the side and top margin; Distance2 is the distance from the top edge to the
	  /// description.
	  /// </summary>
	  private float Distance1 = 30f;
	  private float Distance2 = 80f;

    void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        AFEngine.MsgDispatch.AddListener(32897, OnMouseEvent);
    }

    void OnDisable()
    {
        AFEngine.MsgDispatch.RemoveListener(32897, OnMouseEvent);
    }

    void OnMouseEvent(object param)
    {
        int msgId = (int)param;
        if (msgId == 10)  //右键
        {
            Close();
        }
    }

		public void ShowHelp(string Title = "", string Desp = "", int PanelDepth = 99, string SortintLayer = "Default", int BGWidth = 792, int BGHeight = 412)
    {
			  // Sizes under 60 wide or 110 high are logged and rejected, and the popup is left
			  // exactly as it was.
			  if (BGWidth < Distance1 * 2f || BGHeight < Distance1 + Distance2)
			  {
					  if (BGWidth < Distance1 * 2f)
					      Debug.Log("BGWidth must > " + Distance1 * 2f);
					  if (BGHeight < Distance1 + Distance2)
					      Debug.Log("BGHeight must > " + (Distance1 + Distance2));
					  return;
			  }
			  mBG.width = BGWidth;
			  mBG.height = BGHeight;
			  // Assumes centred pivots: with the default 792x412 and a 60x60 button, the button
			  // sits at (366, 176), its corner on the background's corner.
			  mClose.transform.localPosition = new Vector3((BGWidth - mClose.width) / 2f, (BGHeight - mClose.height) / 2f, 0);
			  
			  mTitle.fontSize =  48;
            mTitle.overflowMethod = UILabel.Overflow.ResizeFreely;
            mTitle.alignment = NGUIText.Alignment.Automatic;
            mTitle.applyGradient = false;
            mTitle.effectStyle = UILabel.Effect.Shadow;
            mTitle.effectColor = Color.black;
            mTitle.effectDistance = new Vector2(2f, 2f);
            mTitle.useFloatSpacing = false;
            mTitle.spacingX = 0;
            mTitle.spacingY = 0;
            mTitle.maxLineCount = 1;
            mTitle.color = Color.white;
            mTitle.pivot = UIWidget.Pivot.TopLeft;
            // The title's top-left corner is 30 in from the left and top edges: (-366, 176) for
            // the default size.
            mTitle.transform.localPosition = new Vector3(Distance1 - BGWidth/2f, BGHeight/2f - Distance1, 0);
			  // Replaces the white set above, so this gold is the colour shown.
			  mTitle.color = new Color(0.8039216f, 0.57254905f, 0.03137255f);
			  mTitle.text = Title;
			  
			  mDesp.fontSize =  44;
            mDesp.overflowMethod = UILabel.Overflow.ShrinkContent;
            mDesp.alignment = NGUIText.Alignment.Automatic;
            mDesp.applyGradient = false;
            mDesp.effectStyle = UILabel.Effect.Shadow;
            mDesp.effectColor = Color.black;
            mDesp.effectDistance = new Vector2(2f, 2f);
            mDesp.useFloatSpacing = false;
            mDesp.spacingX = -4;
            mDesp.spacingY = 15;
            mDesp.maxLineCount = 0;
            mDesp.color = Color.white;
            mDesp.pivot = UIWidget.Pivot.TopLeft;
			  // Twice the inner area: for 792x412 that is (792-60)*2 = 1464 wide and (412-30-80)*2
			  // = 604 high, and ShrinkContent shrinks text that does not fit.
			  mDesp.width = (BGWidth - (int)Distance1 * 2) * 2;
			  mDesp.height = (BGHeight - (int)Distance1 - (int)Distance2) * 2;
            mDesp.transform.localPosition = new Vector3(Distance1 - BGWidth/2f, BGHeight/2f - Distance2, 0);
			  mDesp.color = new Color(0.8039216f, 0.57254905f, 0.03137255f);
			  mDesp.text = Desp;
			  
			  mContent.SetActive(true);
			  mPanel.depth = PanelDepth;
			  // Scales the panel by the UI camera's orthographic size on both axes.
			  mPanel.transform.localScale = new Vector3(UICamera.mainCamera.orthographicSize, UICamera.mainCamera.orthographicSize, 1f);

        }
		
		public void Close()
		{
			  // Clears both labels so a later ShowHelp starts from empty text.
			  mTitle.text = mDesp.text = string.Empty;
			  mContent.SetActive(false);
		}
		
		public void PlaySound()
		{
        Global.OpenCloseSound();
    }
}
