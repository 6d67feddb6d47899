/*
 * Describes one load request. The constructor sets the URL, the WWWEnum kind and the category. The
 * callback, param, form and flags stay at their defaults until assigned.
 */
using UnityEngine;

namespace AFEngine
{
	public class LoadInfo
	{
		public string Url;
		public WWWEnum Type;
		public int Category;
		public LoadCallback Callback;
		public object Param;
		public WWWForm Form;
		public bool IsSaveFile;
		public bool NeedDecode;
		public bool ClearStillCallback;
		public bool DontDestroy;
		public string ManageTag;

		public LoadInfo(string url, WWWEnum type, int category)
		{
			Url = url;
			Type = type;
			Category = category;
		}
	}
}
