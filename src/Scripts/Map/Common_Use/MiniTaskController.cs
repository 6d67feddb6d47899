/*
 * Controls the mini task panel: it slides the panel in and out with iTween, shows the task trace
 * object, runs a guide for one task and forwards task updates to TaskLabelData. FreshTask is the
 * entry point and takes either an int command or a MiniTaskParam. mHideTaskButton is the shared
 * state: it is true while the panel is slid out, and every show or hide path checks it, so a slide
 * only starts on a real change. iTween calls back into MoveLeftDone or MoveRightDone on this
 * object.
 */
using UnityEngine;
using AF_Graphics;
using AFEngine;
using InterMsg;
using Text;

public class MiniTaskController : MonoBehaviour {

    const int ADD_TASKMORE = 32863;

    public static MiniTaskController Instance;
    public GameObject mTaskTrace;
	public GameObject mLeftTaskPanel;
	public GameObject mTaskShoufangButton;
    public GameObject mTeamButton;
    public Transform mButtonMore;
    public GameObject jt;
	public XmlDataParse _XmlDataParse;
    public TaskLabelData _TaskLabelData;

    private bool mHideTaskButton;
    void Awake()
    {
        Instance = this;
        ShowTaskTrace();
    }

    public void FreshTask(object param)
    {
        if (param != null)
        {
            // Ints are commands: 0 hides, 1 shows, 2 starts the guide, 3 ends it, 4 and 5 go to
            // TaskLabelData, 6 hides the trace and 7 shows it. Any value above 99 is passed on as
            // a finished task id; 8 to 99 and negatives do nothing.
            if (param.GetType() == typeof(int))
            {
                int isActive = (int)param;
                switch (isActive)
                {
                    case 0:
                        HideTask();
                        break;
                    case 1:
                        ShowTask();
                        break;
                    case 2:
                        GuideTask();
                        break;
                    case 3:
                        GuideTaskOver();
                        break;
                    case 4:
                        _TaskLabelData.ShowNewTask();
                        break;
                    case 5:
                        _TaskLabelData.ClearTask();
                        break;
                    case 6:
                        if (mTaskTrace.activeSelf)
                        {
                            mTaskTrace.SetActive(false);
                        }
                        break;
                    case 7:
                        // The trace is reshown only when the first label has text. ShowTaskTrace
                        // still refuses while the panel is slid out.
                        if (_XmlDataParse.TaskLabels[0].text != string.Empty
                            && !mTaskTrace.activeSelf)
                        {
                            ShowTaskTrace();
                        }
                        break;
                    default:
                        if (isActive > 99)
                        {
                            TaskIsOver(isActive);
                        }
                        break;
                }
                
            }
            else
            {
                // Any other type is cast to MiniTaskParam. A wrong type, or an exception during
                // the init, is caught and only logged, so that update is dropped.
                try
                {
                    MiniTaskParam _tmpParam = (MiniTaskParam)param;
                    initTaskMini(TaskLabelInit(_tmpParam.TaskID), _tmpParam.TaskDesp, _tmpParam.TaskID, _tmpParam.AutoDoTask, _tmpParam.TaskState);
                }
                catch
                {
                    Debug.Log("Fresh_MiniTask_Error");
                }
            }
        }
    }

    public void Arrow_Click()
    {
        if (mHideTaskButton)
        {
            Right();
        }
        else
        {
            Left();
        }
    }
  
    public void More_Click()
    {
        MsgDispatch.SendMsg(ADD_TASKMORE, null);
    }

	public void PlaySound()
	{
		Global.OpenCloseSound();
	}
   
	

    void HideTask()
    {
        if (!mHideTaskButton)
        {
            Left();
        }
    }

    void ShowTask()
    {
        if (mHideTaskButton)
        {
            Right();
        }
    }

    void Right()
    {
        if (mHideTaskButton)
        {
            // Stopping both tweens first keeps an unfinished slide in the other direction from
            // fighting this one.
            StopiTween();
            mHideTaskButton = false;
            iTween.MoveTo(mLeftTaskPanel, iTween.Hash("position", new Vector3(0f, 31f, 0f), "time", 0.4f, "EaseType", iTween.EaseType.linear, "islocal", true));
            // Only the button's tween carries the completion callback, so MoveRightDone runs once,
            // after 0.4 s.
            iTween.MoveTo(mTaskShoufangButton, iTween.Hash("position", new Vector3(280f, -236f, 0f),"time",0.4f,"EaseType",iTween.EaseType.linear,"islocal",true, "oncomplete", "MoveRightDone", "oncompletetarget", this.gameObject));            
        }
    }

    void Left()
    {
        if (!mHideTaskButton)
        {
            // The trace hides at once when the panel slides out, but is shown again only after the
            // slide back finishes.
            mTaskTrace.SetActive(false);
            StopiTween();
            mHideTaskButton = true;
            iTween.MoveTo(mLeftTaskPanel, iTween.Hash("position", new Vector3(-293f, 31f, 0f), "time", 0.4f, "EaseType", iTween.EaseType.linear, "islocal", true));
            iTween.MoveTo(mTaskShoufangButton, iTween.Hash("position", new Vector3(52f, -236f, 0f), "time", 0.4f, "EaseType", iTween.EaseType.linear, "islocal", true, "oncomplete", "MoveLeftDone", "oncompletetarget", this.gameObject));            
        }
    }

    void MoveLeftDone()
    {
        StopiTween();
        mTaskShoufangButton.transform.localEulerAngles = new Vector3(0f, 0f, 180f);        
    }

    void MoveRightDone()
    {
        StopiTween();
        mTaskShoufangButton.transform.localEulerAngles = Vector3.zero;
        ShowTaskTrace();
    }

    void StopiTween()
    {
        iTween.Stop(mLeftTaskPanel);
        iTween.Stop(mTaskShoufangButton);
    }

	void GuideTask()
	{
		// With no tasks, the guide does not start and the panel is slid out.
		if(_XmlDataParse.mTaskMap == null || _XmlDataParse.mTaskMap.Count == 0)
		{
			HideTask();
			return;    
		}
		else 
		{
			ShowTask();
			if(_XmlDataParse.mTaskMap.ContainsKey(150))
			{
				// The prefab is created only when no GuideTip exists; the new object is parented
				// under the window manager and scaled by the UI camera's orthographic size.
				// Instance is checked again after creation rather than assumed to be set.
				if(GuideTip.Instance == null)
				{
					GameObject _xmlObject = Resources.Load("GuideTips/GuideTips", typeof(GameObject)) as GameObject;
					GameObject g = GameObject.Instantiate(_xmlObject) as GameObject;
					g.transform.parent = AfWindowMgr.Instance.transform;
					g.transform.localScale = new Vector3(UICamera.mainCamera.orthographicSize, UICamera.mainCamera.orthographicSize, 1);
					g.transform.localPosition = Vector3.zero;
				}
				
				if(GuideTip.Instance != null)
				{
					// GuideTaskOver on this object is given to the guide as its callback; it is
					// the same method that FreshTask runs for command 3.
					GuideTip.Instance.ShowGuide(_TaskLabelData.tasklabels[0].transform,"kuang",280,100,3,this.gameObject,"GuideTaskOver",null,"点击开始主线任务",101,0,true);
					GuideTip.Instance.transform.localPosition += new Vector3(136,0,0);
				}
			}
		}
	}

	void GuideTaskOver()
	{
		if(GuideTip.Instance != null)
		{
			GuideTip.Instance.CloseGuide(false);	
		}
		
		_XmlDataParse.StartToGetTask(string.Empty);
	}

    void initTaskMini(GameObject go, string desp, int id, bool autoDoTask = true, int state = 0)
    {
        _TaskLabelData.Init(go, desp, id, autoDoTask, state);
    }

    GameObject TaskLabelInit(int taskid)
    {    
        // While task 150 is in the map, it keeps the first label and every other task uses the
        // second. For example, task 200 uses tasklabels[1] when 150 is present and tasklabels[0]
        // when it is absent.
        if(taskid != 150 && _XmlDataParse.mTaskMap.ContainsKey(150))
        {        
			_TaskLabelData.EffectPositionControl(_TaskLabelData.tasklabels[1]);
            return _TaskLabelData.tasklabels[1].gameObject;
        }
        else
        {  	
			_TaskLabelData.EffectPositionControl(_TaskLabelData.tasklabels[0]);
            return _TaskLabelData.tasklabels[0].gameObject;
        }
    }

    void ShowTaskTrace()
    {
        if (mHideTaskButton)
        {
            return;
        }

        mTaskTrace.SetActive(true);

    }

	void TaskIsOver(int id)
    {
        if (_TaskLabelData != null)
        {
            _TaskLabelData.DoingTaskIsOver(id);
        }
    }
}

/// <summary>
/// Carries one task update into FreshTask, which reads TaskID, TaskState, TaskDesp and AutoDoTask;
/// AutoDoTask defaults to true and TaskDesp to an empty string.
/// </summary>
public class MiniTaskParam
{
    public System.Collections.Generic.Dictionary<int, TaskData> mTaskMap;
    public int TaskID;
    public int TaskState;
    public string TaskDesp = string.Empty;
    public bool AutoDoTask = true;
}
