/*
 * Static helpers that replace one or two components of a transform's local position, scale or
 * Euler angles and keep the rest. Each builds a new Vector3 from the current values, because these
 * properties return struct copies whose fields cannot be assigned in place.
 */
using UnityEngine;

public class TransformUtil {
	
	public TransformUtil() {
	}
	
	public static void SetX(Transform transform, float x) {
		transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
	}
	
	public static void SetY(Transform transform, float y) {
		transform.localPosition = new Vector3( transform.localPosition.x, y, transform.localPosition.z);
	}
	
	public static void SetZ(Transform transform, float z) {
		transform.localPosition = new Vector3( transform.localPosition.x, transform.localPosition.y, z);
	}
	
	public static void SetXY(Transform transform, float x, float y) {
		transform.localPosition = new Vector3( x, y, transform.localPosition.z);
	}

	/// <summary>
	/// Applies the same value to all three axes, so any non-uniform scale is lost.
	/// </summary>
	public static void SetScale(Transform transform, float scale) {
		transform.localScale = new Vector3( scale, scale, scale);
	}
	
	public static void SetScaleX(Transform transform, float x){
		transform.localScale = new Vector3( x, transform.localScale.y, transform.localScale.z);
	}
	
	/// <summary>
	/// The other two angles are read back from localEulerAngles as Unity reports them, which can
	/// differ from the values last set; for example, -90 reads back as 270.
	/// </summary>
	public static void SetEulerAnglesY(Transform transform, float y){
		transform.localEulerAngles = new Vector3( transform.localEulerAngles.x, y, transform.localEulerAngles.z);
	}
	
	public static void SetEulerAnglesZ(Transform transform, float z){
		transform.localEulerAngles = new Vector3( transform.localEulerAngles.x, transform.localEulerAngles.y, z);
	}
}
