/*
 * Sets up the attached UIScrollBar once on Start; ReSetBarValue sets its value to 0 and does
 * nothing before Start has run.
 */
using UnityEngine;

public class FriendsScroll : MonoBehaviour {

	UIScrollBar Scroll;
	
	void Start ()
	{
		Scroll = GetComponent<UIScrollBar> () as UIScrollBar;
		Scroll.barSize = 0.14286f;
        Scroll.Velvovan_IsChange = true;
        Scroll.foregroundWidget.transform.localScale = Vector3.one;
    }

	public void ReSetBarValue()
	{
		if (Scroll != null) 
		{
			Scroll.value = 0;
		}
	}

}
