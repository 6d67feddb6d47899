/*
 * Lets a Unity coroutine produce a result. Run passes through every yielded value except those of
 * type T, which it stores as Value. Value stays default until a T is yielded. An exception ends
 * the run and is rethrown, with its original stack, when Value is read.
 */
using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace AFEngine
{
	public class Coroutine<T>
	{
		public Coroutine coroutine;

		private T mValue;
		private ExceptionDispatchInfo mError;

		public T Value
		{
			get
			{
				if (mError != null)
				{
					mError.Throw();
				}
				return mValue;
			}
		}

		public IEnumerator Run(IEnumerator routine)
		{
			while (true)
			{
				// MoveNext runs inside the try while the yield sits outside it, because C# forbids
				// yield return in a try block that has a catch clause.
				object current;
				try
				{
					if (!routine.MoveNext())
					{
						yield break;
					}
					current = routine.Current;
				}
				catch (Exception e)
				{
					mError = ExceptionDispatchInfo.Capture(e);
					yield break;
				}
				if (current is T)
				{
					mValue = (T)current;
				}
				else
				{
					yield return current;
				}
			}
		}
	}
}
