/*
 * Binds NGUI sprites to atlases at startup, and offers two editor context-menu commands that
 * detach and reattach them. Awake loads up to three atlas prefabs from Resources by path and name
 * and gives each one to its matching sprite list. When isItemAtlas is set, it also gives the
 * shared item atlas to the item sprites. Replace scans this object and its children for sprites
 * whose atlas name matches a configured name, clears their atlas and records them in the matching
 * list, so Replace fills the lists that Awake reads. Recover puts a chosen atlas back on each
 * recorded sprite and empties that list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommonAtlas : MonoBehaviour {

	/// <summary>
	/// Name of the first atlas prefab. If it is empty, Awake does not load it, and Replace matches
	/// sprites against this same name.
	/// </summary>
	public string atlasName;
	public string path;
	
	public string atlasName2;
	public string path2;
	
	public string atlasName3;
	public string path3;
	
	/// <summary>
	/// Sprites that get the first atlas in Awake. Replace adds to this list, and Awake and Recover
	/// skip any null entry.
	/// </summary>
	public List<UISprite> sprites = new List<UISprite>();
	public List<UISprite> sprites2 = new List<UISprite>();
	public List<UISprite> sprites3 = new List<UISprite>();
	
	public bool isItemAtlas;
	public List<UISprite> itemSprites = new List<UISprite>();
	
	/// <summary>
	/// Atlas that Recover puts back on the first list. If this is null, Recover leaves that list
	/// unchanged and does not clear it.
	/// </summary>
	public UIAtlas uiAtlasForRecover;
	public UIAtlas uiAtlasForRecover2;
	public UIAtlas uiAtlasForRecover3;
	public UIAtlas itemAtlasForRecover;
	// Use this for initialization
	void Awake () {
		if(!string.IsNullOrEmpty(atlasName)){
			UIAtlas atlas = LoadAtlas(atlasName,path);
			for(int i = 0; i < sprites.Count; i++){
				if(sprites[i] != null){
					sprites[i].atlas = atlas;
				}
			}
		}
		if(!string.IsNullOrEmpty(atlasName2)){
			UIAtlas atlas2 = LoadAtlas(atlasName2,path2);
			for(int i = 0; i < sprites2.Count; i++){
				if(sprites2[i] != null){
					sprites2[i].atlas = atlas2;
				}
			}
		}
		if(!string.IsNullOrEmpty(atlasName3)){
			UIAtlas atlas3 = LoadAtlas(atlasName3,path3);
			for(int i = 0; i < sprites3.Count; i++){
				if(sprites3[i] != null){
					sprites3[i].atlas = atlas3;
				}
			}	
		}
		
		// Item sprites take the atlas held in Global.ItemAtlas instead of one loaded from
		// Resources.
		if(isItemAtlas){
			UIAtlas itemAtlas = Global.ItemAtlas;
			for(int i = 0; i < itemSprites.Count; i++) {
				if(itemSprites[i] != null){
					itemSprites[i].atlas = itemAtlas;
				}
			}
		}
	}
	
	private UIAtlas LoadAtlas(string atlasName,string path){
		// The resource key is path and name joined by a slash, so path "UI" and name "Common" load
		// "UI/Common".
		GameObject obj = Resources.Load(path + "/" + atlasName, typeof(GameObject)) as GameObject;
		return obj.GetComponent<UIAtlas>();
	}
	
	private void ReplaceAtlas(UISprite[] spirteArray,List<UISprite> desSpriteList,string desName){
		if(spirteArray != null){
			for(int i = 0; i < spirteArray.Length; i++){
				// Sprites with no atlas or no atlas name are left as they are.
				if(spirteArray[i].atlas == null || spirteArray[i].atlas.name == null)
					continue;
				if(spirteArray[i].atlas.name == desName){
					spirteArray[i].atlas = null;
					// The Contains check stops a sprite from being listed twice when Replace runs
					// more than once.
					if(!desSpriteList.Contains(spirteArray[i]))
						desSpriteList.Add(spirteArray[i]);
				}
			}
		}
	}
	
	[ContextMenu("Replace")]
	private void Replace(){
		UISprite currentSprite = GetComponent<UISprite>();
		List<UISprite> spriteList = new List<UISprite>();
		// Passing true includes inactive children in the search.
		GetComponentsInChildren<UISprite>(true,spriteList);
		if(currentSprite != null){
			spriteList.Add(currentSprite);
		}
		ReplaceAtlas(spriteList.ToArray(),sprites,atlasName);
		ReplaceAtlas(spriteList.ToArray(),sprites2,atlasName2);
		ReplaceAtlas(spriteList.ToArray(),sprites3,atlasName3);
		if(isItemAtlas){
			// Item sprites are matched by the fixed atlas name "ItemAtlas" instead of a configured
			// field.
			ReplaceAtlas(spriteList.ToArray(),itemSprites,"ItemAtlas");
		}
	}
	[ContextMenu("Recover")]
	private void Recover(){
		if(uiAtlasForRecover != null){
			for(int i = 0; i < sprites.Count; i++){
				if(sprites[i] != null){
					sprites[i].atlas = uiAtlasForRecover;
				}
			}
			// After clearing, a second Recover does nothing until Replace records sprites again.
			sprites.Clear();
		}
		
		if(uiAtlasForRecover2 != null){
			for(int i = 0; i < sprites2.Count; i++){
				if(sprites2[i] != null){
					sprites2[i].atlas = uiAtlasForRecover2;
				}
			}
			sprites2.Clear();
		}
		if(uiAtlasForRecover3 != null){
			for(int i = 0; i < sprites3.Count; i++){
				if(sprites3[i] != null){
					sprites3[i].atlas = uiAtlasForRecover3;
				}
			}
			sprites3.Clear();
		}
		if(itemAtlasForRecover != null){
			for(int i = 0; i < itemSprites.Count; i++) {
				if(itemSprites[i] != null){
					itemSprites[i].atlas = itemAtlasForRecover;
				}
			}
			itemSprites.Clear();
		}
	}
}
