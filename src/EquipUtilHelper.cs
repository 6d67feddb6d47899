/*
 * Fetches item definitions for callers, by type ID or by name, and hands each definition to a
 * callback once it is available. A cached entry in Global.mInterClient.mItemDesp2 is delivered at
 * once. Otherwise a coroutine requests it again every half second and gives up silently after six
 * tries. Start publishes this instance in EquipUtil.helper, and every delivery passes through
 * SafeCallBack, which drops the call when the callback's target or a Unity-object param has been
 * destroyed.
 */
using System;
using System.Collections;
using InterMsg;
using UnityEngine;
using AFEngine;

public class EquipUtilHelper : MonoBehaviour
{
    public delegate void GetDespCallBack(InterItemDef itemDef, object param);

    private void Start()
    {
        EquipUtil.helper = this;
    }

    #region 获取装备描述
    public void HelpGetDesp(int typeID, GetDespCallBack callback, object param)
    {
        lock (Global.mInterClient.mItemDesp2)
        {
            if (Global.mInterClient.mItemDesp2.ContainsKey(typeID))
            {
                InterItemDef itemDef = Global.mInterClient.mItemDesp2[typeID];
                SafeCallBack(callback, itemDef, param);
                return;
            }
        }

        StartCoroutine(GetDespImpl(typeID, callback, param));
    }

    /// <summary>
    /// Each pass sends a request, waits 0.5 s, then counts. After the sixth wait times is 6, so the
    /// loop stops after about 3 s without calling the callback.
    /// </summary>
    private IEnumerator GetDespImpl(int typeID, GetDespCallBack callback, object param)
    {
        int times = 0;
        while (true)
        {
            if (Global.mInterClient.mItemDesp2.ContainsKey(typeID))
            {
                break;
            }

            Global.mInterClient.GetItemDesp(typeID, string.Empty);

            yield return new WaitForSeconds(0.5f);
            times++;

            if (times > 5)
            {
                ErrorDubug(typeID.ToString());
                yield break;
            }
        }

        InterItemDef itemDef = Global.mInterClient.mItemDesp2[typeID];
        SafeCallBack(callback, itemDef, param);
    }

    /// <summary>
    /// The name lookup scans every cached definition under the same lock. A name that is not cached
    /// sends a request with type ID 0.
    /// </summary>
    public void HelpGetDesp(string name, GetDespCallBack callback, object param)
    {
        lock (Global.mInterClient.mItemDesp2)
        {
            InterItemDef itemDef = TryGetItemDef(name);
            if (itemDef != null)
            {
                SafeCallBack(callback, itemDef, param);
                return;
            }
        }

        StartCoroutine(GetDespImpl(name, callback, param));
    }

    private IEnumerator GetDespImpl(string name, GetDespCallBack callback, object param)
    {
        InterItemDef itemDef = null;
        int times = 0;
        while (true)
        {
            itemDef = TryGetItemDef(name);

            if (itemDef != null)
            {
                break;
            }

            Global.mInterClient.GetItemDesp(0, name);

            yield return new WaitForSeconds(0.5f);

            times++;
            if (times > 5)
            {
                ErrorDubug(name);
                yield break;
            }
        }

        SafeCallBack(callback, itemDef, param);
    }

    private InterItemDef TryGetItemDef(string name)
    {
        lock (Global.mInterClient.mItemDesp2)
        {
            foreach (InterItemDef def in Global.mInterClient.mItemDesp2.Values)
            {
                if (def.mName.Equals(name))
                {
                    return def;
                }
            }
        }

        return null;
    }

    private void SafeCallBack(GetDespCallBack callback, InterItemDef itemDef, object param)
    {
        if (callback == null)
        {
            return;
        }

        if (!ShouldCallbackBeCalled(callback))
        {
            return;
        }

        if (!ShouldParamNotBeDestroyed(param))
        {
            return;
        }

        callback(itemDef, param);
    }

    private bool ShouldCallbackBeCalled(GetDespCallBack callback)
    {
        // For a destroyed MonoBehaviour target, Target is not a C# null, but Unity's overridden
        // Equals(null) returns true, so the callback is skipped. Static methods have no target and
        // always pass.
        if (callback.Method.IsStatic || (callback.Target != null && !callback.Target.Equals(null)))
        {
            return true;
        }

        return false;
    }

    private bool ShouldParamNotBeDestroyed(object param)
    {
        if (param is UnityEngine.Object)
        {
            UnityEngine.Object o = param as UnityEngine.Object;
            // Applies the same destroyed-object test to the param; any non-Unity param, including
            // null, passes.
            if (o == null || (o != null && o.Equals(null)))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            return true;
        }
    }

    private void ErrorDubug(string content)
    {
    }
    #endregion
}
