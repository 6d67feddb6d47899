/*
 * Loads text, textures, prefabs or raw bytes from a memory cache, a disk cache, the network or
 * Resources, and delivers each result through the request's callback. Load answers memory hits and
 * empty URLs at once and queues everything else. StartWaiting moves queued requests, first in
 * first out, into at most four Download coroutines, and each finished download refills its slot.
 * Results with a ManageTag stay in mManaged until ClearAllManaged drops them; DontDestroy tags
 * survive unless asked. Init must run first for disk caching to work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace AFEngine
{
	/// <summary>
	/// Coroutines run on this component, so destroying its GameObject stops in-flight downloads.
	/// </summary>
	public class Loader : MonoBehaviour
	{
		/// <summary>
		/// A fifth concurrent request waits in mWaiting until a running download ends.
		/// </summary>
		private const int MAX_LOADING = 4;

		private static Loader mInstance;

		private string mSavePath;
		private readonly List<LoadInfo> mWaiting = new List<LoadInfo>();
		private readonly List<LoadInfo> mLoading = new List<LoadInfo>();
		/// <summary>
		/// Running requests whose category was cleared; Download skips caching and callback for
		/// them.
		/// </summary>
		private readonly HashSet<LoadInfo> mCancelled = new HashSet<LoadInfo>();
		private readonly Dictionary<string, object> mManaged = new Dictionary<string, object>();
		private readonly HashSet<string> mKept = new HashSet<string>();

		public static Loader Instance
		{
			get
			{
				if (mInstance == null)
				{
					GameObject go = new GameObject("Loader");
					DontDestroyOnLoad(go);
					mInstance = go.AddComponent<Loader>();
				}
				return mInstance;
			}
		}

		public void Init(string savePath)
		{
			mSavePath = savePath;
			if (!string.IsNullOrEmpty(mSavePath))
			{
				Directory.CreateDirectory(mSavePath);
			}
		}

		/// <summary>
		/// Returns a value only on a memory hit. Otherwise it returns null and the callback
		/// delivers the result: at once for hits and empty URLs, later for queued requests. A null
		/// info gets no callback.
		/// </summary>
		public object Load(LoadInfo info)
		{
			if (info == null)
			{
				return null;
			}
			object managed;
			if (!string.IsNullOrEmpty(info.ManageTag) && mManaged.TryGetValue(info.ManageTag, out managed))
			{
				Complete(info, managed);
				return managed;
			}
			if (string.IsNullOrEmpty(info.Url))
			{
				Complete(info, null);
				return null;
			}
			mWaiting.Add(info);
			StartWaiting();
			return null;
		}

		/// <summary>
		/// Requests flagged ClearStillCallback are untouched. Running downloads can't be stopped,
		/// so they finish silently, neither cached nor called back.
		/// </summary>
		public void ClearQueue(int category)
		{
			mWaiting.RemoveAll(info => info.Category == category && !info.ClearStillCallback);
			for (int i = 0; i < mLoading.Count; i++)
			{
				if (mLoading[i].Category == category && !mLoading[i].ClearStillCallback)
				{
					mCancelled.Add(mLoading[i]);
				}
			}
		}

		public void ClearAllManaged(bool includeDontDestroy)
		{
			// Keys are copied first because removing entries while enumerating the dictionary's
			// keys throws.
			List<string> tags = new List<string>(mManaged.Keys);
			for (int i = 0; i < tags.Count; i++)
			{
				if (includeDontDestroy || !mKept.Contains(tags[i]))
				{
					mManaged.Remove(tags[i]);
					mKept.Remove(tags[i]);
				}
			}
		}

		private void StartWaiting()
		{
			while (mLoading.Count < MAX_LOADING && mWaiting.Count > 0)
			{
				LoadInfo info = mWaiting[0];
				mWaiting.RemoveAt(0);
				mLoading.Add(info);
				StartCoroutine(Download(info));
			}
		}

		private IEnumerator Download(LoadInfo info)
		{
			byte[] bytes = null;
			string error = null;
			string cacheFile = CacheFile(info);
			if (cacheFile != null && File.Exists(cacheFile))
			{
				try
				{
					bytes = File.ReadAllBytes(cacheFile);
				}
				catch (Exception e)
				{
					error = e.Message;
				}
			}
			else if (IsRemote(info.Url))
			{
				WWW www = info.Form != null ? new WWW(info.Url, info.Form) : new WWW(info.Url);
				yield return www;
				error = www.error;
				bytes = www.bytes;
				www.Dispose();
				if (error == null && cacheFile != null)
				{
					try
					{
						File.WriteAllBytes(cacheFile, bytes);
					}
					catch (Exception e)
					{
						Debug.Log("Loader: " + cacheFile + " " + e.Message);
					}
				}
			}
			else
			{
				TextAsset asset = Resources.Load<TextAsset>(info.Url);
				if (asset != null)
				{
					bytes = asset.bytes;
				}
				else
				{
					error = "not found: " + info.Url;
				}
			}

			object result = null;
			if (error == null)
			{
				try
				{
					result = MakeResult(info, bytes);
				}
				catch (Exception e)
				{
					Debug.Log("Loader: " + info.Url + " " + e.Message);
				}
			}
			else
			{
				Debug.Log("Loader: " + info.Url + " " + error);
			}

			// The slot is freed before the callback so the StartWaiting call at the end can refill
			// it.
			mLoading.Remove(info);
			bool cancelled = mCancelled.Remove(info);
			if (!cancelled)
			{
				// Null results are never cached, so a failed tagged load downloads again on the
				// next Load.
				if (result != null && !string.IsNullOrEmpty(info.ManageTag))
				{
					mManaged[info.ManageTag] = result;
					if (info.DontDestroy)
					{
						mKept.Add(info.ManageTag);
					}
				}
				Complete(info, result);
			}
			StartWaiting();
		}

		/// <summary>
		/// Absolute file paths count as remote and go through WWW; relative paths like "ui/icon"
		/// load from Resources.
		/// </summary>
		private static bool IsRemote(string url)
		{
			return url.Contains("://") || Path.IsPathRooted(url);
		}

		private string CacheFile(LoadInfo info)
		{
			if (!info.IsSaveFile || string.IsNullOrEmpty(mSavePath) || info.Form != null || !IsRemote(info.Url))
			{
				return null;
			}
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(info.Url));
			return Path.Combine(mSavePath, System.Convert.ToHexString(hash).ToLowerInvariant() + Path.GetExtension(info.Url.Split('?')[0]));
		}

		private static object MakeResult(LoadInfo info, byte[] bytes)
		{
			string name = Path.GetFileNameWithoutExtension(info.Url.Split('?')[0]);
			switch (info.Type)
			{
				case WWWEnum.WWW_TEXT:
				case WWWEnum.WWWEnum_Text:
					return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
				case WWWEnum.WWWL_IMAGE:
				case WWWEnum.WWWL_TEXT:
					// 2x2 is only a starting size; LoadImage resizes the texture to fit the image.
					Texture2D texture = new Texture2D(2, 2);
					texture.LoadImage(bytes);
					texture.name = name;
					return texture;
				case WWWEnum.WWW_UNITY:
				case WWWEnum.WWWL_ASSET:
					// These types load a GameObject from Resources by file name and ignore the
					// downloaded bytes.
					return Resources.Load(name, typeof(GameObject));
				default:
					return bytes;
			}
		}

		/// <summary>
		/// Callback exceptions are logged, not rethrown, so one failing caller can't stall the
		/// queue.
		/// </summary>
		private static void Complete(LoadInfo info, object result)
		{
			if (info.Callback == null)
			{
				return;
			}
			try
			{
				info.Callback(result, info.Param);
			}
			catch (Exception e)
			{
				Debug.LogError("Loader callback " + info.Url + ": " + e);
			}
		}

		void OnDestroy()
		{
			if (mInstance == this)
			{
				mInstance = null;
			}
		}
	}
}
