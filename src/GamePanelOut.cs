/*
 * Holds a target panel choice and a message receiver; its click handler is empty.
 */
using UnityEngine;
public class GamePanelOut : MonoBehaviour
{
    public PanelName OutTarget;
    public UIMsgReceive _UIMSG;
    
    void OnClick()
    {
    }

    public enum PanelName
    {
        QUITOTHERPANEL = 0,
    }
}
