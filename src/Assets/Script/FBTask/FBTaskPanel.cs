/*
 * Keeps a singleton panel that turns server talk messages into a vertical list of task widgets.
 * HandleParam routes talk id 1000 to a full build: it splits the message on '#', instantiates one
 * prefab per entry chosen by FBTaskWidget.GetType, and sizes the background. Other ids refresh a
 * single existing widget by its position. Entering a map clears the list, hides the panel and
 * shows the mini task controller again, undoing what HandleInit hid.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using AFEngine;
public class FBTaskPanel : MonoBehaviour {

	public static FBTaskPanel Instance;

	public GameObject content;
	public UISprite spriteBg;
	public FBTaskWidget labelPrefab;
	public FBTaskWidget progressBarPrefab;
	public FBTaskWidget itemRowPrefab;
	public UIGrid widgetGrid;
	public UIScrollBar scrollBar;

	UIMsgReceive uiMsgReceive;

	/// <summary>
	/// Kept in build order; HandleRefresh indexes into it.
	/// </summary>
	private List< FBTaskWidget > widgetList = new List< FBTaskWidget >();

    void Awake() {

		Instance = this;

		uiMsgReceive = Global.uiMsgReceive;

		InitTypePrefabDic();
	}

	private Dictionary< FBTaskWidget.Type, FBTaskWidget > typePrefabDic 
                                        = new Dictionary< FBTaskWidget.Type, FBTaskWidget >();

	private void InitTypePrefabDic() {

		typePrefabDic.Add( FBTaskWidget.Type.Label, labelPrefab );
		typePrefabDic.Add( FBTaskWidget.Type.ProcessBar, progressBarPrefab );
		typePrefabDic.Add( FBTaskWidget.Type.ItemRow, itemRowPrefab );
	}

	void OnEnable() {
		
		MsgDispatch.AddListener(MSG_CODE.MAP_ENTER,OnMapEnter);
	}

	void OnDisable() {

		MsgDispatch.RemoveListener(MSG_CODE.MAP_ENTER,OnMapEnter);
	}

	void OnMapEnter( object param ) {

		Clear();
	}

	public void HandleParam( Dictionary<object, object> windowparam ) {

		int talkID = (int)windowparam[ "talkid" ];
		string msg = (string)windowparam[ "msg" ];

		// Only the text before the first '?' is used; empty pieces are dropped first.
		string[] talkIDAndFBID = msg.Split( new char[] { '?' }, StringSplitOptions.RemoveEmptyEntries );

		msg = talkIDAndFBID[0];

		switch( talkID ) {
		case 1000:
			HandleInit( msg );
			break;
		default:
			HandleRefresh( talkID, msg );
			break;
		}
	}

	private void HandleInit( string msg ) {

		HandleMsg( msg );

		content.SetActive( true );

		uiMsgReceive._MiniTaskController.gameObject.SetActive( false );
	}

	private void HandleRefresh( int talkID, string msg ) {

		// Talk ids count from 1001 for the first widget, so 1003 refreshes the third.
		int findIndex = talkID - 1001;

		if( widgetList.Count > findIndex ) {

			FBTaskWidget widget = widgetList[ findIndex ];

			if( widget != null ) {

				widget.Init( msg );
			}
		}
	}

	private void HandleMsg( string msg ) {

		string[] content = msg.Split( new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries );
		
		foreach( string c in content ) {
			
			MakeWidget(c);
		}
		
		widgetGrid.Reposition();

		// Allows 40 units per row plus 10, capped at 220: three rows give 130, and six would give
		// 250 and are cut to 220.
		int len = widgetList.Count * 40 + 10;

		if( len > 220 ) {
			len = 220;
		}

		spriteBg.SetDimensions( 268, len );
	}

	private void MakeWidget( string content ) {

		FBTaskWidget.Type type = FBTaskWidget.GetType( content );

		// Each Type needs an entry from InitTypePrefabDic, which Awake fills.
		FBTaskWidget prefab = typePrefabDic[ type ];

		FBTaskWidget newWidget = Instantiate( prefab ) as FBTaskWidget;

		newWidget.Init( content );

		widgetList.Add( newWidget );
		
		widgetGrid.AddChild( newWidget.transform );

		// Reset after parenting so each row keeps unit scale inside the grid.
		newWidget.transform.localScale = Vector3.one;
	}
		
	private void Clear() {

		// Scrolls back to the start before the next build.
		scrollBar.value = 0f;

		foreach( FBTaskWidget widget in widgetList ) {

			Destroy( widget.gameObject );
		}

		widgetList.Clear();

		content.SetActive( false );

		uiMsgReceive._MiniTaskController.gameObject.SetActive( true );
	}
}
