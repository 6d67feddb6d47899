/*
 * Forwards NGUI press and drag events from this object to the linked AfScrollView.
 */
using UnityEngine;

public class AfDragScrollView : MonoBehaviour
{
    public AfScrollView scrollView;

    void OnPress (bool press) { scrollView.Press(press); }
    void OnDrag(){ scrollView.Drag(); }
}
