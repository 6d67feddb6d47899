/*
 * At start, loads the AfMenu atlas from Resources and assigns it to every non-null sprite in the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PublicAtlaSet : MonoBehaviour {

	public List<UISprite> sprites = new List<UISprite>();
	void Start () {
		for (int i = 0; i < sprites.Count; i++) {
			UISprite spr = sprites [i];
			if (spr != null) {
				spr.atlas = Resources.Load ("AfMenu/AfMenu", typeof(UIAtlas)) as UIAtlas;
			}
		}
	}
}
