/*
 * SetTexture edits the renderer's shared material in place when one exists, which affects every
 * renderer sharing it; otherwise it assigns a new material.
 */
using UnityEngine;

public class MmsMap : MonoBehaviour
{
	public Shader shader;
	
	public void SetTexture(Texture texture)
	{
		Renderer r = GetComponent<Renderer>();
		if(r.sharedMaterial != null)
		{
			r.sharedMaterial.shader = shader;
			r.sharedMaterial.mainTexture = texture;
		}
		else
		{
			Material temp = new Material(shader);
			temp.mainTexture = texture;
			r.material = temp;
		}
	}
}
