/*
 * Gives a list of NGUI textures a masked material built at startup, with editor commands to detach
 * and restore their textures. Awake builds the material from a Resources shader and two images
 * named from path and name, the second with an "_Alpha" suffix. It then assigns the material to
 * every non-null entry. Replace records textures whose main texture carries that name and clears
 * them. Recover puts texForRecover back on the recorded textures and empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CommonTexture : MonoBehaviour {
	
	public string name;
	public string path;
	
	public	List<UITexture> textures = new List<UITexture>();
	
	public Texture texForRecover;
	// Use this for initialization
	public void Awake () {
		Material mat = LoadMat();
		if(mat != null){
			for(int i = 0; i < textures.Count; i++){
				if(textures[i] != null){
					textures[i].material = mat;
				}
			}
		}
	}
	
	private Texture LoadTex(){
		Texture tex = Global.TextAssetToTexture(path + "/" + name );
		return tex;
	}
	
	private Texture LoadTexAlpha(){
		Texture tex = Global.TextAssetToTexture(path + "/" + name + "_Alpha" );
		return tex;
	}
	
	private Material LoadMat(){
		Shader maskShader = null;
		maskShader = Resources.Load("Shader/Unlit - Transparent Masked", typeof(Shader)) as Shader;
		Material mat = new Material(maskShader);
		Texture tex = LoadTex();
		// The colour image fills _MainTex and the alpha image fills _Mask, so path "Tex" and name
		// "Bg" read "Tex/Bg" and "Tex/Bg_Alpha".
		mat.SetTexture("_MainTex",tex);
		mat.SetTexture("_Mask",LoadTexAlpha());
		return mat;
	}
	
	
	private void ReplaceTexs(UITexture[] uiTextures){
		if(uiTextures != null){
			for(int i = 0; i < uiTextures.Length; i++){
				if(uiTextures[i].mainTexture != null
					&& uiTextures[i].mainTexture.name == name){
					if(!textures.Contains(uiTextures[i])){
						textures.Add(uiTextures[i]);
					}
					uiTextures[i].mainTexture = null;
				}
			}
		}
	}
	
	[ContextMenu("Replace")]
	private void Replace(){
		Debug.Log("Excuate");
		UITexture currentTex = GetComponent<UITexture>();
		
		
		List<UITexture> childTexs = new List<UITexture>();
		GetComponentsInChildren<UITexture>(true,childTexs);
		
		if(currentTex != null){
			childTexs.Add(currentTex);
		}
		Debug.Log("child tex:" + childTexs);
		
		ReplaceTexs(childTexs.ToArray());
	}
	[ContextMenu("Recover")]
	private void Recover(){
		if(texForRecover != null){
			for(int i = 0; i < textures.Count; i++){
				if(textures[i] != null){
					textures[i].mainTexture = texForRecover;
				}
			}
			textures.Clear();
		}
	}
}
