/*
 * Each SetTexture call gives the renderer a new material built from shader and texture.
 */
using UnityEngine;

public class MapCube : MonoBehaviour
{
	public Shader shader;
	
	public void SetTexture(Texture2D texture)
	{
		Material temp = new Material(shader);
		temp.mainTexture = texture;
		GetComponent<Renderer>().material = temp;
	}
}
