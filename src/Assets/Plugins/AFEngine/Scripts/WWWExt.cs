/*
 * True only when www exists, has finished and reports a null or empty error.
 */
using UnityEngine;

namespace AFEngine
{
	public static class WWWExt
	{
		public static bool HasNoError(WWW www)
		{
			return www != null && www.isDone && string.IsNullOrEmpty(www.error);
		}
	}
}
