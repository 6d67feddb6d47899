/*
 * Opens and closes named UI windows. A JSON table from the "afui" resource maps each window name
 * to a component class. Open instantiates the prefab of the same name from Resources, adds that
 * class and initializes it, and later calls reuse the live instance. "afmenu" is never
 * instantiated; Open and Close hand it to the delegates set by SetFullShiledOpenImpl and
 * SetFullShiledCloseImpl. Close drops a window from the registry and destroys it, so the next Open
 * builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using AFEngine;

public class AFUIManager
{
	public delegate object LoadResourceDelegate(string url, LoadCallback loadCompleted, object param, bool isSaveFile);
	public delegate void OpenDoneDelegate(GameObject go);

	private const string FULL_SHIELD_WINDOW = "afmenu";
	private const string TABLE_ASSET = "afui";

	private static AFUIManager mInstance;

	private Dictionary<string, string> mTable;
	private readonly Dictionary<string, GameObject> mWindows = new Dictionary<string, GameObject>();
	private Transform mRoot;
	private System.Action<object> mFullShiledOpenImpl;
	private System.Action mFullShiledCloseImpl;

	/// <summary>
	/// Created on the first call; every caller shares this one instance and its window registry.
	/// </summary>
	public static AFUIManager GetInstance()
	{
		if (mInstance == null)
		{
			mInstance = new AFUIManager();
		}
		return mInstance;
	}

	/// <summary>
	/// Sets the default parent for new windows and reloads the name table. GetTable also loads the
	/// table on demand if Init was never called.
	/// </summary>
	public void Init(string dataPath, Transform root, LoadResourceDelegate loadResource, string assetPath)
	{
		mRoot = root;
		LoadTable();
	}

	public void SetFullShiledOpenImpl(System.Action<object> impl)
	{
		mFullShiledOpenImpl = impl;
	}

	public void SetFullShiledCloseImpl(System.Action impl)
	{
		mFullShiledCloseImpl = impl;
	}

	private GameObject GetWindow(string name)
	{
		GameObject go;
		// A window destroyed elsewhere keeps its key but compares equal to null through Unity's
		// overloaded ==. It therefore counts as absent, and Open builds a new one.
		if (mWindows.TryGetValue(name, out go) && go != null)
		{
			return go;
		}
		return null;
	}

	public GameObject Open(string name)
	{
		return Open(name, null, null, null);
	}

	public GameObject Open(string name, object param)
	{
		return Open(name, param, null, null);
	}

	public GameObject Open(string name, object param, OpenDoneDelegate callback)
	{
		return Open(name, param, null, callback);
	}

	public GameObject Open(string name, object param, object parent)
	{
		return Open(name, param, parent as Transform, null);
	}

	public GameObject Open(string name, object param, Transform parent, OpenDoneDelegate callback)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		if (name == FULL_SHIELD_WINDOW)
		{
			if (mFullShiledOpenImpl != null)
			{
				mFullShiledOpenImpl(param);
			}
			else
			{
				Debug.LogError("AFUIManager: no full shield window for " + name);
			}
			return null;
		}

		GameObject go = GetWindow(name);
		if (go == null)
		{
			string className;
			if (!GetTable().TryGetValue(name, out className))
			{
				Debug.LogError("AFUIManager: unknown window " + name);
				return null;
			}
			go = CreateWindow(name, className, parent);
			if (go == null)
			{
				return null;
			}
			mWindows[name] = go;
		}
		else
		{
			if (parent != null)
			{
				go.transform.parent = parent;
			}
			go.SetActive(true);
		}

		// Initialization runs on both the new and the reused path, so a reopened window receives
		// each new param.
		InitWindow(go, param);
		if (callback != null)
		{
			callback(go);
		}
		return go;
	}

	public void Close(string name)
	{
		if (name == FULL_SHIELD_WINDOW)
		{
			if (mFullShiledCloseImpl != null)
			{
				mFullShiledCloseImpl();
			}
			return;
		}
		GameObject go;
		if (mWindows.TryGetValue(name, out go))
		{
			mWindows.Remove(name);
			if (go != null)
			{
				go.SetActive(false);
				UnityEngine.Object.Destroy(go);
			}
		}
	}

	public void CloseAll()
	{
		// The keys are copied first because Close removes entries, and removing them while
		// enumerating mWindows would throw.
		List<string> names = new List<string>(mWindows.Keys);
		for (int i = 0; i < names.Count; i++)
		{
			Close(names[i]);
		}
		Close(FULL_SHIELD_WINDOW);
	}

	private GameObject CreateWindow(string name, string className, Transform parent)
	{
		Type type = null;
		// An empty class name skips the lookup, so the prefab opens with no added component.
		if (!string.IsNullOrEmpty(className))
		{
			// Type.GetType searches only the calling assembly and the core library unless the name
			// is assembly-qualified. A name that resolves to a non-Component type also rejects the
			// window.
			type = Type.GetType(className);
			if (type == null || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AFUIManager: window " + name + " has no class " + className);
				return null;
			}
		}
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(name));
		go.name = name;
		Transform root = parent != null ? parent : mRoot;
		if (root != null)
		{
			go.transform.parent = root;
			// Only the root object takes the parent's layer; child objects keep the layers saved
			// in the prefab.
			go.layer = root.gameObject.layer;
		}
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		if (type != null && go.GetComponent(type) == null)
		{
			go.AddComponent(type);
		}
		return go;
	}

	private void InitWindow(GameObject go, object param)
	{
		// An AFUI component takes priority; CustomBehavior.Init runs only when the window has no
		// AFUI.
		AFUI ui = go.GetComponent<AFUI>();
		if (ui != null)
		{
			ui.AFUIInit(param);
			return;
		}
		CustomBehavior content = go.GetComponent<CustomBehavior>();
		if (content != null)
		{
			content.Init(param);
		}
	}

	private Dictionary<string, string> GetTable()
	{
		if (mTable == null)
		{
			LoadTable();
		}
		return mTable;
	}

	private void LoadTable()
	{
		mTable = new Dictionary<string, string>();
		TextAsset asset = Resources.Load<TextAsset>(TABLE_ASSET);
		if (asset == null || string.IsNullOrEmpty(asset.text))
		{
			Debug.LogError("AFUIManager: window table " + TABLE_ASSET + " not found");
			return;
		}
		// Deserialize throws on malformed JSON or on non-string values. mTable is then already
		// empty and non-null, so GetTable does not retry the load.
		Dictionary<string, string> table = JsonSerializer.Deserialize<Dictionary<string, string>>(asset.text);
		foreach (KeyValuePair<string, string> pair in table)
		{
			mTable[pair.Key] = pair.Value;
		}
	}
}
