/*
 * Passes NGUI press and drag events from a chat row to its ChatScrollView.
 */
using UnityEngine;

public class ChatDragScrollView : MonoBehaviour
{
	public ChatScrollView scrollView;

	void OnPress(bool press){
		scrollView.Press (press);
	}

	void OnDrag(){
		scrollView.Drag ();
	}
}
