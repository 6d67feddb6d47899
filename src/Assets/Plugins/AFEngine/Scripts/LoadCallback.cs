/*
 * Callback for a finished load; it receives the result and the param that the caller passed.
 */
namespace AFEngine
{
	public delegate void LoadCallback(object retValue, object param);
}
