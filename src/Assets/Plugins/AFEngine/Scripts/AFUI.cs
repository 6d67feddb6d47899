/*
 * Base window script. AFUIManager passes the open parameter to AFUIInit, which does nothing unless
 * a subclass overrides it.
 */
using UnityEngine;

namespace AFEngine
{
	public class AFUI : MonoBehaviour
	{
		public virtual void AFUIInit(object param)
		{
		}
	}
}
