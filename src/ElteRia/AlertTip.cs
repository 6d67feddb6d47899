/*
 * Turns each S2C_COMM_MSG payload into a system chat message on the ChatMessage component of the
 * same object. It listens only while enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using AFEngine;

public class AlertTip : MonoBehaviour
{
    void OnEnable()
    {
        MsgDispatch.AddListener(MsgID.S2C_COMM_MSG, OnAlert);
    }

    void OnDisable()
    {
        MsgDispatch.RemoveListener(MsgID.S2C_COMM_MSG, OnAlert);
    }

    void OnAlert(object param)
    {
        Dictionary<object, object> dic = new Dictionary<object, object>();
        // A non-string payload throws here.
        dic["msg"] = (string)param;
        dic["lv"] = 100;
        dic["flags"] = 0;
        GetComponent<ChatMessage>().ShowSystemMessage(dic);
    }
}
