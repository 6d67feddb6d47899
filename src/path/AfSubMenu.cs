/*
 * Builds a horizontal row of tab buttons from a list of names, highlights the one matching the
 * given name, and routes clicks through SubBtnClick to afFullShiled.ClickSub with the root menu
 * set by SetCurMenu. subNames and subBtns are parallel lists, so index i in each refers to the
 * same button. Show also greys out tabs whose required level the main character has not reached
 * and blocks clicks on them with an alert.
 */
using UnityEngine;
using System.Collections.Generic;

public class AfSubMenu : MonoBehaviour  {
	/// <summary>
	/// Index of the highlighted tab; clicks on this index are ignored. It is set only when Show or
	/// LittleWindowShow rebuilds the row.
	/// </summary>
	private int 				curNameIndex = 0;
	public Transform			itemsParent;
	public GameObject 			itemPref;
	private List<string>		subNames = new List<string>();
	private List<GameObject>	subBtns = new List<GameObject>();
	public AfWindow 			afFullShiled;
	/// <summary>
	/// Passed as the first argument of ClickSub.
	/// </summary>
	private string				curRootMenu = string.Empty;

	public void Close() {
		// Children are copied out first, and both lists are cleared so later indices start at 0.
		List<GameObject> tmp = new List<GameObject>();
		for(int i = 0 ; i < itemsParent.childCount ; i++) {
			tmp.Add(itemsParent.GetChild(i).gameObject);
		}
		foreach(GameObject item in tmp) {
			Destroy(item);
		}
		subNames.Clear();
		subBtns.Clear();
	}

	public Transform GetBtnTransform(string name) {
		int i = 0;

		for(i = 0 ; i < subNames.Count ; i++) {
			if(subNames[i] == name) {
				break;
			}
		}
		// i stops at Count when no name matches, which gives null.
		if(i != subNames.Count) {
			return subBtns[i].transform;
		}
		return null;
	}

    /// <summary>
    /// Fixed layout with no level check: buttons start at x 84 and step 120, so the third sits at
    /// (324, -5).
    /// </summary>
    public void LittleWindowShow(string[] names, string hightlight)
    {
        Close();

        int x = 0;
        int dx = 0;
        int boxColliderX = 0;
        
        x = 84;
        dx = 120;
        boxColliderX = 108;

        for (int i = 0; i < names.Length; i++) {
            GameObject subBtn = GameObject.Instantiate(itemPref) as GameObject;
            subBtn.transform.parent = itemsParent.transform;
            subBtn.transform.localScale = Vector3.one;
            subBtn.transform.localPosition = new Vector3(i * dx + x, -5, 0);
            subBtn.SetActive(true);

            subNames.Add(names[i]);
            subBtns.Add(subBtn);

            UIEventListener.Get(subBtn).onClick = SubBtnClick;

            UILabel label = subBtn.GetComponentInChildren<UILabel>();
            if (label != null) {
                label.text = names[i];
            }
            UISprite sp = subBtn.GetComponent<UISprite>();
            sp.width = boxColliderX;

            BoxCollider box = subBtn.GetComponent<BoxCollider>();
            // The collider width follows the sprite width; its height and vertical centre are
            // fixed and its x centre is kept.
            box.size = new Vector2(boxColliderX, 149.9f);
            box.center = new Vector2(box.center.x, -15.7f);

            if (names[i] == hightlight) {
                Guild.SelectButtonSprite(sp);
                curNameIndex = i;
            } else {
                Guild.UnSelectButtonSprite(sp);
            }

        }
    }

	public void Show(string[] names,string hightlight, int type = 0) {
		Close();

        int x = 0;
        int dx = 0;
        int boxColliderX = 0;
        // Type 0 starts at x 45 and type 1 at x 90, both with a step of 120 and a width of 108;
        // any other type starts at -98 with a step of 160 and a width of 138, so its second button
        // sits at x 62.
        if (type == 0)
        {
            x = 45;
            dx = 120;
            boxColliderX = 108;
        }
        else if(type == 1) {
            x = 90;
            dx = 120;
            boxColliderX =108;
        }
        else
        {
            x = -98;
            dx = 160;
            boxColliderX = 138;
        }
		for (int i = 0; i < names.Length; i++) {
			GameObject subBtn = GameObject.Instantiate(itemPref) as GameObject;
			FontTest mTempJustify = subBtn.AddComponent<FontTest>();
			subBtn.transform.parent = itemsParent.transform;
			subBtn.transform.localScale = Vector3.one;
			subBtn.transform.localPosition = new Vector3(i * dx + x, 15, 0);
			subBtn.SetActive(true);

			subNames.Add(names[i]);
			subBtns.Add(subBtn);

			UIEventListener.Get(subBtn).onClick = SubBtnClick;

			UILabel label = subBtn.GetComponentInChildren<UILabel>();
			// FontTest receives every label on the button, including the level tag cloned below.
			mTempJustify.mLabelList.Add(label);
			if (label != null) {
				label.text = names[i];
			}
			UISprite sp = subBtn.GetComponent<UISprite>();
			sp.width = boxColliderX;
			BoxCollider box = subBtn.GetComponent<BoxCollider>();
			box.size = new Vector2(boxColliderX,149.90f);
			box.center = new Vector2(box.center.x,-15.70f);
			if (names[i] == hightlight) {
				Guild.SelectButtonSprite(sp);
				curNameIndex = i;
			} else {
				Guild.UnSelectButtonSprite(sp);
			}

			foreach(string key in DisplayGround.FunctionLevel.Keys){
				if(key == names[i]){
					int funLevel = DisplayGround.FunctionLevel[key];
					// A character with a reborn level above 0 skips the level check entirely.
					if(Global.mInterClient.mMainCharacter.mRebornLevel > 0){
						break;
					}
					if(Global.mInterClient.mMainCharacter.mLevel < funLevel){
						if (label != null) {
							label.color = Color.gray;
						}
						// A locked tab gets a grey name, a red "Lv.N" tag cloned from its label,
						// and an unselected sprite even when it matches hightlight.
						UILabel tmp = GameObject.Instantiate(label) as UILabel;
                        mTempJustify.mLabelList.Add(tmp);
						tmp.transform.parent = label.transform.parent;
						tmp.pivot = UIWidget.Pivot.TopRight;
						// The tag is right-pivoted 44 units right of the label and near its
						// vertical middle; a label at (0,0) printed 20 high puts it at (44, -5).
						tmp.transform.localPosition = new Vector3(label.transform.localPosition.x + 44,label.transform.localPosition.y - label.printedSize.y / 2 + 5,label.transform.localPosition.z);
						tmp.transform.localScale = Vector3.one;
						tmp.fontSize = 14;
						tmp.color = Color.red;
						tmp.text = "Lv." + funLevel;
						Guild.UnSelectButtonSprite(sp);
					}
					break;
				}
			}

		}

	}

	void ChangeBoxColliderSize(){}

	public void SetCurMenu(string menu) {
		curRootMenu = menu;
	}

	public void ChangeLoc(Vector3 loc) {
		transform.localPosition = loc;
	}

	void SubBtnClick(GameObject btn) {
		int i = 0;
		for (i = 0; i < subBtns.Count; i++) {
			if (subBtns[i] == btn) {
				break;
			}
		}

		// Clicking the current tab does nothing, not even the sound.
		if (i == curNameIndex) {
			return;
		}

		Global.OpenCloseSound();

		// Same level rule as Show: below the required level the player gets an alert and the click
		// is not forwarded.
		foreach(string key in DisplayGround.FunctionLevel.Keys){
			if(key == subNames[i]){
				int funLevel = DisplayGround.FunctionLevel[key];
				if(Global.mInterClient.mMainCharacter.mRebornLevel > 0){
					break;
				}
				if(Global.mInterClient.mMainCharacter.mLevel < funLevel){
					Global.Alert(funLevel.ToString() + " 级开启" + subNames[i] + "系统，赶快去升级吧！");
					return;
				}
			}
		}

		// curNameIndex is not changed here.
		afFullShiled.ClickSub(curRootMenu, subNames[i]);
	}
}
