/*
 * Sends Select to the given child and UnSelect to every other active direct child.
 */
using UnityEngine;

public class SelectChild : MonoBehaviour {

	public SelectChild () {
	
	}
	
	public void Select (GameObject go) {
		foreach (Transform t in transform){
			if(t.gameObject == go){
				t.gameObject.SendMessage("Select");
			}else if(t.gameObject.activeSelf == true){
				t.gameObject.SendMessage("UnSelect");
			}
		}
	}
}
