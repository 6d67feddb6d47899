/*
 * Builds a dialog from JSON text. StartLoad reads the "window" object, sets the title and
 * instantiates buttons, labels and checkboxes under mContent, each placed from its x and y fields.
 * A click comes back through handle, which passes the widget's event link to XmlDataParse unless
 * the link is "close", and then sends message 32868. Each load first destroys the previous
 * widgets. For its whole lifetime the controller listens on ID_C2S_NewDialogSpecialMouseUpBegin so
 * that it closes itself while active.
 */
using System.Collections.Generic;
using AFEngine;
using UnityEngine;

public class NewDialogControllerSpecial : MonoBehaviour, DialogEventHandler
{
	public const int LABEL_DEPTH = 10;

	public UILabel mTitleLabel;
	public Transform mContent;
	public DialogLabel mLabelPrefab;
	public DialogCheckBox mCheckBoxPrefab;
	public NewDialogButton mButtonPrefab;

	private XmlDataParse _xmlDataParse;
	/// <summary>
	/// Holds every widget that Place created, so that Clear can destroy them before the next build.
	/// </summary>
	private readonly List<GameObject> mWidgets = new List<GameObject>();

	void Awake()
	{
		MsgDispatch.AddListener(MsgID.ID_C2S_NewDialogSpecialMouseUpBegin, OnCloseRequest);
	}

	void OnDestroy()
	{
		MsgDispatch.RemoveListener(MsgID.ID_C2S_NewDialogSpecialMouseUpBegin, OnCloseRequest);
	}

	public void StartLoad(string text)
	{
		// XmlDataParse is looked up once, on the object named "Game". If that lookup fails, handle
		// still closes the dialog but never parses links.
		if (_xmlDataParse == null)
		{
			GameObject game = GameObject.Find("Game");
			if (game != null)
			{
				_xmlDataParse = game.GetComponent<XmlDataParse>();
			}
		}
		// Clearing runs before parsing, so text that fails to parse leaves an empty dialog rather
		// than the old one.
		Clear();
		JsonData window = null;
		try
		{
			JsonData json = JsonMapper.ToObject(text.Trim());
			if (json != null && LoginController.JsonDataContainsKey(json, "window"))
			{
				window = json["window"];
			}
		}
		catch (System.Exception ex)
		{
			Debug.Log(ex.Message);
		}
		if (window == null)
		{
			return;
		}

		mTitleLabel.text = Text(window, "title");
		// Each checkbox is given the first button, so the button loop has to run before the
		// checkbox loop.
		NewDialogButton firstButton = null;
		foreach (JsonData data in List(window, "button"))
		{
			NewDialogButton button = Instantiate(mButtonPrefab) as NewDialogButton;
			Place(button.gameObject, data);
			button.init(this, Text(data, "event"), Text(data, "text"));
			if (firstButton == null)
			{
				firstButton = button;
			}
		}
		foreach (JsonData data in List(window, "label"))
		{
			DialogLabel label = Instantiate(mLabelPrefab) as DialogLabel;
			Place(label.gameObject, data);
			label.init(Text(data, "text"), LABEL_DEPTH, Number(data, "width"), Number(data, "height"), Number(data, "align"),
				this, Text(data, "event"), Number(data, "collider"));
		}
		foreach (JsonData data in List(window, "checkbox"))
		{
			DialogCheckBox checkBox = Instantiate(mCheckBoxPrefab) as DialogCheckBox;
			Place(checkBox.gameObject, data);
			checkBox.handler = this;
			checkBox.GetBtton(firstButton);
			checkBox.init(this, Text(data, "event"), Number(data, "width"), Number(data, "height"), Text(data, "text"));
		}
	}

	public void handle(string event_link, MonoBehaviour sender)
	{
		if (string.IsNullOrEmpty(event_link))
		{
			return;
		}
		Global.OpenCloseSound();
		// The literal "close" only closes the dialog. Any other non-empty link is parsed first and
		// then the dialog closes too.
		if (event_link != "close" && _xmlDataParse != null)
		{
			_xmlDataParse.ParseLinkText(event_link, string.Empty, false, 0, false);
		}
		CloseDialog();
	}

	public void CloseDialog()
	{
		MsgDispatch.SendMsg((object)32868, null, false);
	}

	private void OnCloseRequest(object param)
	{
		if (gameObject.activeSelf)
		{
			CloseDialog();
		}
	}

	private void Place(GameObject go, JsonData data)
	{
		go.transform.parent = mContent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = new Vector3(Number(data, "x"), Number(data, "y"), 0);
		go.SetActive(true);
		mWidgets.Add(go);
	}

	private void Clear()
	{
		foreach (GameObject go in mWidgets)
		{
			Destroy(go);
		}
		mWidgets.Clear();
		mTitleLabel.text = string.Empty;
	}

	private static List<JsonData> List(JsonData json, string key)
	{
		List<JsonData> list = new List<JsonData>();
		if (!LoginController.JsonDataContainsKey(json, key))
		{
			return list;
		}
		JsonData value = json[key];
		// An array yields its elements, and any other non-null value is wrapped as a single item,
		// so both "button": {...} and "button": [{...}] build buttons.
		if (value != null && value.IsArray)
		{
			for (int i = 0; i < value.Count; i++)
			{
				list.Add(value[i]);
			}
		}
		else if (value != null)
		{
			list.Add(value);
		}
		return list;
	}

	private static string Text(JsonData json, string key)
	{
		if (!LoginController.JsonDataContainsKey(json, key) || json[key] == null)
		{
			return string.Empty;
		}
		return json[key].ToString();
	}

	private static int Number(JsonData json, string key)
	{
		int number;
		// TryParse leaves 0 when it fails, so a missing, empty or non-integer field becomes 0.
		int.TryParse(Text(json, key), out number);
		return number;
	}
}
