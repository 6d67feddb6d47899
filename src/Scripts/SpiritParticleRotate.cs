using UnityEngine;

/// <summary>
/// Moves target around a circle in its local plane, starting at (0, radius) and turning
/// counterclockwise at speed degrees per second; 90 degrees gives (-radius, 0).
/// </summary>
public class SpiritParticleRotate : MonoBehaviour
{
		public  GameObject target;
		public  float radius = 0.0f;	// 圆的半径
		public  float angle = 0.0f; 	// 所在位置的度数
		public  float speed = 60.0f;
		void Update ()
		{
				float pos_x = radius * Mathf.Sin (angle * 2 * 3.14f / 360 * -1);
				float pos_y = radius * Mathf.Cos (angle * 2 * 3.14f / 360 * -1); 
				target.transform.localPosition = new Vector3 (pos_x, pos_y, target.transform.localPosition.z); 	
				angle += Time.deltaTime * speed;
		}
}
