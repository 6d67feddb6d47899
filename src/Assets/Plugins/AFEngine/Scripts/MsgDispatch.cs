/*
 * Static message bus keyed by integer ids. SendMsg calls listeners directly on the main thread,
 * and queues the message when it is sent asynchronously or from another thread. A hidden
 * MsgDispatch object that survives scene loads is created when needed and drains the queue in
 * Update, one frame later. The main thread is first taken as the thread that adds the first
 * listener, and the pump's Awake then records its own thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace AFEngine
{
	public class MsgDispatch : MonoBehaviour
	{
		public enum EngineMsg
		{
			ADDFRIEND = 32804,
			GET_SHOW_CHARACTER = 12945,
		}

		private struct PendingMsg
		{
			public int mID;
			public object mParam;
		}

		private static readonly object mLock = new object();
		private static readonly Dictionary<int, List<Action<object>>> mListeners = new Dictionary<int, List<Action<object>>>();
		private static readonly List<PendingMsg> mPending = new List<PendingMsg>();
		private static int mMainThreadID = -1;
		private static MsgDispatch mPump;

		/// <summary>
		/// Enums and other numeric types convert through Int64 and truncate to 32 bits. An enum
		/// member and an int constant with the same number therefore reach the same listeners.
		/// </summary>
		private static int ToID(object id)
		{
			if (id is int)
			{
				return (int)id;
			}
			if (id is uint)
			{
				return unchecked((int)(uint)id);
			}
			if (id is Enum)
			{
				return unchecked((int)Convert.ToInt64(id));
			}
			return unchecked((int)Convert.ToInt64(id));
		}

		public static void AddListener(object id, Action<object> handler)
		{
			if (handler == null)
			{
				return;
			}
			int key = ToID(id);
			lock (mLock)
			{
				if (mMainThreadID < 0)
				{
					mMainThreadID = Thread.CurrentThread.ManagedThreadId;
				}
				List<Action<object>> list;
				if (!mListeners.TryGetValue(key, out list))
				{
					list = new List<Action<object>>();
					mListeners.Add(key, list);
				}
				// A handler that is already registered is not added again, so it still gets one
				// call per message.
				if (!list.Contains(handler))
				{
					list.Add(handler);
				}
			}
			if (OnMainThread())
			{
				EnsurePump();
			}
		}

		public static void RemoveListener(object id, Action<object> handler)
		{
			if (handler == null)
			{
				return;
			}
			int key = ToID(id);
			lock (mLock)
			{
				List<Action<object>> list;
				if (mListeners.TryGetValue(key, out list))
				{
					list.Remove(handler);
					if (list.Count == 0)
					{
						mListeners.Remove(key);
					}
				}
			}
		}

		public static void SendMsg(int id)
		{
			SendMsg(id, null, false);
		}

		public static void SendMsg(int id, object param)
		{
			SendMsg(id, param, false);
		}

		public static void SendMsg(int id, object param, bool bAsync)
		{
			if (bAsync || !OnMainThread())
			{
				Post(id, param, false);
				return;
			}
			Dispatch(id, param);
		}

		public static void SendMsg(object id)
		{
			SendMsg(ToID(id), null, false);
		}

		public static void SendMsg(object id, object param)
		{
			SendMsg(ToID(id), param, false);
		}

		public static void SendMsg(object id, object param, bool bAsync)
		{
			SendMsg(ToID(id), param, bAsync);
		}

		public static void InsertMsg(object id, object param)
		{
			Post(ToID(id), param, true);
		}

		private static void DispatchPending()
		{
			PendingMsg[] msgs;
			lock (mLock)
			{
				if (mPending.Count == 0)
				{
					return;
				}
				msgs = mPending.ToArray();
				mPending.Clear();
			}
			for (int i = 0; i < msgs.Length; i++)
			{
				Dispatch(msgs[i].mID, msgs[i].mParam);
			}
		}

		private static bool OnMainThread()
		{
			// Until a thread is recorded, every thread counts as main, so an early SendMsg from a
			// worker thread dispatches at once.
			return mMainThreadID < 0 || mMainThreadID == Thread.CurrentThread.ManagedThreadId;
		}

		private static void Post(int id, object param, bool replace)
		{
			lock (mLock)
			{
				// InsertMsg drops any queued messages with the same id, so only its latest param
				// survives. SendMsg appends and keeps duplicates.
				if (replace)
				{
					mPending.RemoveAll(m => m.mID == id);
				}
				PendingMsg msg;
				msg.mID = id;
				msg.mParam = param;
				mPending.Add(msg);
			}
			// The pump is only created from the main thread. Messages posted from other threads
			// wait until some main-thread call creates it.
			if (OnMainThread())
			{
				EnsurePump();
			}
		}

		private static void EnsurePump()
		{
			if (mPump != null)
			{
				return;
			}
			GameObject go = new GameObject("MsgDispatch");
			DontDestroyOnLoad(go);
			mPump = go.AddComponent<MsgDispatch>();
		}

		private static void Dispatch(int id, object param)
		{
			Action<object>[] handlers;
			lock (mLock)
			{
				List<Action<object>> list;
				if (!mListeners.TryGetValue(id, out list))
				{
					return;
				}
				// Handlers are copied, so a handler can add or remove listeners without breaking
				// this loop, and none of them runs while the lock is held.
				handlers = list.ToArray();
			}
			for (int i = 0; i < handlers.Length; i++)
			{
				UnityEngine.Object owner = handlers[i].Target as UnityEngine.Object;
				// The owner is a live reference that Unity reports as destroyed, so the stale
				// listener is removed instead of called.
				if (!ReferenceEquals(owner, null) && owner == null)
				{
					RemoveListener(id, handlers[i]);
					continue;
				}
				// When a handler throws, the exception is logged and the remaining handlers still
				// run.
				try
				{
					handlers[i](param);
				}
				catch (Exception e)
				{
					Debug.LogError("MsgDispatch " + id + ": " + e);
				}
			}
		}

		void Awake()
		{
			if (mPump == null)
			{
				mPump = this;
			}
			mMainThreadID = Thread.CurrentThread.ManagedThreadId;
		}

		void Update()
		{
			if (mPump != this)
			{
				return;
			}
			DispatchPending();
		}

		void OnDestroy()
		{
			if (mPump == this)
			{
				mPump = null;
			}
		}
	}
}
