/*
 * Runs a floating on-screen joystick. Pressing moves the whole joystick to the touch point, stops
 * the character and cancels automatic fighting, tasks and flying. Dragging places the knob under
 * the finger, clamped to radius, and Update turns the knob's angle into one of eight directions
 * that it sends as a move message each frame. Releasing sends a stop, recentres the knob and
 * returns the joystick to the rest position captured in Update, and input is blocked while the
 * camera effect shows loading.
 */
using UnityEngine;
using AFEngine;
public class UIJoystick : MonoBehaviour
{
    public Transform Target = null;
    public float radius;
    public UISprite JoystickRing = null;
    public UISprite joystickSprite = null;
    private bool isDrag = false;
    private bool isTouch = false;
	/// <summary>
	/// When false, the next Update records the current local position as the rest position;
	/// ChangJoystaic clears it after moving the joystick.
	/// </summary>
	public bool isAnchorTran = false; 
    private Transform MyTransform = null;
    /// <summary>
    /// Rest position the joystick returns to on release.
    /// </summary>
    private Vector3 MyPos;
    /// <summary>
    /// Knob angle in doubled degrees, from 0 to 720, where each 90-unit band is one 45-degree
    /// sector.
    /// </summary>
    private int angle_Num = 0;

    public UIMsgReceive _UIMsgReceive = null;

    /// <summary>
    /// Current Direction value, or -1 after release.
    /// </summary>
    private int direction;

    private Collider mCollider = null;

    void Awake()
    {
        mCollider = this.GetComponent<Collider>();

        // Initial rest position; because isAnchorTran starts false, Update re-reads it on the
        // first frame.
        MyPos = transform.localPosition = new Vector3(196.0f, 200f, 0.0f);
    }
	
    void Update()
    {
		
		if(!isAnchorTran)
		{
			MyTransform = this.gameObject.transform;
			MyPos = MyTransform.localPosition;
			isAnchorTran = true;
		}

        // During loading, a held stick is released first and the collider is disabled so no new
        // presses arrive. The collider is re-enabled once loading ends.
        if (_UIMsgReceive.GameCameraEffect.showLoading && mCollider.enabled)
        {
            OnPress(false);
            mCollider.enabled = false;

        }
        else if (!_UIMsgReceive.GameCameraEffect.showLoading && !mCollider.enabled)
        {
            mCollider.enabled = true;

        }

        if (Input.touchCount < 1)
        {
            //发现有时候。手指监控不到，所以加一层判断摇杆是不是未放大过的状态
            if (JoystickRing.transform.localScale.x > 175)
            {
                OnPress(false);
                return;
            }
        }
		
        if (isDrag == true)
        {

            // Atan2 of the negated knob position gives degrees, which are truncated to an int and
            // doubled; for a knob above centre, the result is mapped to 720 minus its absolute
            // value. Knob straight down: atan2 gives 90, doubled to 180, so DOWN. Knob straight
            // up: -90 doubled to -180, then 720 - 180 = 540, so UP.
            angle_Num = (int)(Mathf.Atan2(0 - Target.localPosition.y, 0 - Target.localPosition.x) * 180 / 3.1415926f) * 2;
            if (Target.localPosition.y > 0)
                angle_Num = 360 - Mathf.Abs(angle_Num) + 360;
            // The first band wraps around zero: above 675 or at most 45.
            if (angle_Num > 675 || angle_Num <= 45)
            {
                direction = (int)Direction.RIGHT;
                sendMsg();
            }
            else if (angle_Num > 45 && angle_Num <= 135)
            {
                direction = (int)Direction.RIGHT_DOWN;
                sendMsg();
            }
            else if (angle_Num > 135 && angle_Num <= 225)
            {
                direction = (int)Direction.DOWN;
                sendMsg();
            }
            else if (angle_Num > 225 && angle_Num <= 315)
            {
                direction = (int)Direction.LEFT_DOWN;
                sendMsg();
            }
            else if (angle_Num > 315 && angle_Num <= 405)
            {
                direction = (int)Direction.LEFT;
                sendMsg();
            }
            else if (angle_Num > 405 && angle_Num <= 495)
            {
                direction = (int)Direction.LEFT_UP;
                sendMsg();
            }
            else if (angle_Num > 495 && angle_Num <= 585)
            {
                direction = (int)Direction.UP;
                sendMsg();
            }
            else if (angle_Num > 585 && angle_Num <= 675)
            {
                direction = (int)Direction.RIGHT_UP;
                sendMsg();
            }

        }

    }

    /// <summary>
    /// Move messages are queued only when a controlled target exists and is not petrified; the
    /// release path's -1 goes through the same check.
    /// </summary>
    void sendMsg()
    {
        if (DisplayMap.mTarget != null && !DisplayMap.mTarget.mPetrifaction)
        {
            MsgDispatch.InsertMsg((uint)MSG.GAME_CONTROLL_MOVE, direction);
        }
    }

    /// <summary>
    /// Ignored until OnPress(true) has set isTouch. The knob is placed at the world point under the
    /// last event, then its local offset is clamped: with radius 50, (60,80) becomes (30,40).
    /// </summary>
    void OnDrag()
    {
        if (isTouch == false) return;
        isDrag = true;

        //得到鼠标位置		
        Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.lastEventPosition);
        Vector3 pos = ray.origin;
        pos.z = 0;
        Target.position = pos;

        float Dis = Target.localPosition.magnitude;

        if (Dis > radius)
            Target.localPosition = 	Vector3.ClampMagnitude(Target.localPosition, radius);

        // Every drag event clears the auto-fight, task and cross-auto flags and cancels flying, so
        // steering by hand overrides automation.
        DisplayMap.mAutoFightState = 0;
        DisplayMap.mIsDoingTask = false;
        DisplayMap.mIsCrossAuto = false;
        MsgDispatch.SendMsg((uint)MSG.TASK_DESC_STATE_CHANGED, (int)TaskStateChangeType.CANCEL_FLY, false);
        
        XmlDataParse.JoystickDown = true;
        XmlDataParse.BeginPickUp = false;
    }

    /// <summary>
    /// ShowButtons(false) runs on both press and release.
    /// </summary>
    void OnPress(bool isDown)
    {
        DownController.Instance.ShowButtons(false);
        if (isDown)
        {
            isTouch = true;
            DisplayMap.mIsOutHookPoint = false;

            iTween.Stop(Target.gameObject);

            if (DisplayMap.mTarget != null)
            {
                DisplayMap.mTarget.StopMove();
            }
            DisplayMap.mAutoFightState = 0;
            DisplayMap.mIsDoingTask = false;
            DisplayMap.mIsCrossAuto = false;
            MsgDispatch.SendMsg((uint)MSG.TASK_DESC_STATE_CHANGED, (int)TaskStateChangeType.CANCEL_FLY, false);
         
            XmlDataParse.JoystickDown = true;
            XmlDataParse.BeginPickUp = false;
            DisplayMap.mIsPickUpItem = false;
            // location moves the whole joystick under the finger and relies on MyTransform, which
            // Update assigns.
            location();
            JoystickRing.alpha = 1f;
            joystickSprite.alpha = 1f;
        }
        else
        {
            isTouch = false;
            // The -1 direction is first sent as a regular move, then GAME_CONTROLL_MOVE_NONE
            // follows with the same -1.
            direction = -1;
            sendMsg();

            XmlDataParse.JoystickDown = false;
            isDrag = false;
            // The knob recentres and the joystick returns to MyPos, dimmed to half alpha until the
            // next press.
            Target.localPosition = Vector3.zero;
            MyTransform.localPosition = MyPos;
            JoystickRing.alpha = 0.5f;
            joystickSprite.alpha = 0.5f;
            MsgDispatch.SendMsg((uint)MSG.GAME_CONTROLL_MOVE_NONE, direction, false);
        }
    }

    /// <summary>
    /// Uses the UI camera ray origin at the last event position with z zeroed, the same conversion
    /// OnDrag applies to the knob.
    /// </summary>
    void location()
    {
        //得到鼠标位置		
        Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.lastEventPosition);
        Vector3 pos = ray.origin;
        pos.z = 0;
        MyTransform.position = pos;
    }
}
