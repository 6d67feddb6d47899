using UnityEngine;

public class TaskTipsHand : MonoBehaviour {
    /// <summary>
    /// 手指向右箭头
    /// </summary>
    public GameObject mHandPoint;
	// Use this for initialization
	void Start ()
    {
        // Loops the hand between its start position and local (-140, 0, 0) every 0.7 s.
        iTween.MoveTo(mHandPoint, iTween.Hash("position", new Vector3(-140, 0, 0), "time", 0.7f, "EaseType", iTween.EaseType.linear, "loopType", iTween.LoopType.pingPong, "islocal", true));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
