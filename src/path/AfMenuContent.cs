/*
 * Keeps one panel at a time under this object, loaded from an asset bundle. ShowPanel destroys the
 * current children and requests the load; LoadDone runs either as the loader's callback or
 * directly when the resource is returned at once. It then instantiates the panel and hands it the
 * menu info stored by SetWhichMenu plus the init parameter.
 */
using UnityEngine;
using AFEngine;
using System.Collections.Generic;

public class AfMenuContent : MonoBehaviour {
    public GameObject curContent;
	public string curPanelName = string.Empty;
	FullShieldWindowMsg curMenuInfo; 

	public void SetWhichMenu(FullShieldWindowMsg menu) {
		curMenuInfo = menu;
	}

	public void ShowPanel(string nameAssetbundle, object initParam = null) {
		Global.uiMsgReceive.ShowLoadingTip (100, Vector3.zero);

		List<GameObject> panels = new List<GameObject>();
		for (int i = 0; i < transform.childCount; i++) {
			panels.Add(transform.GetChild(i).gameObject);
		}
		foreach (GameObject panel in panels) {
			Destroy(panel);
		}

		string path = config.ASSERT_PATH + nameAssetbundle;

		curPanelName = nameAssetbundle.Replace(".assetbundle", string.Empty);
		object loadObj = Global.netload.LoadResource(path, LoadDone, initParam, false);
		if (loadObj != null) {
			LoadDone (loadObj, initParam);
		}
	}

	void LoadDone(object retval, object param) {
		UnityEngine.Object obj = retval as UnityEngine.Object;
		if(obj == null) {
			return;
		}
		// A load that finishes after a newer ShowPanel call is dropped, because curPanelName now
		// names the newer panel; "bag.assetbundle" is stored as "bag" and matches an object named
		// "Bag".
		if(obj.name.ToLower() != curPanelName) {
			return;
		}
		GameObject go = UnityEngine.Object.Instantiate(obj) as GameObject;
		go.transform.parent = transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		curContent = go;
		CustomBehavior cb =  go.GetComponent<CustomBehavior>();
		if(cb != null) {
			cb.Requestor(curMenuInfo);
			cb.Init(param);
		}
		// This is the only place the loading tip from ShowPanel is hidden, so the early returns
		// above leave it showing.
		Global.uiMsgReceive.HideLoadingTip ();
	}	
}
