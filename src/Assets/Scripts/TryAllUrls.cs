/*
 * Tries a list of URLs one after another and stops at the first request that finishes with no
 * error. Requests are GETs, or POSTs when a form is given. Each failed request is collected, and
 * when the list runs out the failure handler receives all of them. mUrlIndex starts at -1 so that
 * the first SubConnect moves it to 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TryAllUrls {
    private MonoBehaviour mObj;
    private string[] mUrls;
    private WWWForm mForm;
    private OneSuccessedHandler mSuccess;
    private AllFailedHandler mFailed;

    private List<WWW> mList;
    private int mUrlIndex;

    public TryAllUrls(MonoBehaviour obj, string[] urls, WWWForm form,
        OneSuccessedHandler successHandler, AllFailedHandler failedHandler)
    {
        mObj = obj;
        mUrls = urls;
        mForm = form;
        mSuccess = successHandler;
        mFailed = failedHandler;
        mList = new List<WWW>();
        mUrlIndex = -1;
    }

    public void Connect()
    {
        // Only the index is reset, so a repeated Connect adds new failures to those from earlier
        // runs.
        mUrlIndex = -1;
        SubConnect(null);
    }

    private void SubConnect(WWW www)
    {
        mUrlIndex++;
        // An empty URL array goes straight to the failure handler with an empty list.
        if (0 <= mUrlIndex && mUrlIndex < mUrls.Length)
        {
            mObj.StartCoroutine(Coroutine(mUrls[mUrlIndex]));
        }
        else
        {
            mFailed.Invoke(mList);
        }
    }

    IEnumerator Coroutine(string url)
    {
        WWW www;
        if (mForm == null)
        {
            www = new WWW(url);
        }
        else
        {
            www = new WWW(url, mForm);
        }
        yield return www;
        // Success requires error to be null. The successful request is handed to the success
        // handler and is not disposed here.
        if (www.error == null)
        {
            mSuccess(www);
        }
        else
        {
            mList.Add(www);
            // The next URL is tried only after this one has failed, so requests never overlap.
            SubConnect(www);
        }
    }
}
