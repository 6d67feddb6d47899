/*
 * Handles the map-loading overlay and camera shake in response to dispatched messages. Start
 * subscribes three handlers, which OnDestroy removes: create-loading opens the overlay once via
 * StartInstantiate, destroy-loading runs InMap, and screen-shake runs Shake. InMap's coroutine
 * frees unused assets and tells the overlay to stop. DestroyMapLoading and Over then restore the
 * camera, remove the overlay and resume any pending auto path-finding, auto fight or deferred NPC
 * sound, using static state on DisplayMap.
 */
using UnityEngine;
using System.Collections;
using System;

public class CameraEffect : MonoBehaviour
{

    public Camera GameCamera;

    public BlurEffect blur;
    /// <summary>
    /// True while an overlay is up. StartInstantiate sets it and Over clears it, so create messages
    /// that arrive during loading are ignored.
    /// </summary>
    public bool showLoading = false;
    public bool bool_Twirl = false;
    /// <summary>
    /// When set together with NpcName and NpcPos, Over plays that NPC's sound once and then clears
    /// all three.
    /// </summary>
    public bool DelyPlayNpcSound = false;
    public string NpcName = string.Empty;
    public Transform MainPanel;
    public XmlDataParse _XmlDataParse;
    public Vector3 NpcPos = Vector3.zero;
    GameObject MapLoading;
    MapLoading mMapLoading;

    public static int mNPCID = 0;

    void Start()
    {
        AFEngine.MsgDispatch.AddListener((int)EMsgId.EMSG_CREATE_MAPLOADING, OpenMapLoading);
        AFEngine.MsgDispatch.AddListener((int)EMsgId.EMSG_DESTROY_MAPLOADING, QuitMapLoading);
        AFEngine.MsgDispatch.AddListener((int)EMsgId.EMSG_SCREEN_SHAKE, CameraShake);
    }

    void OnDestroy()
    {
        AFEngine.MsgDispatch.RemoveListener((int)EMsgId.EMSG_CREATE_MAPLOADING, OpenMapLoading);
        AFEngine.MsgDispatch.RemoveListener((int)EMsgId.EMSG_DESTROY_MAPLOADING, QuitMapLoading);
        AFEngine.MsgDispatch.RemoveListener((int)EMsgId.EMSG_SCREEN_SHAKE, CameraShake);
    }

    void OpenMapLoading(object param)
    {
        StartInstantiate();
    }

    void QuitMapLoading(object param)
    {
        InMap();
    }

    void CameraShake(object param)
    {
        Shake();
    }

    public void StartInstantiate()
    {
        if (showLoading == false)
        {
            showLoading = true;
            if (MapLoading == null)
            {
                // Loaded from Resources, parented under MainPanel with unit scale and zero local
                // position, and given a reference to this component so it can call back.
                MapLoading = (GameObject)GameObject.Instantiate(Resources.Load("MapLoading/Prefab/MapLoadingPanel"));
                mMapLoading = MapLoading.GetComponent<MapLoading>();
                mMapLoading.mCameraEffect = this;
                MapLoading.transform.parent = this.MainPanel;
                MapLoading.transform.localScale = Vector3.one;
                MapLoading.transform.localPosition = Vector3.zero;
                mMapLoading.StartLoading();
            }
        }
    }

    public void Shake()
    {
        // Rocks the main camera by up to 3 degrees around z for 0.3 s. StopShake runs 0.9 s later
        // to stop its tweens and reset this object's rotation to zero.
        iTween.ShakeRotation(Camera.main.gameObject, iTween.Hash("z", 3, "time", 0.3f, "LoopType", "pingPong"));
        Invoke("StopShake", 0.9f);
    }

    void StopShake()
    {
        iTween.Stop(Camera.main.gameObject, false);
        gameObject.transform.eulerAngles = Vector3.zero;
    }

    IEnumerator InWait()
    {
        while (blur.iterations <= 0)
        {
            blur.iterations--;
            yield return false;
        }
        Over();
    }

    IEnumerator OutWait()
    {
        while (blur.iterations >= 3)
        {
            blur.iterations++;
            yield return false;
        }
        blur.iterations = 3;
    }


    public void InMap()
    {
        StartCoroutine(MoveIn());
    }

    IEnumerator MoveIn()
    {
        // Yielding a bool waits one frame whatever its value; the asset unload and garbage
        // collection then run while the overlay is still up.
        yield return (MapLoading != null);
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        if (mMapLoading != null)
        {
            mMapLoading.StopLoading();
        }
        // Sent even when there is no overlay to stop.
        AFEngine.MsgDispatch.SendMsg(32820, true);
    }

    public void DestroyMapLoading()
    {
        // Restores the camera to the map's size and clears the ground's loading flag before the
        // shared teardown in Over.
        Camera.main.orthographicSize = DisplayMap.GameCameraSize;
        if (DisplayMap.mGround != null)
        {
            DisplayMap.mGround.mMapLodingEnterMap = false;
        }
        

        Over();
    }

    public void Over()
    {
        // Each pending action is a one-shot flag on DisplayMap and is cleared when handled.
        // Cross-map path-finding takes priority over fly-to-fight.
        if (DisplayMap.mIsFlyTo)
        {
            DisplayMap.mIsFlyTo = false;
            AFEngine.MsgDispatch.SendMsg((int)EMsgId.EMSG_CURSOR_SHOW, null);
        }
        if (MapLoading != null)
        {
            // The UI fade message is sent only when an overlay was actually removed.
            DestroyObject(MapLoading);
            AFEngine.MsgDispatch.SendMsg((int)EMsgId.EMSG_FADE_UI, true);
        }
        showLoading = false;
        MapLoading = null;

        DisplayMap.mIsStopDoingSth = false;
        if (DisplayMap.mIsCrossAuto)
        {
            // Resumes path-finding toward the map, position and target saved before the map
            // change.
            DisplayMap.CrossAutoFindRoad(DisplayMap.mLastFindMap, DisplayMap.mLastFindMapX, DisplayMap.mLastFindMapY, DisplayMap.mLastFindTargetName, DisplayMap.mWalk, DisplayMap.mFlyToFight);
        }
        else if (DisplayMap.mFlyToFight == true)
        {
            DisplayMap.mFlyToFight = false;
            DisplayMap.mAutoFightState = (int)DisplayMap.EAutoFightState.E_ATTACK;
            DisplayMap.mStartFindTarget = true;
        }

        if (DelyPlayNpcSound == true)
        {
            _XmlDataParse.PlayNpcSound(NpcName, NpcPos);
            DelyPlayNpcSound = false;
            NpcName = string.Empty;
            NpcPos = Vector3.zero;
        }
    }


}
