/*
 * A task list panel. AFUIInit rebuilds one Task row per entry in XmlDataParse.mInstance.mTaskMap,
 * selects the first row and shows the selected task's description. GoButton closes the panel and
 * starts the selected task by its ID.
 */
using AFEngine;
using UnityEngine;

public class TaskPanel : AFUI
{
	public UIGrid mTaskGrid;
	public Task mTaskPrefab;
	public UILabel mDespLabel;

	private Task mSelected;

	public override void AFUIInit(object param)
	{
		foreach (Transform child in mTaskGrid.transform)
		{
			Destroy(child.gameObject);
		}
		// Destroy takes effect only at the end of the frame. Detaching the old rows keeps them out
		// of Reposition and out of the child search in Select.
		mTaskGrid.transform.DetachChildren();
		mSelected = null;
		mDespLabel.text = string.Empty;
		foreach (TaskData data in XmlDataParse.mInstance.mTaskMap.Values)
		{
			Task task = Instantiate(mTaskPrefab) as Task;
			task.name = data.mTaskID.ToString();
			task.transform.parent = mTaskGrid.transform;
			task.transform.localScale = Vector3.one;
			task.SetTaskData(data.mDesp, data.mName, data.mTaskID, data.mState, data.mParam_1, data.mParam_2, data.mParam_3, data.mParam_4);
			task.mNameLabel.text = data.mName;
			UIEventListener.Get(task.gameObject).onClick = OnTaskClick;
			if (mSelected == null)
			{
				Select(task);
			}
		}
		mTaskGrid.Reposition();
	}

	void OnTaskClick(GameObject go)
	{
		Select(go.GetComponent<Task>());
	}

	void Select(Task task)
	{
		mSelected = task;
		task.SelectThis();
		// SelectThis marks the chosen row first, and then TaskClick runs on every row in the grid,
		// including the chosen one.
		foreach (Task row in mTaskGrid.GetComponentsInChildren<Task>())
		{
			row.TaskClick();
		}
		mDespLabel.text = XmlDataParse.TaskLabelText(task.mDesp);
	}

	public void GoButton()
	{
		if (mSelected == null)
		{
			return;
		}
		int id = mSelected.mTaskID;
		CloseButton();
		XmlDataParse.mInstance.StartToGetTaskID(id);
	}

	public void CloseButton()
	{
		Global.OpenCloseSound();
		AFUIManager.GetInstance().Close("taskpanel");
	}
}
