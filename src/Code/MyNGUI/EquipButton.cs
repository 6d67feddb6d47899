/*
 * Turns an item slot into a button that either forwards taps to an equipment, trade or
 * portable-shop handler, or, when held longer than 0.4 s without moving, lifts the item so it can
 * be dragged. OnPress records the press position and arms the hold timer. Update lifts the icon
 * once the timer runs out, and OnDrag blocks the lift if the touch moves 2 or more units. On
 * release, OnPress restores parent, depth and scroll behaviour before reporting the drop.
 * DragTarget.Velvovan_iSDiy is set false on lift and true on release, and its value before release
 * decides whether a drop is reported.
 */
using UnityEngine;
using InterMsg;

/// <summary>
/// Pairs an item with a binding flag that starts false.
/// </summary>
public class TargetData {
    public InterMsg.InterItem it;
    public bool Binding = false;
}

public class EquipButton : MonoBehaviour
{
    public bool isEquip = true;
    public bool isPortable = false;
    public Transaction TransactionTarget;
    public Equip Target;
    public PortableShop mPortableShop;
    public string ClickMessage;
    public bool isSend = true;
    
    public int buttonNum;
    public int ItemPos;

    Vector3 buttonPos;
    /// <summary>
    /// Armed by a press and cleared on lift or release; Update counts hold time only while it is
    /// set.
    /// </summary>
    bool isClick = false;
    public bool isDrag = false;
    public UIDragObject DragTarget;
    public UIDragScrollView _UIDragScrollView;
    /// <summary>
    /// Seconds held so far, accumulated in Update and reset on release.
    /// </summary>
    float _time = 0;
    public string DargMessage = string.Empty;

    Transform MyTransform;
    bool isEnter = false;

    /// <summary>
    /// Set by OnDrag once movement passes the threshold; while set, Update does not lift the item.
    /// </summary>
    bool isDrags = false;
    public GameObject ItemPanel;
    /// <summary>
    /// Keeps a repeated down event from overwriting the recorded start position until a release
    /// resets it.
    /// </summary>
    bool TouchDown = false;

    /// <summary>
    /// Sent as the last element of the equipment drop message; it stays 1.
    /// </summary>
    float EquipType = 1;

    public bool TransactionClick = false;

    UITexture iconTexture = null;
    void Start () 
    {
        MyTransform = gameObject.transform;
    }


	
	void Update ()
    {
        // While TransactionClick is set, no hold is timed or lifted.
        if (TransactionClick)
            return;
        if (isDrag)
        {
            if (isClick)
            {
                // Dividing by timeScale measures the hold in real seconds, so game speed does not
                // change the threshold; at timeScale 0.5 a real 0.02 s frame gives deltaTime 0.01,
                // which becomes 0.02 again.
                _time += Time.deltaTime / Time.timeScale;
                if (_time > 0.4f && !isDrags)
                {
                    // The lifted item sits at z 0, and equipment moves under the drag panel;
                    // release puts it back at -4 or -1 under ItemPanel.
                    MyTransform.localPosition = new Vector3(MyTransform.localPosition.x, MyTransform.localPosition.y, 0);
                    if (isEquip)
                        MyTransform.parent = Target.mItemPanelDrag;
                    EquipSpr _EquipSpr = GetComponent<EquipSpr>();
                    if (_EquipSpr != null)
                    {
                        iconTexture = _EquipSpr.TheTexture;
                        if (iconTexture != null)
                        {
                            //手动关掉背包图标，延迟开打，造成假图标效果
                            iconTexture.gameObject.SetActive(false);
                            Invoke("ActiveTexture", 0.1f);
                        }
                    }
                    // The scroll view releases its press and is disabled before DragTarget takes
                    // the press, so the item follows the touch instead of the list.
                    DragTarget.Velvovan_iSDiy = false;
                    _UIDragScrollView.OnPress(false);
                    _UIDragScrollView.enabled = false;

                    DragTarget.OnPress(true);
                    DragTarget.mTouchID = 0;
                    // Clearing isClick makes the lift run once per press.
                    isClick = false;
                }
            }
        }
	}

    /// <summary>
    /// Target of the delayed Invoke in Update; the method name string there must match this name.
    /// </summary>
    void ActiveTexture()
    {
        if (iconTexture != null)
            iconTexture.gameObject.SetActive(true);
    }

    void OnClick()
    {
        // isSend routes the tap as a message carrying buttonNum, while the other branch opens a
        // panel for this object; portable-shop items call ItemClick directly or, in the panel
        // branch, do nothing.
        if (isSend)
        {
            if (isEquip)
            {
                if (Target != null)
                    Target.SendMessage(ClickMessage,buttonNum);
            }
            else
            {
                if (isPortable)
                {
                    if (mPortableShop != null)
                    {
                        mPortableShop.ItemClick(buttonNum);
                    }
                }
                else if (TransactionTarget != null)
                    TransactionTarget.SendMessage(ClickMessage,buttonNum);
            }
        }
        else
        {
            if (gameObject != null)
            {
                if (isEquip)
                {
                    if (Target != null)
                    {
                        Target.showPanel(gameObject);
                    }
                }
                else if (isPortable)
                {

                }
                else if (TransactionTarget != null)
                {
                    TransactionTarget.showPanel(gameObject);
                }
            }
        }
    }

    void OnPress(bool isDown)
    {
        //为了解决当OnPress事件触发时MyTransform为Null的问题（该问题导致后续脚本无法执行）
        if (MyTransform == null)
        {
            return;
        }
        // Only the first down event of a press records the start position, which the equipment
        // drop later subtracts.
        if (isDown)
        {
            if (!TouchDown)
            {
                isClick = true;
                buttonPos = MyTransform.localPosition;
                TouchDown = true;
            }
        }
        else if (!isDown && DargMessage != string.Empty)
        {
            //为了解决OnPress事件触发以后，DragTarget为Null的问题（该问题导致后续脚本无法执行）
            if (DragTarget == null)
            {
                return;
            }
            TouchDown = false;
            _time = 0;
            isClick = false;
            isDrags = false;
            // Read before it is forced to true: false here means Update lifted the item during
            // this press, and only that case reports a drop.
            bool OldType = DragTarget.Velvovan_iSDiy;
            if (isEquip)
                MyTransform.localPosition = new Vector3(MyTransform.localPosition.x, MyTransform.localPosition.y, -4); //decide render depth
            else
                MyTransform.localPosition = new Vector3(MyTransform.localPosition.x, MyTransform.localPosition.y, -1);
            DragTarget.OnPress(false);

            DragTarget.Velvovan_iSDiy = true;
            if (_UIDragScrollView != null)
                _UIDragScrollView.enabled = true;
            // Reparents back to the item panel, undoing the move to the drag panel made on lift.
            if (ItemPanel != null)
                MyTransform.parent = ItemPanel.transform;
            if (gameObject != null && transform != null)
            {
                // Toggling the object off and on runs its OnDisable and OnEnable handlers again
                // after the reparent.
                gameObject.SetActive(false);
                gameObject.SetActive(true);

                if (!OldType)
                {
                    Vector3 ItemPositon;
                    if (isEquip)
                    {
                        // Equipment reports the offset from the press position: pressed at (100,
                        // 50) and released at (130, 20), it sends {buttonNum, 30, -30, 1}.
                        ItemPositon = transform.localPosition - buttonPos;
                        float[] sendMessage = { (float)buttonNum, ItemPositon.x, ItemPositon.y, EquipType };
                        if (Target != null)
                        {
                            Target.DragHandler(sendMessage,isEnter);
                        }
                    }
                    else
                    {
                        // Trade items report the absolute local position, plus slot and item
                        // indices, to CheckPos.
                        ItemPositon = transform.localPosition;
                        float[] sendMessage = { (float)buttonNum, ItemPositon.x, ItemPositon.y, EquipType };
                        if (TransactionTarget != null)
                            TransactionTarget.CheckPos(ItemPositon.x,ItemPositon.y,buttonNum,ItemPos,gameObject);
                    }
                }
            }

        }
    }

    void OnDrag(Vector2 delta)
    {
        // Movement of 2 or more units on either axis counts as a drag; smaller jitter keeps the
        // hold alive.
        if (delta.x >= 2 || delta.x <= -2 || delta.y >= 2 || delta.y <= -2)
        {
            isDrags = true;
        }
    }
}
