/*
 * Sets the scroll bar to a fixed size and resets its foreground scale when the object starts.
 */
using UnityEngine;

public class SevenDayScroll : MonoBehaviour {
    public UIScrollBar Scroll;

	// Use this for initialization
	void Start () {
        Scroll.barSize = 0.1414f;
        Scroll.Karl_IsChange = true;
        Scroll.foregroundWidget.transform.localScale = Vector3.one;
	}
}
