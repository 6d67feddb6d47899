/*
 * Wraps routine in a Coroutine<T>, starts it on owner and returns the wrapper, whose Value holds
 * the result.
 */
using System.Collections;
using UnityEngine;

namespace AFEngine
{
	public static class CoroutineExt
	{
		public static Coroutine<T> StartCoroutine<T>(this MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine<T> result = new Coroutine<T>();
			result.coroutine = owner.StartCoroutine(result.Run(routine));
			return result;
		}
	}
}
