/*
 * Lets callers write transform.SetX(x), which forwards unchanged to TransformUtil.SetX.
 */
using UnityEngine;

public static class TransformExtensions
{
	public static void SetX(this Transform transform, float x)
	{
		TransformUtil.SetX(transform, x);
	}
}
