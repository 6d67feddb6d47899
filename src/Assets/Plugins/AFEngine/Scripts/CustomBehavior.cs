/*
 * Base component with two empty virtual hooks. AFUIManager calls Init when a window has no AFUI.
 */
using UnityEngine;

public class CustomBehavior : MonoBehaviour
{
	public virtual void Requestor(FullShieldWindowMsg menu)
	{
	}

	public virtual void Init(object param)
	{
	}
}
