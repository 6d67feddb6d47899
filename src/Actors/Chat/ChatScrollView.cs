/*
 * Shows a window of chat rows inside an NGUI clipped panel. It scrolls by moving the panel's
 * transform on y while shifting clipOffset the opposite way, so the clip region stays put. All
 * messages live in a ChatMsgMgr, but pooled row objects exist only for rows near the visible area.
 * These rows are tracked top to bottom in locInfos, each with its top edge and height in local
 * space. Press and Drag receive touch input from the rows, and on release the view animates back
 * inside its bounds. After each settle or new message, UpdateDefaultPage trims far rows, fills
 * gaps from the manager, re-anchors the content and refreshes the scroll bar.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ChatScrollView : MonoBehaviour
{
	protected Vector3 mLastPos;
	protected Plane mPlane;
	protected Transform mTrans;
	protected UIPanel mPanel;

	/// <summary>
	/// Animation speed for StartMoveTo, in local units per second.
	/// </summary>
	private const float slipSpeed=800;

	/// <summary>
	/// Clip height of the panel, read once in Awake. Every bound below is derived from it.
	/// </summary>
	private int scrollviewHeight; 
	private float height1_4; // 1/4 of scrollview height
	/// <summary>
	/// The panel's top edge sits at +topY and its bottom edge at -topY in content space when the
	/// offset is zero.
	/// </summary>
	private int topY;
	/// <summary>
	/// Offset where the view last settled. Trim, fill and bound checks measure against it, not
	/// against the live position.
	/// </summary>
	private int lastY; // record rigibute y-axis move

	private bool dragging;
	private bool locAdjusting;
	/// <summary>
	/// Set once the user has scrolled away. It switches UpdateDefaultPage from keeping the newest
	/// row at the bottom to keeping the first row at the top.
	/// </summary>
	private bool alreadyDrag;

	private bool autoAdjustPos=true;

	private Action<GameObject> removeChatItem;
	private NewChatItem newChatItem;

	private ChatMsgMgr chatMsgMgr;
	private ChatEventHandler chatEventHandler;

	private List<LocInfo> locInfos=new List<LocInfo>();

	/// <summary>
	/// Stays true until SetDefaultPage runs. While it is true, AddChatMsg ignores messages.
	/// </summary>
	private bool isEmpty=true;

	private UIScrollBar scrollBar;

	/// <summary>
	/// Set by UpdateScrollBar. It is false when every row fits on one screen, which makes Press and
	/// Drag do nothing.
	/// </summary>
	private bool canDrag;

	private void Awake ()
	{
		mLastPos = UICamera.lastWorldPosition;
		mTrans = transform;
		// The drag plane passes through the last touch point and faces the panel's back axis.
		// Press rebuilds it on each new press.
		mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);
		mPanel = GetComponent<UIPanel>();

		scrollviewHeight = (int)mPanel.baseClipRegion.w;
		// Example: a clip height of 400 gives height1_4 = 100 and topY = 200.
		height1_4 = scrollviewHeight * 1.0f / 4;
		topY = scrollviewHeight / 2;
		lastY = 0;
	}

	/// <summary>
	/// Must run before Init, because UpdateScrollBar uses scrollBar without a null check.
	/// </summary>
	public void SetScrollBar(UIScrollBar scrollbar){
		scrollBar = scrollbar;
		scrollBar.Velvovan_IsChange = true;
		scrollBar.barSize = 0.09231f;
	}

	/// <summary>
	/// The private Init returns the current rows using the previously stored removeChatItem, which
	/// is null on the first call, so nothing is returned then. The new callbacks are stored only
	/// after that. With no messages, the view stays empty and the bar is hidden.
	/// </summary>
	public void Init(ChatEventHandler chatEventHandler,NewChatItem newChatItem,Action<GameObject> removeItem,ChatMsg[] chatMsgs){
		Init ();
		
		this.chatEventHandler = chatEventHandler;
		this.newChatItem = newChatItem;
		this.removeChatItem = removeItem;
		
		if (chatMsgs == null || chatMsgs.Length == 0) {
			isEmpty=true;
			UpdateScrollBar();
			return;
		}
		for (int i = 0; i < chatMsgs.Length; i++) {
			chatMsgMgr.Add (chatMsgs[i]);
		}
		SetDefaultPage ();
	}

	public bool IsEmpty(){
		return isEmpty;
	}

	// add new message (broadcast,current channel)
	public void AddChatMsg(ChatMsg chatMsg){
		if (isEmpty) {
			return;
		}
		
		List<ChatMsg> outDataMsgs=new List<ChatMsg>();
		
		bool needTrim=chatMsgMgr.Add (chatMsg,outDataMsgs);
		
		if (needTrim) {
			int id=0;
			for(int i=0;i<outDataMsgs.Count;i++){
				id=outDataMsgs[i].id;
				ClearLocInfo(id);
			}
		}
		
		if (dragging) {
			return;
		}
		
		if (locAdjusting) {
			return;
		}
		
		UpdateDefaultPage ();
	}

	/// <summary>
	/// On release, CheckOutOfScroll may start a settle animation if the rows were pulled past
	/// either end.
	/// </summary>
	public void Press(bool press){
		if (locAdjusting) {
			return;
		}
		if (!canDrag) {
			return;
		}
		if (press){
			mLastPos = UICamera.lastWorldPosition;
			mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);
		}else{
			dragging = false;
			if(autoAdjustPos){
				CheckOutOfScroll();
			}
		}
	}

	public void Drag(){
		if (locAdjusting) {
			return;
		}
		if (!canDrag) {
			return;
		}
		// BasedOnDelta makes NGUI treat a touch that has moved as a drag rather than a click on
		// the row.
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
		
		Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
		float dist = 0f;
		// The touch ray is intersected with the drag plane. The world offset since the last point
		// is then reduced to its local y part, so rows only scroll vertically.
		if (mPlane.Raycast(ray, out dist)){
			Vector3 currentPos = ray.GetPoint(dist);
			Vector3 offset = currentPos - mLastPos;
			mLastPos = currentPos;
			
			if (offset.x != 0f || offset.y != 0f || offset.z != 0f) {
				offset = mTrans.InverseTransformDirection(offset);
				offset.x = 0;
				offset.z = 0;
				offset = mTrans.TransformDirection(offset);
			}
			
			MoveAbsolute(offset);
			dragging=true;
		}
	}

	#region move one step
	/// <summary>
	/// Converts a world offset to a local one by transforming two points and subtracting, which
	/// cancels the transform's position.
	/// </summary>
	private void MoveAbsolute (Vector3 absolute){
		Vector3 a = mTrans.InverseTransformPoint(absolute);
		Vector3 b = mTrans.InverseTransformPoint(Vector3.zero);
		MoveRelative(a - b);
	}

	/// <summary>
	/// Clamps the target so the first row's top is not below the panel top, or else so the last
	/// row's bottom is not above the panel bottom, and then animates there. The top check returns
	/// first, so short content is pinned to the top. Example: topY 200, first startY 150 and target
	/// 0 give top 150, so the target becomes 50.
	/// </summary>
	private void MoveTo(float ypos){
		int top = locInfos [0].startY + (int)ypos;
		if (top < topY) {
			// out ,over move
			ypos +=(topY-top);
			StartCoroutine(StartMoveTo(ypos));
			return;
		}
		
		int bottom = locInfos [locInfos.Count - 1].startY - locInfos[locInfos.Count-1].height + (int)ypos;
		if (bottom > topY*-1) {
			ypos -= (bottom - topY * -1);
			StartCoroutine(StartMoveTo(ypos));
			return;
		}
		
		StartCoroutine(StartMoveTo(ypos));
	}
	
	#region move one step(2d)
	/// <summary>
	/// clipOffset is set to -y so the clip window stays at the same screen place while the content
	/// moves.
	/// </summary>
	private void SetYPos(float ypos){
		Vector3 pos = mTrans.localPosition;
		pos.y = ypos;
		transform.localPosition = pos;
		mPanel.clipOffset = new Vector2(mPanel.clipOffset.x, -ypos);
	}
	#endregion

	/// <summary>
	/// Steps toward yPos at slipSpeed per second each frame, then snaps to yPos because the last
	/// step can pass it. lastY then becomes the target, and one frame later UpdateDefaultPage
	/// refills rows around the new offset. Finally locAdjusting is cleared so input is accepted
	/// again.
	/// </summary>
	IEnumerator StartMoveTo(float yPos){
		float realPosY = mTrans.localPosition.y;
		if (yPos == realPosY) {
			SetYPos(yPos);
		} else if (yPos > realPosY) {
			while (yPos > realPosY) {
				realPosY += slipSpeed*Time.deltaTime;
				SetYPos(realPosY);
				yield return null;
			}
			SetYPos(yPos);
		} else {
			
			while (yPos < realPosY) {
				realPosY -= slipSpeed*Time.deltaTime;
				SetYPos(realPosY);
				yield return null;
			}
			SetYPos(yPos);
		}
		
		lastY=(int)yPos;
		yield return null;
		
		UpdateDefaultPage ();
		locAdjusting = false;
	}

	/// <summary>
	/// Runs on every drag event. Unlike SetYPos it leaves lastY alone, so the dragged distance
	/// stays measurable against the settled offset.
	/// </summary>
	private void MoveRelative (Vector3 relative){
		mTrans.localPosition += relative;
		Vector2 co = mPanel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		mPanel.clipOffset = co;
		UpdateScrollBarValue();
	}

	private void RemoveWhenNotDraging(int id){
		if (!dragging) {
			Remove(id);
		} 
	}

	// remove chat item by id
	private void Remove(int id){
		int i = 0, j = 0;
		for (i = 0; i < locInfos.Count; i++) {
			if(locInfos[i].id==id){
				break;
			}
		}
		if (i != locInfos.Count) {
			int height=locInfos[i].height;
			if(removeChatItem!=null){
				removeChatItem(locInfos[i].obj);
			}
			
			locInfos.RemoveAt(i);
			j=i;
			for(;j<locInfos.Count;j++){
				locInfos[j].startY+=height;
			}
		}
		
		UpdateLoc ();
	}

	// reset all item loc
	private void UpdateLoc(){
		for (int i = 0; i < locInfos.Count; i++) {
			ChangeLoc(locInfos[i]);
		}
	}

	// put one to top
	private void PutToTop(GameObject obj,int height,int id){
		ChatDragScrollView chatDragScrollView = obj.GetComponent<ChatDragScrollView> ();
		if (chatDragScrollView == null) {
			return;
		}
		chatDragScrollView.scrollView=this;

		LocInfo locInfo = new LocInfo ();
		locInfo.obj = obj;
		locInfo.height = height;
		locInfo.startY = topY;
		locInfo.id = id;
		AddOne (locInfo, false);
	}

	// put one to bottom
	private void PutToBottom(GameObject obj,int height,int id){
		ChatDragScrollView chatDragScrollView = obj.GetComponent<ChatDragScrollView> ();
		if (chatDragScrollView == null) {
			return;
		}
		chatDragScrollView.scrollView=this;

		LocInfo locInfo = new LocInfo ();
		locInfo.obj = obj;
		locInfo.height = height;
		locInfo.startY = topY * -1 + height ;
		locInfo.id = id;
		AddOne (locInfo, false);
	}

	private void ChangeLoc(LocInfo locInfo){
		// The row is reparented to mTrans because ResetChildSort detaches every row before calling
		// this.
		locInfo.obj.transform.parent=mTrans;
		locInfo.obj.transform.localScale=Vector3.one;
		locInfo.obj.transform.localPosition=new Vector3(0,locInfo.startY,0);
	}

	/// <summary>
	/// first=true inserts at the head, which keeps locInfos ordered top to bottom.
	/// </summary>
	private void AddOne(LocInfo locInfo,bool first=false){
		locInfo.obj.transform.parent=mTrans;
		locInfo.obj.transform.localScale=Vector3.one;
		locInfo.obj.transform.localPosition=new Vector3(0,locInfo.startY);
		if (!first) {
			locInfos.Add (locInfo);
		} else {
			locInfos.Insert (0, locInfo);
		}

	}

	// atach new to top
	private void AttachTop(GameObject obj, int height,int id){
		ChatDragScrollView chatDragScrollView = obj.GetComponent<ChatDragScrollView> ();
		if (chatDragScrollView == null) {
			return;
		}
		chatDragScrollView.scrollView=this;

		if (locInfos.Count > 0) {
			LocInfo firstLocInfo=locInfos[0];
			LocInfo locInfo=new LocInfo();
			locInfo.startY=firstLocInfo.startY+height;
			locInfo.height=height;
			locInfo.obj=obj;
			locInfo.id=id;
			AddOne(locInfo,true);
		} else {
			PutToTop(obj,height,id);
		}
	}

	// attach new to bottom
	private void AttachBottom(GameObject obj, int height,int id){
		ChatDragScrollView chatDragScrollView = obj.GetComponent<ChatDragScrollView> ();
		if (chatDragScrollView == null) {
			return;
		}
		chatDragScrollView.scrollView=this;

		if (locInfos.Count > 0) {
			LocInfo bLocInfo=locInfos[locInfos.Count-1];
			LocInfo locInfo=new LocInfo();
			locInfo.startY=bLocInfo.startY-bLocInfo.height;
			locInfo.height=height;
			locInfo.obj=obj;
			locInfo.id=id;
			AddOne(locInfo);
		} else {
			PutToBottom(obj,height,id);
		}
	}

	#endregion 

	#region check and adjust pos
	/// <summary>
	/// Moving the content up can only expose space below the last row, and moving it down only
	/// above the first row. So only the end facing the movement is checked.
	/// </summary>
	private void CheckOutOfScroll(){
		int ypos = (int)mTrans.localPosition.y;

		// inc (scroll up)
		if (ypos > lastY) {
			CheckIsOutBottom();
		} else if (ypos < (lastY)) {
			CheckIsOutTop();
		}
	}

	/// <summary>
	/// Snaps by pages. The drag distance is first taken modulo the clip height. A remainder under a
	/// quarter screen returns to lastY. A longer one moves a whole screen in the drag direction if
	/// rows lie beyond that end, and otherwise returns. Example with clip 400: a 90 drag snaps
	/// back, while a 150 drag moves to lastY + 400.
	/// </summary>
	private void AdjustPos(){
		
		// is adjusting (if true ,can't drag and things)
		locAdjusting = true;
		
		int ypos = (int)mTrans.localPosition.y;
		int mod = 0;
		int doff = 0;

		// inc (scroll up)
		if (ypos > lastY ) {
			
			doff = ypos - lastY;
			mod=doff%scrollviewHeight;
			if(mod<height1_4){
				// back to origin
				ypos=lastY;
			}else{
				if(mod!=0){
					if(!NoBottomData()){
						ypos=scrollviewHeight+lastY;
					}else{
						ypos=lastY;
					}

				}
				
				alreadyDrag=true;
			}
			// start move
			MoveTo(ypos);
		}
		// dec (scroll down)
		else if (ypos < (lastY)) {

			doff = lastY - ypos;
			mod=doff%scrollviewHeight;
			if(mod<height1_4){
				ypos=lastY;
			}else{
				if(mod!=0){
					if(!NoTopData()){
						ypos=lastY-scrollviewHeight;
					}else{
						ypos=lastY;
					}
				}
			
				alreadyDrag=true;
			}
			MoveTo(ypos);
		} else {
			locAdjusting = false;
		}
	}

	/// <summary>
	/// True when, at offset lastY, the first row's top is already at or below the panel top.
	/// </summary>
	private bool NoTopData(){
		if (locInfos.Count > 0) {
			LocInfo firstLocInfo=locInfos[0];
			int top=firstLocInfo.startY+lastY;
			if(top<=topY){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// top is the offset at which the first row's top meets the panel top; a lower offset shows
	/// empty space above that row. Example: startY 500 and clip 400 give -300, so an offset of -350
	/// animates back to -300.
	/// </summary>
	private void CheckIsOutTop(){
		if (locInfos.Count > 0) {
			LocInfo firstLocInfo=locInfos[0];
			int top=-1*firstLocInfo.startY+scrollviewHeight/2;
			int pos=(int)mTrans.localPosition.y;
			if(pos<top){
				locAdjusting=true;
				alreadyDrag=true;
				MoveTo(top);
			}
		}
	}

	/// <summary>
	/// bottom is the offset at which the last row's bottom meets the panel bottom. Example: startY
	/// -150, height 50 and clip 400 give 0, so any larger offset animates back to 0.
	/// </summary>
	private void CheckIsOutBottom(){
		if (locInfos.Count > 0) {
			LocInfo lastLocInfo=locInfos[locInfos.Count-1];
			
			int bottom=-1*lastLocInfo.startY-scrollviewHeight/2+lastLocInfo.height;
			int pos=(int)mTrans.localPosition.y;
			if(pos>bottom){
				locAdjusting=true;
				alreadyDrag=true;
				MoveTo(bottom);
			}
		}
	}

	/// <summary>
	/// True when, at offset lastY, the last row's bottom is already at or above the panel bottom.
	/// </summary>
	private bool NoBottomData(){
		if (locInfos.Count > 0) {
			LocInfo lastLocInfo = locInfos[locInfos.Count - 1]; 
			int bottom=lastLocInfo.startY-lastLocInfo.height+lastY;
			if(bottom>=topY*-1){
				return true;
			}
		}
		return false;
	}
	#endregion
	

	// trim the item wich is out of scollview(bottom to top,top to bottom)
	#region trim
	private void Trim(){
		TrimTop ();
		TrimBottom ();
	}

	/// <summary>
	/// Walks down from the first row and stops at the first row whose bottom, at lastY, is no more
	/// than one clip height above the panel top. Every row before it goes back to the pool.
	/// </summary>
	private void TrimTop(){
		
		List<LocInfo> trimLocInfos = new List<LocInfo> ();
		{
			int top;
			for (int i = 0; i < locInfos.Count; i++) {
				top=locInfos[i].startY-locInfos[i].height+lastY;
				if(top>topY+scrollviewHeight){
					trimLocInfos.Add(locInfos[i]);
				}else{
					break;
				}
			}
		}
		
		for (int i = 0; i < trimLocInfos.Count; i++) {
			locInfos.Remove(trimLocInfos[i]);
			if(removeChatItem!=null){
				removeChatItem(trimLocInfos[i].obj);
			}
		}
	}
	
	/// <summary>
	/// Walks up from the last row, collecting rows whose top lies more than one clip height below
	/// the panel bottom.
	/// </summary>
	private void TrimBottom(){
		
		List<LocInfo> trimLocInfos = new List<LocInfo> ();
		{
			int bottom;
			for (int i = locInfos.Count-1; i >-1; i--) {
				bottom=locInfos[i].startY+lastY;
				if(bottom<(topY+scrollviewHeight)*-1){
					trimLocInfos.Add(locInfos[i]);
				}else{
					break;
				}
			}
		}
		
		for (int i = 0; i < trimLocInfos.Count; i++) {
			locInfos.Remove(trimLocInfos[i]);
			if(removeChatItem!=null){
				removeChatItem(trimLocInfos[i].obj);
			}
		}
	}
	#endregion

	// ----get top and bottom out------
	private int TopLoc(){
		if (locInfos.Count == 0) {
			Debug.Log ("top loc special situation");
			return 0;
		}
		return locInfos[0].startY;
	}
	
	/// <summary>
	/// The stop condition for filling upward. It is true once the first row's top, at lastY, is
	/// more than one clip height above the panel top. Example with clip 400: true once the top
	/// passes 600.
	/// </summary>
	private bool IsTopOut(){
		if (locInfos.Count == 0) {
			Debug.Log ("top loc special situation");
			return false;
		}
		
		int top=locInfos[0].startY+lastY;
		if (top > topY + scrollviewHeight) {
			return true;
		}
		return false;
	}
		
	/// <summary>
	/// The stop condition for filling downward, mirroring IsTopOut at the bottom edge.
	/// </summary>
	private bool isBottomOut(){
		int end=0;
		if (locInfos.Count == 0) {
			return false;
		}
		end = locInfos[locInfos.Count - 1].startY - locInfos[locInfos.Count - 1].height +lastY;
		if (end < (topY + scrollviewHeight) * -1) {
			return true;
		}	
		return false;
	}
	// ---------------------------

	#region update
	// Default page top->0 bottom->maxX,(Pos Dir is down)
	// load near data to fill
	private void SetDefaultPage(){
		
		isEmpty = false;
		
		// The newest message is placed on the panel bottom, and older messages are stacked above
		// it until one extra screen above the top is filled.
		ChatMsg[] currChatMsgs = chatMsgMgr.GetAll();
		if (currChatMsgs.Length < 1) {
			return;
		}
		ChatMsg msg=currChatMsgs[currChatMsgs.Length-1];
		GameObject obj=newChatItem();
		ChatItem c=obj.GetComponent<ChatItem>();
		c.Init(chatEventHandler,msg.text,msg.type,msg.id);
		c.textId=msg.id;
		PutToBottom (obj,c.GetHeight(),c.textId);
		int i = 1;
		for (i = currChatMsgs.Length-2; i >-1; i--) {
			obj=newChatItem();
			c=obj.GetComponent<ChatItem>();
			c.Init(chatEventHandler,currChatMsgs[i].text,currChatMsgs[i].type,currChatMsgs[i].id);
			AttachTop(obj,c.GetHeight(),c.textId);
			if(IsTopOut()){
				break;
			}
		}

		ResetChildSort ();
		UpdateScrollBar ();
	}

	/// <summary>
	/// The value is the manager-list position of one shown row divided by the message count,
	/// limited to 0.2..0.8. It is forced to 0 when the first row's top is within the panel, and to
	/// 1 when the last row's bottom is. locInfos must not be empty.
	/// </summary>
	private void UpdateScrollBarValue(){
		
		List<int> ypos=new List<int>();
		for (int i = 0; i < locInfos.Count; i++) {
			ypos.Add(locInfos[i].startY - locInfos[i].height / 2);
		}
		
		int min = 1000;
		int index = 0;
		for (int i = 0; i < ypos.Count; i++) {
			if(ypos[0]<min){
				min=ypos[0];
				index=i;
			}
		}
		
		ChatMsg[] chatMsgs = chatMsgMgr.GetAll ();
		bool match = false;
		int idIndex = 0;
		for (idIndex = 0; idIndex < chatMsgs.Length; idIndex++) {
			if(chatMsgs[idIndex].id == locInfos[index].id){
				match=true;
				break;
			}
		}
		
		if (match) {
			scrollBar.value = idIndex*1.0f/chatMsgs.Length;
		}
		
		if (scrollBar.value < 0.2f) {
			scrollBar.value = 0.2f;
		}else if (scrollBar.value > 0.8f) {
			scrollBar.value=0.8f;
		}
		
		int top=locInfos[0].startY+lastY;
		if (top <= topY ) {
			scrollBar.value = 0;
			return;
		}
		
		int bottom=locInfos[locInfos.Count-1].startY-locInfos[locInfos.Count-1].height+lastY;
		if (bottom >= topY * -1) {
			scrollBar.value = 1;
			return;
		}
	}

	/// <summary>
	/// Bar size shrinks as messages build up. Example: 50 of 200 messages gives 0.75, clamped to
	/// 0.6, and 180 gives 0.1, clamped to 0.25. If the shown rows span no more than one clip
	/// height, dragging is turned off and the bar is hidden.
	/// </summary>
	private void UpdateScrollBar(){
		if (locInfos.Count > 0) {
			// 特殊判断: 当前数据不足一屏的时候set情况不可用
			canDrag=true;
			scrollBar.gameObject.SetActive(true);
			
			ChatMsg[] chatMsgs = chatMsgMgr.GetAll();
			scrollBar.barSize = 1.0f*(1-chatMsgs.Length*1.0f/ChatMsgMgr.MaxCount);
			int top = locInfos [0].startY;
			int bottom = locInfos [locInfos.Count - 1].startY-locInfos[locInfos.Count-1].height;
			if (top - bottom <= scrollviewHeight) {
				canDrag=false;
				scrollBar.gameObject.SetActive(false);
				return;
			}
			
			if (scrollBar.barSize > 0.6f) {
				scrollBar.barSize=0.6f;
			} else if (scrollBar.barSize < 0.25f) {
				scrollBar.barSize=0.25f;
			}
			
			UpdateScrollBarValue ();
		} else {
			canDrag=false;
			scrollBar.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Detaches every row, then reparents them in list order. Because a reparented transform
	/// becomes the last child, the children under mTrans end up in top-to-bottom order.
	/// </summary>
	private void ResetChildSort(){

		for (int i = 0; i < locInfos.Count; i++) {
			locInfos[i].obj.transform.parent=null;
			locInfos[i].obj.SetActive(false);
		}
		
		for (int i = 0; i < locInfos.Count; i++) {
			ChangeLoc(locInfos[i]);
			locInfos[i].obj.SetActive(true);
		}
	}

	/// <summary>
	/// Finds the first shown row's message in the manager and attaches older messages above it
	/// until IsTopOut. It then attaches newer messages below the last row until isBottomOut. A side
	/// whose end row's id has left the manager is not filled.
	/// </summary>
	private void FillUpAndDown(){

		if (locInfos.Count < 1) {
			return;
		}
		if (!IsTopOut ()) {
			ChatMsg[] currChatMsgs = chatMsgMgr.GetAll();
			
			int id=locInfos[0].id;
			
			bool match=false;
			
			int i = 0;
			for (i = 0; i < currChatMsgs.Length; i++) {
				if(currChatMsgs[i].id==id){
					match=true;
					break;
				}
			}
			
			if (match) {
				for (int j = i-1; j >-1; j--) {
					GameObject obj=newChatItem();
					ChatItem c=obj.GetComponent<ChatItem>();
					c.Init(chatEventHandler,currChatMsgs[j].text,currChatMsgs[j].type,currChatMsgs[j].id);
					AttachTop(obj,c.GetHeight(),c.textId);
					if(IsTopOut()){
						break;
					}
				}
			}
		}
		
		if (!isBottomOut ()) {
			
			ChatMsg[] currChatMsgs = chatMsgMgr.GetAll();
			int id=locInfos[locInfos.Count-1].id;
			bool match=false;
			
			int i = 0;
			for (i = 0; i < currChatMsgs.Length; i++) {
				if(currChatMsgs[i].id==id){
					match=true;
					break;
				}
			}
			
			if (match) {
				for (int j = i+1; j <currChatMsgs.Length; j++) {
					GameObject obj=newChatItem();
					ChatItem c=obj.GetComponent<ChatItem>();
					c.Init(chatEventHandler,currChatMsgs[j].text,currChatMsgs[j].type,currChatMsgs[j].id);
					AttachBottom(obj,c.GetHeight(),c.textId);
					if(isBottomOut()){
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Trims and fills around lastY, re-anchors the content, then rebuilds the child order and the
	/// scroll bar.
	/// </summary>
	private void UpdateDefaultPage(){
		
		Trim ();
		
		FillUpAndDown ();
		
		if (locInfos.Count > 0) {
			
			// ypos
			Vector3 pos = mTrans.localPosition;
			
			// alread drag -> head allways on top
			if (alreadyDrag) {
				// After a drag: if the last row's bottom is above the panel bottom and the first
				// row's top is below the panel top, the content is raised until the first top
				// meets the panel top, and lastY follows.
				int bottom=locInfos[locInfos.Count-1].startY-locInfos[locInfos.Count-1].height+lastY;
				if ( bottom> topY*-1) {
					int top=(int)(locInfos[0].startY+pos.y);
					if(top<topY){
						pos.y +=(topY-top);
						SetYPos(pos.y);
						lastY=(int)pos.y;
					}
				}
				
			}// bottom allways on bottom
			else{
				// Before any drag, the newest row stays on the panel bottom. Example: topY 200 and
				// a last bottom of -260 raise the offset by 60.
				int bottom=locInfos[locInfos.Count-1].startY-locInfos[locInfos.Count-1].height+(int)pos.y;
				if(bottom<topY*-1){
					pos.y -=(bottom-topY*-1);
					SetYPos(pos.y);
					lastY=(int)pos.y;
				}
			}
		}
		
		ResetChildSort ();
		
		UpdateScrollBar ();
	}
	#endregion

	#region clear obj when message count out of MaxCount
	/// <summary>
	/// Returns only the first row with this id to the pool. The other rows are not moved.
	/// </summary>
	private void ClearLocInfo(int id){
		for (int i = 0; i < locInfos.Count; i++) {
			if(locInfos[i].id==id){
				if(removeChatItem!=null){
					removeChatItem(locInfos[i].obj);
				}
				locInfos.RemoveAt(i);
				return;
			}
		}
	}
	#endregion

	// init,restart
	private void Init(){
		SetYPos (0);
		lastY = 0;
		for (int i = 0; i < locInfos.Count; i++) {
			if (removeChatItem != null) {
				removeChatItem (locInfos [i].obj);
			}
		}
		locInfos.Clear ();
		chatMsgMgr = new ChatMsgMgr ();
		StopAllCoroutines ();
		
		dragging = false;
		locAdjusting = false;
		alreadyDrag = false;
	}

	public delegate GameObject NewChatItem();
	/// <summary>
	/// One shown row. startY is the local y of its top edge, so the row spans down to startY -
	/// height, and id is its ChatMsg id.
	/// </summary>
	public class LocInfo{
		public int startY;
		public int height;
		public GameObject obj;
		public int id;
	}
}
