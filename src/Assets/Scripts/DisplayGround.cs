/*
 * Streams a tiled map background around the controlled character, keeps the view centred on that
 * character, updates the scene objects and picks attack targets. When message 32770 arrives,
 * processVDMOK sizes the map and starts the getMap coroutine. getMap places a minimap texture,
 * then every half second requests background tiles near the character, and after a delay it calls
 * CloseLoading. Each FixedUpdate throttles itself, updates and renders the objects inside the
 * view, and moves this transform and the minimap camera to a clamped centre. The static camX, camY
 * and half-extent fields are shared with isInMap, so visibility always reflects the last camera
 * update. The file also holds a static function-level table and per-map monster points, loaded
 * from a bundled resource and then from a server text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AFEngine;
using InterMsg;
using InterSource;
using UnityEngine;
using Random = UnityEngine.Random;
using Timer = System.Timers.Timer;

/// <summary>
/// Each camera update moves this component's transform to (camX, -camY), so its position follows
/// the clamped view centre.
/// </summary>
public class DisplayGround : MonoBehaviour
{
    #region 定义数据

    /// <summary>
    /// Pixel size of one logic cell; mMapRealWidth = mLogicWidth * 48, and CheckPlayerMap counts
    /// its ranges in these cells.
    /// </summary>
    public const int mCellWidth = 48; // 常数
    public const int mCellHeight = 32; // 常数
    public const int mMapWidth = 480; // 常数
    public const int mMapHeight = 320; // 常数
    /// <summary>
    /// Added to the tile radius in getMap: rx = mWidth / mapMax + 2 - 1.
    /// </summary>
    private const int mMapOverCount = 2; // 常数
    /// <summary>
    /// Subtracted in the tile-count rounding in getMap: count = (pixels + mapMax - 4 - 1) / mapMax.
    /// With mapMax 512, a width of 1028 gives 1535/512 = 2 tiles and 1029 gives 3, so a leftover
    /// strip of 4 pixels or fewer gets no tile of its own.
    /// </summary>
    private const int mMapRealeseCount = 4; // 常数
    public const float LoginLoadingTime = 2; // 登录进入游戏读条时间
    public const float SelectedEffectTime = 0.2f; // 选中效果时间

    public GameObject mLoadText;
    /// <summary>
    /// While false, getMap waits 2 seconds before CloseLoading. CloseLoading sets it to true, so
    /// later map changes close the loading screen at once.
    /// </summary>
    public bool isingame = false;

    /// <summary>
    /// Two quads share the minimap texture; the second one is moved to the "LittleMap" layer in
    /// setMinMap.
    /// </summary>
    private MmsMap mmsMap;
    private MmsMap mmsMapForLittleMap;
    /// <summary>
    /// Prefab cloned for every background tile and for both minimap quads.
    /// </summary>
    public MmsMap mMap;
    /// <summary>
    /// Set to 0 by CleanMap, 1 once processVDMOK starts getMap, and 2 when CloseLoading finishes.
    /// </summary>
    public int initflag = 0;
    public int mLogicWidth = 0;
    public int mLogicHeight = 0;
    /// <summary>
    /// Map size in pixels, from logic cells times cell size. It bounds the camera clamp in
    /// FixedUpdate and sets the tile grid size in getMap.
    /// </summary>
    public int mMapRealWidth = 0;
    public int mMapRealHeight = 0;
    /* 加载前的地图 */
    private int minMapWidth = 0;
    /// <summary>
    /// Together with minMapWidth, comes from DisplayMapData.mRealWidth/mRealHeight. It sizes the
    /// minimap quads and bounds the first camera clamp in getMap.
    /// </summary>
    private int minMapHeight = 0;
    /// <summary>
    /// One flag per background tile: 0 = not requested, 1 = request queued. It is rebuilt in getMap
    /// and set to null by CleanMap and DestroyTheEnd. While it is null, the try/catch in
    /// AddMapItemLoad turns the indexing failure into -1, so no load starts.
    /// </summary>
    private int[,] mBkMapList;
    public LeftTopController _LeftTopController;
    public Transform mMapItem; /* 大地图地板Item的父结点 */
    public Transform mmsMapItem; /* 小地图地板Item的父结点 */
    /// <summary>
    /// Prefab cloned by CreateMapConn under mMapItem, so CleanMap destroys these clones along with
    /// the tiles.
    /// </summary>
    public DisplayObjectConn mMapconn; /* 地图连接结点*/
    public LoginController _LoginController; /* 登录控制*/

    /// <summary>
    /// While true, FixedUpdate still updates objects but leaves the camera where it is.
    /// </summary>
    public bool mMapLodingEnterMap = false;
    public LittleMapCamera littleMapCamera; //小地图相机
    public int mLoadbarPer = 0;//loading进度条第一个阶段的进度
    /// <summary>
    /// Restarted at the start of each measuring window. Its GetTime result, in milliseconds, is
    /// compared against Time.realtimeSinceStartup.
    /// </summary>
    private TimeInterval mTimeInterval;
    private int realtime = 0;
    /// <summary>
    /// Counts consecutive measuring windows whose two clocks differed by more than 2000 ms.
    /// </summary>
    private int waigua = 0;
    private float gametime = 0;
    private float gamestarttime = 0;
    /// <summary>
    /// Time.time in milliseconds at the last object update. Used with mTarget.mNewUpdateGap to
    /// throttle FixedUpdate.
    /// </summary>
    private int lastFlashTime;
    /// <summary>
    /// Sums fixedDeltaTime so that a Ping is sent about once per second.
    /// </summary>
    private float waiguaTime = 0;
    private float cameraSize;
    /// <summary>
    /// Current view centre in map pixels (y grows downward). Written by FixedUpdate and getMap,
    /// read by isInMap.
    /// </summary>
    private static int camX = 0;
    private static int camY = 0;
    private static int camYForLittleMap = 0;
    /// <summary>
    /// Half of the visible area in pixels: DisplayMap.mWidth/mHeight times the orthographic size.
    /// </summary>
    static int screenHalfW = 0;
    static int screenHalfH = 0;
    static int screenHalfHForLittleMap = 0;
    /// <summary>
    /// Filled by SetFunctionLevel; the keys are feature names and the values are the levels sent
    /// in.
    /// </summary>
    public static Dictionary<string, int> FunctionLevel = new Dictionary<string, int>(); //功能开启等级

    /// <summary>
    /// Targets already picked by ChangeRangeTarget since the target type last changed, keyed by
    /// mParam. Repeated calls skip these, which cycles the selection through nearby targets.
    /// </summary>
    private Dictionary<uint, DisplayObjectPlayer> mRangeMapPlayerList = new Dictionary<uint, DisplayObjectPlayer>();
    /// <summary>
    /// Object types ChangeRangeTarget accepts. Slot 0 holds the requested type; slot 1 holds 504
    /// when the request is 502 and -1 otherwise.
    /// </summary>
    private int[] mRangeType = new int[] { -1, -1};
    /// <summary>
    /// CheckImpl matches map IDs by substring, so any mMap_ID containing one of these entries shows
    /// the leave button.
    /// </summary>
    private string[] mapNeedLeaveButton = new string[] {
            "bosstz",
            "smsd",
            "jyfb",
            "cb",
            "mount",
            "xz",
            "vip",
            "wgfd",
            "ryzt",
            "yls",
            "hghy",
            "hdzc",
            "fb",
            "ssd",
            "wq",
            "zd4c",
            "bsmz",
            "shenmiandian",
            "paodian",
            "ttt",
            "msd",
            "fyzd",

    };
    /// <summary>
    /// Same substring rule as mapNeedLeaveButton; a match makes getMap turn on HookController
    /// navigation.
    /// </summary>
    private string[] mapNeedNavigate = new string[] { "cb", "mount", "xz", "ryzt", "fb", "wq" };

    /// <summary>
    /// When true, the next FixedUpdate starts a new clock-comparison window and resets both elapsed
    /// counters.
    /// </summary>
    private bool checkflag = true;

    /// <summary>
    /// Monster points per map name; each Vector2 comes from an "x,y" string in the JSON.
    /// </summary>
    private Dictionary<string, List<Vector2>> mapFindMonsterDic = new Dictionary<string, List<Vector2>>(); //地图内会遍地走的怪物
    /// <summary>
    /// Remote copy of the JSON loaded in LoadMapFindMonsterJson. Its entries replace the bundled
    /// ones that share a map key.
    /// </summary>
    private string mapFindMonsterJsoUrl = "http://" + config.defaultIP + "/asset/map.txt";

    #endregion

    #region init

    /// <summary>
    /// Must run before message 32770 arrives, because it registers the handler that builds the map
    /// and sets the asset paths that tile loads use.
    /// </summary>
    private void Awake()
    {
        // Default folder, kept when the reported support type matches none of the cases below.
        string t = "rgb16/";
        GUIInfo.Support st = GUIInfo.Support.RGB16;
        GUIInfo p = new GUIInfo();
        // The value assigned above is replaced by the device query, so only getSupportType decides
        // the folder.
        st = p.getSupportType();


        switch (st)
        {
            case GUIInfo.Support.RGB16:
                t = "rgb16/";
                break;
            case GUIInfo.Support.ATC:
                t = "atc/";
                break;
            case GUIInfo.Support.ETC2:
                t= "etc2/";
                break;
            case GUIInfo.Support.PVRTC:
                t = "pvrtc/";
                break;
            case GUIInfo.Support.DXT:
                t = "dxt/";
                break;
            case GUIInfo.Support.ASTC:
                t = "astc/";
                break;
        }
       Global.AFDebug(t);
        config.APP_Path = Application.persistentDataPath;
	    config.ASSERT_PATH = Application.streamingAssetsPath+"/android/";
		config.ICON_PATH = Application.streamingAssetsPath;
		Global.APP_Path = config.APP_Path;
		Global.AF_PATH = config.AF_PATH;
		Global.ASSERT_PATH = config.ASSERT_PATH;
		Global.INTER_ASSET_PATH = config.INTER_ASSET_PATH;
		
		StaticData.ASSET_PATH = Global.ASSERT_PATH;
		StaticData.LOAD_AF_PATH = config.AF_PATH;
        // Adds the texture-format folder, e.g. "astc/", so bundles load from the folder that
        // matches the device.
        StaticData.LOAD_AF_PATH += t;
		StaticData.SavePath = Global.APP_Path;
        Global.TextureFormatMode = config.TextureFormatMode;
        Global.serverkey = config.serverkey;//粘包为的服务器端传来的key
        Global.platAsset = config.PlatAsset;
		Application.targetFrameRate= 60;
		
		// Started here so that GetTime has a base even before FixedUpdate opens its first window.
		mTimeInterval = new TimeInterval();
        mTimeInterval.StartTime();

        MsgDispatch.AddListener(32770, processVDMOK);
    }

    private void Start()
    {
        LoadMapFindMonsterJson();
    }

    /// <summary>
    /// Returns null when the map name has no entry, and before any JSON has loaded; callers must
    /// check for it.
    /// </summary>
    public List<Vector2> GetMapMonsterList(string mapName)
    {
        List<Vector2> list = null;
        mapFindMonsterDic.TryGetValue(mapName, out list);
        return list;
    }

    #endregion

    #region 功能函数

    /* 通知创建地图参数 */
    void processVDMOK(object param)
    {
        // DisplayMap's static state is initialised before this component's sizes. getMap then
        // reads both, and it is started by name so StopAllCoroutines in CleanMap or DestroyTheEnd
        // cancels its endless loop.
        DisplayMap.TheInit((DisplayMapData)param);
        this.TheInit((DisplayMapData)param);

        this.StartCoroutine("getMap");
        /* 状态为地图创建完成 */
        this.initflag = 1;
    }

    private void TheInit(DisplayMapData data)
    {
        // Example: 30 by 20 logic cells give mMapRealWidth 30*48 = 1440 and mMapRealHeight 20*32 =
        // 640 pixels.
        DisplayMap.mLogicWidth = this.mLogicWidth = data.mLogicWidth;
        DisplayMap.mLogicHeight = this.mLogicHeight = data.mLogicHeight;
        this.minMapWidth = data.mRealWidth;
        this.minMapHeight = data.mRealHeight;
        // The tile size comes from the map data and replaces the 512 default of mapMax.
        this.mapMax = data.mMapMax;
        this.mMapRealWidth = this.mLogicWidth * mCellWidth;
        this.mMapRealHeight = this.mLogicHeight * mCellHeight;
    }

    public void DestroyTheEnd()
    {
        // Stops the tile loop. Clearing the map name makes any tile that arrives later fail the
        // name check in setMapItem, so it is dropped.
        this.StopAllCoroutines();
        DisplayMap.mMapName = string.Empty;
        this.mLoadText = null;
        this.mBkMapList = null;
    }

    #endregion

    #region 行为函数

    /* 创建地图链接点 */
    public void CreateMapConn(string desname, int x, int y)
    {
        // The clone is parented under mMapItem, so the next CleanMap removes it together with the
        // tiles.
        DisplayObjectConn display = Instantiate(this.mMapconn) as DisplayObjectConn;
        display.transform.parent = this.mMapItem;
        display.SetMapConnData(desname, x, y);
    }

    /* 清除现有地图信息*/
    public void CleanMap()
    {
        // Order matters: getMap is stopped before the loader queues are cleared, so it cannot
        // queue new tiles afterwards. Clearing the map name makes tiles already in flight fail the
        // check in setMapItem.
        this.initflag = 0;
        //地图切换的时候这个时候关闭所有loader线程,在地图创建好以后重新打开
        this.StopAllCoroutines();
        this.clearLoad();
        DisplayMap.mMapName = string.Empty;
        List<GameObject> objes = new List<GameObject>();
        // Children are first collected into a list and destroyed afterwards, so the transform's
        // child list is not changed while it is being enumerated. The minimap quads sit under
        // mmsMapItem; they survive and setMinMap reuses them.
        foreach(Transform t in mMapItem.transform)
        {
            objes.Add(t.gameObject);
        }

        for (var i = 0; i < objes.Count; i++)
        {
            Destroy(objes[i]);
            objes[i] = null;
        }
        objes.Clear();
        objes = null;

        this.mBkMapList = null;
    }

    void FixedUpdate()
    {
        // Nothing runs until the middle layer and the controlled character both exist.
        if (DisplayMap.mLayerMid == null || DisplayMap.mTarget == null)
        {
            return;
        }

        #region 网络计时

        if (checkflag)
        {
            // A new window records both clocks' starting points; realtime and gametime count from
            // zero again.
            gamestarttime = Time.realtimeSinceStartup;
            mTimeInterval.StartTime();
            gametime = 0;
            realtime = 0;
            checkflag = false;
        }
        else
        {
            // gametime is in seconds from Unity's real-time clock and realtime is in milliseconds
            // from TimeInterval; the two are compared below.
            gametime = Time.realtimeSinceStartup - gamestarttime;
            realtime = mTimeInterval.GetTime();
        }

        waiguaTime += Time.fixedDeltaTime;

        if (waiguaTime > 1)
        {
            // Sent once more than one second of fixed steps has built up; the counter then
            // restarts from zero.
            Global.mInterClient.Ping(null, null);
            waiguaTime = 0;
        }

        // The check runs only after a window reaches 10000 ms on the TimeInterval clock, and
        // checkflag then opens a new window. Example: realtime 13000 ms against gametime 10.5 s
        // gives a 2500 ms gap. That increments the counter; a second such window in a row sends
        // LoginExitGame and turns off auto-login. One window within 2000 ms resets the counter.
        if (realtime >= 10000)
        {
            if (Math.Abs(realtime - (gametime * 1000)) > 2000)
            {
                waigua++;
                if (waigua > 1)
                {
                    MsgDispatch.SendMsg((int) NGUIMsgConstant.LoginExitGame, false, false);
                    DisplayMap.mIsAutoLogin = false;
                    waigua = 0;
                }
            }
            else
            {
                waigua = 0;
            }
            checkflag = true;
        }

        #endregion

        DisplayObjectPlayer target = null;
        //取帧标
        int pt = (int)(Time.time * 1000);

        //允许AI和显示刷新的最小间隔
        if (pt - lastFlashTime < DisplayMap.mTarget.mNewUpdateGap)
        {
            return;
        }
        else
        {
            lastFlashTime = pt;
        }
        #region 刷新对象队列
        // Walks the middle layer's list from last to first. Every object except type 503 is cast
        // to DisplayObjectPlayer, updated, and rendered only when ObjUpdate returns true and
        // isInMap accepts its position. isInMap still uses last step's camera, because the camera
        // is moved only after this loop.
        List<DisplayPixesObject> ter = DisplayMap.mLayerMid.mObjs;
        // Recounted on each pass; only on-screen type 501 objects add to it.
        DisplayMap.mSceneCharactersNum = 0;
        for (int i = ter.Count - 1; i >= 0; i--)
        {
            int objectType = ter[i].mObjectType;
            if (objectType == 501)
            {
                target = (DisplayObjectPlayer)ter[i];
                if (target.ObjUpdate(pt))
                {
                    if (isInMap(target.mPixelPositionX, target.mPixelPositionY))
                    {
                        DisplayMap.mSceneCharactersNum++;
                        target.render();
                    }
                }
                continue;
            }
            else if(objectType == 502)
            {
                target = (DisplayObjectPlayer)ter[i];
                if (target.ObjUpdate(pt))
                {
                    if (isInMap(target.mPixelPositionX, target.mPixelPositionY))
                    {
                        target.render();
                    }
                }
                continue;
            }
            else if (objectType == 509)
            {
                target = (DisplayObjectPlayer)ter[i];
                if (target.ObjUpdate(pt))
                {
                    if (isInMap(target.mPixelPositionX, target.mPixelPositionY))
                    {
                        target.render();
                    }
                }
                continue;
            }
            else if (objectType != 503)
            {
                /* 掉落物品不刷新 */
                target = (DisplayObjectPlayer)ter[i];
                if (target.ObjUpdate(pt))
                {
                    if (isInMap(target.mPixelPositionX, target.mPixelPositionY))
                    {
                        target.render();
                    }
                }
            }
        }
        #endregion

        if (mMapLodingEnterMap == false)
        {
            /* 地图坐标 */

            camX = DisplayMap.mTarget.mPixelPositionX + 24;
            // 背景相对于人物的偏移
            camY = DisplayMap.mTarget.mPixelPositionY - DisplayGround.mCellHeight / 2 - 8;
            // The minimap's vertical centre starts from the same unclamped y and is clamped
            // against its own half height.
            camYForLittleMap = camY;

            // Half extents are recomputed every step, so a change of orthographic size takes
            // effect at once.
            cameraSize = Camera.main.orthographicSize;
            screenHalfW = (int)(DisplayMap.mWidth * cameraSize);
            screenHalfH = (int)(DisplayMap.mHeight * cameraSize);
            screenHalfHForLittleMap = (int)(DisplayMap.mHeightForLittleMap * cameraSize);

            // Clamp example: map 1440 wide with screenHalfW 480 keeps camX between 480 and 960. A
            // character at x 100 gives 480, one at 1300 gives 960, and a map 800 wide (less than
            // 960) centres at 400.
            if (camX < screenHalfW)
            {
                camX = screenHalfW;
            }
            if (camY < screenHalfH)
            {
                camY = screenHalfH;
            }
            if (camYForLittleMap < screenHalfHForLittleMap)
            {
                camYForLittleMap = screenHalfHForLittleMap;
            }

            if (mMapRealWidth < screenHalfW * 2)
            {
                camX = mMapRealWidth / 2;
            }
            else if (camX > mMapRealWidth - screenHalfW)
            {
                camX = mMapRealWidth - screenHalfW;
            }

            if (mMapRealHeight < screenHalfH * 2)
            {
                camY = mMapRealHeight / 2;
            }
            else if (camY > mMapRealHeight - screenHalfH)
            {
                camY = mMapRealHeight - screenHalfH;
            }

            if (mMapRealHeight < screenHalfHForLittleMap * 2)
            {
                camYForLittleMap = mMapRealHeight / 2;
            }
            else if (camYForLittleMap > mMapRealHeight - screenHalfHForLittleMap)
            {
                camYForLittleMap = mMapRealHeight - screenHalfHForLittleMap;
            }

            // Map pixel y grows downward, so it is negated here, the same way setMapItem places
            // tiles at -j * mapMax.
            this.transform.localPosition = new Vector3(camX, -camY, this.transform.localPosition.z);

            if (DisplayMap.mTarget != null && littleMapCamera != null)
            {
                // The minimap camera shares x with the main view but uses its own clamped y, then
                // refreshes itself.
                littleMapCamera.transform.localPosition = new Vector3(camX, -camYForLittleMap, littleMapCamera.transform.localPosition.z);
                littleMapCamera.UpdateLittleMapCamera();
            }
        }
    }

    #endregion

    #region 内部函数

    public void ChangeRangeTarget(int type)
    {
        // Contains checks both slots, so a request of 504 after 502 keeps the current history. Any
        // type not already accepted replaces the set and forgets which targets were picked before.
        if (!mRangeType.Contains(type))
        {
            mRangeType[0] = type;
            if (type == 502)
            {
                mRangeType[1] = 504;//对野外角色权重更高
            }
            else
            {
                mRangeType[1] = -1;
            }
            mRangeMapPlayerList.Clear();
        }

        if (DisplayMap.mLayerMid == null || DisplayMap.mTarget == null)
        {
            return;
        }
        DisplayObjectPlayer target;
        List<DisplayPixesObject> ter = DisplayMap.mLayerMid.mObjs; // 对应LayerMid，根据屏幕对象移动刷新显示对象队列
        List<DisplayObjectPlayer> newTargets = new List<DisplayObjectPlayer>();
        // Snapshot of the targets picked earlier. Those still in range are zeroed in the loop, and
        // whatever stays non-zero is removed from the history below, so 0 serves as the "still
        // valid" marker.
        uint[] keys = mRangeMapPlayerList.Keys.ToArray();

        DisplayObjectPlayer newTarget = null;
        DisplayMap.mSceneCharactersNum = 0;
        // Candidates must have an accepted type, must not be the player's own slave, must pass
        // CheckAttackModle, and must lie within 10 by 10 cells (480 by 320 pixels) of the player.
        // The player-relative position uses the same +24/-24 offset as the camera.
        for (int i = ter.Count - 1; i >= 0; i--)
        {
            if (! mRangeType.Contains(ter[i].mObjectType))
            {
                continue;
            }
            if (ter[i].mIsMainSlave) //若是自己的从宠则跳过
            {
                continue;
            }

            target = (DisplayObjectPlayer)ter[i];
			if (!CheckAttackModle(target)) {//如果是切换到和平模式则直接跳过
				continue;
			}
            if (CheckPlayerMap(10, 10, target.mPixelPositionX + 24, target.mPixelPositionY - 16 - 8))
            {
                // A type 502 object is skipped when its ghost is marked special, or when
                // IsSameTeam finds it in the player's team.
                if (target.mObjectType == 502 && null != Global.mInterClient && 
                    null != Global.mInterClient.mMap && Global.mInterClient.mMap.mGhosts.ContainsKey(target.mParam.ToString()))
                {
                    InterGhost g = Global.mInterClient.mMap.mGhosts[target.mParam.ToString()];
                    if (g.mSpecialMonster || IsSameTeam(target))
                        continue;
                }

                // Objects in state 7 are never candidates. Every in-range candidate overwrites
                // newTarget, so after the loop it holds the last one checked, which is the lowest
                // list index. Only candidates not picked before go into newTargets.
                if(target.mState!=7)
                {
					int index = Array.IndexOf(keys, target.mParam);
					if (index != -1)
					{
						keys[index] = 0;
					}
					else
					{
						newTargets.Add(target);
					}
					newTarget = target;
				}
			}
        }

        for (int i = 0; i < keys.Length; i++)
        {
            if (keys[i] != 0)
            {
                mRangeMapPlayerList.Remove(keys[i]);
            }
        }

        Vector2 tmp1 = Vector2.zero;
        Vector2 tmp2 = Vector2.zero;
        Vector2 self = new Vector2(DisplayMap.mTarget.mPixelPositionX, DisplayMap.mTarget.mPixelPositionY);
        // Picks the unpicked candidate nearest the player by straight-line pixel distance.
        // Example: with the player at (0,0), a candidate at (300,400) is 500 away and one at
        // (100,0) is 100 away, so the second is chosen.
        if (newTargets.Count > 0)
        {
            newTarget = newTargets[0];
            tmp1.x = newTargets[0].mPixelPositionX;
            tmp1.y = newTargets[0].mPixelPositionY;
            for (int i = newTargets.Count - 1; i > 0; i--)
            {
                tmp2.x = newTargets[i].mPixelPositionX;
                tmp2.y = newTargets[i].mPixelPositionY;
                if (Vector2.Distance(self, tmp2) < Vector2.Distance(self, tmp1))
                {
                    tmp1 = tmp2;
                    newTarget = newTargets[i];
                }
            }

            // The player-target update message is sent only when the accepted types include 501.
            if (mRangeType.Contains(501))
            {
                MsgDispatch.SendMsg((int)NGUIMsgConstant.MapPlayerUpdatePlayerTXY, newTarget.mParam);
            }

            DisplayMap.mTarget.AttackTarget = newTarget;
            DisplayMap.mLastFindTargetName = newTarget.mName;
            DisplayMap.mLastFindTargetID = newTarget.mParam;
            newTarget.ShowName_Hp = true;
            newTarget.SetHP(newTarget.mCurHp, newTarget.mMaxHp);

            // Recording the pick makes the next call choose a different candidate while this one
            // stays in range.
            if (!mRangeMapPlayerList.ContainsKey(newTarget.mParam))
            {
                mRangeMapPlayerList.Add(newTarget.mParam, newTarget);
            }
        }
        else if (newTarget != null)
        {
            if (mRangeType.Contains(501))
            {
                MsgDispatch.SendMsg((int)NGUIMsgConstant.MapPlayerUpdatePlayerTXY, newTarget.mParam);
            }

            DisplayMap.mTarget.AttackTarget = newTarget;
            DisplayMap.mLastFindTargetName = newTarget.mName;
            DisplayMap.mLastFindTargetID = newTarget.mParam;
            newTarget.ShowName_Hp = true;
            newTarget.SetHP(newTarget.mCurHp, newTarget.mMaxHp);

            mRangeMapPlayerList.Clear();
            if (!mRangeMapPlayerList.ContainsKey(newTarget.mParam))
            {
                mRangeMapPlayerList.Add(newTarget.mParam, newTarget);
            }
        }
        
        // Fires only when the current attack target is missing or has a type outside the accepted
        // set. A target kept from an earlier call with an accepted type suppresses the alert.
        if (DisplayMap.mTarget.AttackTarget == null || !mRangeType.Contains(DisplayMap.mTarget.AttackTarget.mObjectType))
        {
            if (mRangeType.Contains(501))
            {
                Global.Alert("当前没有可选人物");
            }
            else
            {
                Global.Alert("当前没有可选目标"); 
            }
            DisplayMap.mTarget.mTabEffect.PlayEffect();
        }
        newTargets.Clear();
        newTargets = null;
    }
	//检验是否是可攻击对象
	bool CheckAttackModle (DisplayObjectPlayer target) 
	{
		// An object with no ghost entry always returns false, so it can never be chosen.
		InterGhost ghost = null;
		lock (Global.mInterClient.mMap.mGhosts) { //为什么要锁这一层呢？因为搜索简单对象要搜索这个Map
			if (Global.mInterClient.mMap.mGhosts.ContainsKey(target.mParam.ToString())) {
				ghost = Global.mInterClient.mMap.mGhosts[target.mParam.ToString()];
			}			
		}
		if(ghost == null) return false;
		// ATTACK_NONE and ATTACK_ALL accept every ghost. The other modes reject only their listed
		// cases, and a mode outside these cases returns true.
		switch (Global.mInterClient.mMainCharacter.mAttackMode) {
			//和平模式
		case GameConst.ATTACK_NONE:
		case GameConst.ATTACK_ALL:
			break;
			//组队模式
		case GameConst.ATTACK_GROUP:		//只能攻击不组队的玩家 组队的还是不能攻击的
			// Rejects members of the player's group only when the player has a group ID above
			// zero.
			if (Global.mInterClient.mMainCharacter.mGroupID > 0 && ghost.mGroupID == Global.mInterClient.mMainCharacter.mGroupID) {
				return false;
			}
			break;
			//公会模式
		case GameConst.ATTACK_GUILD:		//只不能够攻击掌门 并且是公会相同的只能自由选择成员还是掌门攻击 如果只能公会模式则不能攻击
			// Rejects a ghost only when both sides have a non-empty, equal guild name and both
			// guild titles are above 101.
			if (ghost.mGuildName.Length >0 && ghost.mGuildTitle >101 && Global.mInterClient.mMainCharacter.mGuildTitle > 101 && 
				Global.mInterClient.mMainCharacter.mGuildName.Length >0 && 
				Global.mInterClient.mMainCharacter.mGuildName == ghost.mGuildName) {
				return false;
			}
			break;
			//善恶模式
		case GameConst.ATTACK_PK:
			// In this mode a ghost of type GameConst.MAP_PLAYER is rejected while its PK value is
			// below 200; every other ghost passes.
			if (target!=null && target.mObjectType == GameConst.MAP_PLAYER && ghost.mPKValue < 200) {		//只能攻击玩家 不能攻击怪物
				return false;
			}
			break;
		case GameConst.ATTACK_TEAM:		//只能攻击组队的玩家 
			// Rejects same-team ghosts only when the player's team ID is above zero and the
			// ghost's team name is not empty.
			if (Global.mInterClient.mMainCharacter.mTeamID >0 && ghost.mTeamID == Global.mInterClient.mMainCharacter.mTeamID && ghost.mTeamName.Length >0) {
				return false;
			}
			break;
		}
		return true;	
	}

	//检验是否是相同的队伍
	public static bool IsSameTeam(DisplayObjectPlayer target){
        // True only when a ghost entry exists, the player's team ID is above zero, and both team
        // IDs are equal.
        InterGhost ghost = null;
        lock (Global.mInterClient.mMap.mGhosts)
        {
            if (Global.mInterClient.mMap.mGhosts.ContainsKey(target.mParam.ToString()))
            {
                ghost = Global.mInterClient.mMap.mGhosts[target.mParam.ToString()];
            }
        }

		if(ghost == null) return false;
		if (Global.mInterClient.mMainCharacter.mTeamID <= 0) { //主人物是否组队
			return false;
		}
		if (ghost.mTeamID != Global.mInterClient.mMainCharacter.mTeamID) {	//是相同的队伍就是自己人 不能攻击
			return false;
		}
		return true;
	}
    public static bool isInMap(int x, int y)
    {
        // Strict test against the shared camera window. With camX 960 and screenHalfW 480, x must
        // lie strictly between 480 and 1440.
        if (Math.Abs(x - camX) < screenHalfW && Math.Abs(y - camY) < screenHalfH)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The ranges are in cells, not pixels. CheckPlayerMap(10, 10, ...) accepts an absolute dx
    /// below 480 and an absolute dy below 320 from the controlled character.
    /// </summary>
    public static bool CheckPlayerMap(int Range_x, int Range_y, int Player_x, int Player_y)
    {
        int pX = DisplayMap.mTarget.mPixelPositionX;
        int pY = DisplayMap.mTarget.mPixelPositionY;

        if (Math.Abs(Player_x - pX) < Range_x * mCellWidth && Math.Abs(Player_y - pY) < Range_y * mCellHeight)
        {
            return true;
        }

        return false;
    }

    #endregion

    #region 地图创建

    public void setMinMap()
    {


        // When the texture cannot be loaded, the quads keep whatever texture they showed before.
        Texture retVal = Global.TextAssetToTexture("mm/" + DisplayMap.mMapName);

        if (retVal != null)
        {
            // Both quads are created on the first successful call and reused on later map changes,
            // because CleanMap only destroys children of mMapItem.
            if (mmsMap == null)
            {
                mmsMap = Instantiate(mMap) as MmsMap;
                mmsMap.transform.parent = mmsMapItem;
                mmsMapForLittleMap = Instantiate(mMap) as MmsMap;
                mmsMapForLittleMap.transform.parent = mmsMapItem;
            }

            Texture t = retVal;
            // The quad centre sits at half the map size, with y negated, so the stretched texture
            // covers the map from the origin. z is 100, while tiles use -0.1.
            Vector3 pos = new Vector3(minMapWidth / 2, -minMapHeight / 2, 100);
            Vector3 scale = new Vector3(minMapWidth, minMapHeight, 1);

            mmsMap.SetTexture(t);
            mmsMap.transform.localPosition = pos;
            mmsMap.transform.localScale = scale;

            mmsMapForLittleMap.SetTexture(t);
            mmsMapForLittleMap.transform.localPosition = pos;
            mmsMapForLittleMap.transform.localScale = scale;
            mmsMapForLittleMap.gameObject.layer = LayerMask.NameToLayer("LittleMap");

        }


    }

    /// <summary>
    /// Loader callback for one tile. It does nothing when the load returned nothing, or when the
    /// map name has changed since the request.
    /// </summary>
    public void setMapItem(object retVal, object param)
    {
        MapItemInfo info = (MapItemInfo)param;

        if (retVal != null && DisplayMap.mMapName == info.mapName)
        {
            MmsMap item = Instantiate(mMap) as MmsMap;
            item.transform.parent = mMapItem;

            Texture t = retVal as Texture;
            // Clamp wrapping stops bilinear sampling from taking colours from the opposite edge of
            // the tile.
            t.wrapMode = TextureWrapMode.Clamp;
            t.filterMode = FilterMode.Bilinear;
            item.SetTexture(t);
            // Example: with mapMax 512 and a tile at i=2, j=1 that is 512 wide and 300 high, the
            // centre is x = 1024+256 = 1280 and y = -512-150 = -662.
            item.transform.localPosition = new Vector3(info.i * mapMax + t.width / 2, -info.j * mapMax - t.height / 2, -0.1f);
            item.transform.localScale = new Vector3(t.width, t.height, 1);
        }
    }
    private void clearLoad()
    {
        // Drops all queued requests in these four loader queues, plus managed loads, so tiles for
        // the previous map do not keep loading.
        Loader.Instance.ClearQueue((int)WWWEnum.WWW_CACHE);
        Loader.Instance.ClearQueue((int)WWWEnum.WWWL_IMAGE);
        Loader.Instance.ClearQueue((int)WWWEnum.WWWL_ASSET);
        Loader.Instance.ClearQueue((int) WWWEnum.WWWL_TEXT);
        Loader.Instance.ClearAllManaged(false);
    }

    private IEnumerator getMap()
    {
        FunPreNotice.Refresh();

        if (null != Global.mInterClient && null != Global.mInterClient.mMap)
        {
            // The minimap label shows the client map name whenever the client and its map exist.
            _LeftTopController._UIMsgReceive.littleMap.Label_MapName.text = Global.mInterClient.mMap.mName;
        }

        if (CheckNeedLeaveButton())
        {
            _LeftTopController._UIMsgReceive.littleMap.mLeaveButton.SetActive(true);
        }
        else
        {
            _LeftTopController._UIMsgReceive.littleMap.mLeaveButton.SetActive(false);
        }

        if (CheckNeedNavigate())
        {
            HookController.fubenNavigate.NeedNavigate();
        }
        else
        {
            HookController.fubenNavigate.NoNavigate();
        }

        /* 小地图 */
        setMinMap();

        /* 地图坐标 */
        camX = DisplayMap.mFocusX;
        camY = DisplayMap.mFocusY;

        cameraSize = Camera.main.orthographicSize;
        screenHalfW = (int)(DisplayMap.mWidth * cameraSize);
        screenHalfH = (int)(DisplayMap.mHeight * cameraSize);

        if (camX < screenHalfW) { camX = screenHalfW; }
        if (camY < screenHalfH) { camY = screenHalfH; }
        if (camX > minMapWidth - screenHalfW) { camX = minMapWidth - screenHalfW; }
        if (camY > minMapHeight - screenHalfH) { camY = minMapHeight - screenHalfH; }
        if(this.transform != null)
            this.transform.localPosition = new Vector3(camX, -camY, this.transform.localPosition.z);

        // Tile counts use the rounding described at mMapRealeseCount.
        int maxWidth = (mMapRealWidth + (mapMax - DisplayGround.mMapRealeseCount) - 1) /
                       mapMax;
        int maxHeight = (mMapRealHeight + (mapMax - DisplayGround.mMapRealeseCount) - 1) /
                        mapMax;

        // Tile radius around the centre tile. Example: if DisplayMap.mWidth is below mapMax, the
        // integer division gives 0 and rx becomes 1, i.e. a 3-tile-wide block.
        int rx = DisplayMap.mWidth / mapMax + DisplayGround.mMapOverCount - 1; //半宽
        int ry = DisplayMap.mHeight / mapMax + DisplayGround.mMapOverCount - 1; //半高

        // A new zeroed grid marks every tile as unrequested.
        mBkMapList = new int[maxWidth, maxHeight];
        mBkMapList.Initialize();

        // The tile under the focus point is requested at once, before the first half-second wait.
        int cx = DisplayMap.mFocusX / mapMax;
        int cy = DisplayMap.mFocusY / mapMax;
        this.AddMapItemLoad(maxWidth, maxHeight, cx, cy);

        float waittime = 0;
        if (!isingame)
            waittime = 2;

        // Invoked by name after 2 seconds on first entry, or at once once isingame is true.
        Invoke("CloseLoading", waittime);

        var waitTime = 0.5f;

        // Runs until StopAllCoroutines. It re-centres on the character's current tile every 0.5 s.
        // Each ring size r covers the whole square out to r, limited to rx and ry, so near tiles
        // are asked for first and tiles already requested are skipped by their flag. Example: rx =
        // ry = 1 around tile (3,2) requests i 2..4 and j 1..3, 9 tiles.
        while (true)
        {
            yield return new WaitForSeconds(waitTime);

            if (DisplayMap.mTarget != null)
            {
                cx = DisplayMap.mTarget.mPixelPositionX / mapMax;
                cy = DisplayMap.mTarget.mPixelPositionY / mapMax;
            }
            for (int r = 1; r <= Mathf.Max(rx, ry); r++)
            {
                for (int i = cx - r; i <= cx + r; i++)
                {
                    for (int j = cy - r; j <= cy + r; j++)
                    {
                        if (i > cx + rx || i < cx - rx)
                        {
                            continue;
                        }
                        if (j > cy + ry || j < cy - ry)
                        {
                            continue;
                        }
                        this.AddMapItemLoad(maxWidth, maxHeight, i, j);
                    }
                }
            }
        }
    }

    private void AddMapItemLoad(int maxWidth, int maxHeight, int i, int j)
    {
        // Tiles outside the grid, such as negative indices near map edges, are ignored.
        if (i >= 0 && i < maxWidth && j >= 0 && j < maxHeight)
        {
            int bkMapItem = -1;

            try
            {
                bkMapItem = this.mBkMapList[i, j];
            }
            catch
            {
                bkMapItem = -1;
            }

            if (bkMapItem == 0)
            {
                string path;
                bool needSave = false;
                string hostRes = Global.serverRes;
				// This map name loads its tiles from the local asset path and does not save them.
				// Every other map loads from the server resource host with saving on.
				if(DisplayMap.mMapName =="xhc")
					path = Global.ASSERT_PATH + "af/map/" + DisplayMap.mMapName + "/" + this.GetMapXYUrl(i, j);
				else {

                    path = hostRes + Global.INTER_ASSET_PATH + "af/map/" + DisplayMap.mMapName + "/" + GetMapXYUrl(i, j);
					needSave = true;
				}
                // The flag is set before the load starts, so the same tile is never queued twice.
                // A tile whose callback never arrives stays flagged and is not requested again for
                // this map.
                this.mBkMapList[i, j] = 1;

                var item = new MapItemInfo();

                item.i = i;
                item.j = j;
                item.mapName = DisplayMap.mMapName;
                // The tile travels as text in the asset queue with decoding on. Param carries the
                // tile indices and map name that setMapItem needs.
                LoadInfo info = new LoadInfo(path,WWWEnum.WWWL_TEXT, (int)WWWEnum.WWWL_ASSET);
                info.Callback = new LoadCallback(this.setMapItem);
                info.IsSaveFile = needSave;
                info.NeedDecode = true;
                info.Param = item;
                Loader.Instance.Load(info);
            }
        }

    }

	private string GetMapXYUrl(int i, int j) {
		// Row index comes before column. Example: map "m", i=3, j=5 gives "m_5_3.af".
		return DisplayMap.mMapName + "_" + j + "_" + i + ".af";
	}

    /// <summary>
    /// Per-request context passed to setMapItem so it can place the tile and reject it after a map
    /// change.
    /// </summary>
    private struct MapItemInfo
    {
        public int i;
        public int j;
        public string mapName;
    }
    /// <summary>
    /// Default tile size in pixels; TheInit replaces it from the map data before getMap uses it.
    /// </summary>
    private int mapMax = 512; /* 地图文件按此切分 */
    /* 处理加载完成业务 */
    public void CloseLoading()
    {
        // Unloads unused assets and forces collection of every GC generation once the new map is
        // up.
        Resources.UnloadUnusedAssets();
        System.GC.Collect(0, GCCollectionMode.Forced);
        System.GC.Collect(1, GCCollectionMode.Forced);
        System.GC.Collect(2, GCCollectionMode.Forced);

        // Without a client there is nothing to enter, so the game exits and initflag stays
        // unchanged.
        if (null == Global.mInterClient)
        {
            MsgDispatch.SendMsg((int)NGUIMsgConstant.LoginExitGame, false, false);
            return;
        }
        
        // After a map change, only MapOpenGroud is sent; the login and UI setup below runs only
        // for the first entry.
        if (DisplayMap.ChangeMapLoading)
        {
            DisplayMap.ChangeMapLoading = false;
            MsgDispatch.SendMsg((int) NGUIMsgConstant.MapOpenGroud,null);
        }
        else
        {
            if (Global.uiMsgReceive == null)
                Global.uiMsgReceive = (UIMsgReceive)GameObject.Find("UI").GetComponent(typeof(UIMsgReceive));

            Global.uiMsgReceive.CloseAllLoginPanel();
            if(AFUIManager.GetInstance() != null)
                AFUIManager.GetInstance().Close("loading");

            MsgDispatch.SendMsg(32923, null, true);
            MsgDispatch.SendMsg(32820, true);

            GamePanelController.couldShow = true;
            //发消息关闭人物选择界面
            MsgDispatch.SendMsg((int)NGUIMsgConstant.SelectCloseChar);

            if (Global.mInterClient.mMap != null)
            {
                // On the first in-game entry to a map whose file contains "xhc", the minimap, chat
                // and game panel are hidden, the main panel is made almost transparent, and the
                // tips window opens. The flag is cleared so this happens once; later entries
                // restore all three and full alpha.
                if (DisplayMap.mIsFirstInGame && Global.mInterClient.mMap.mMapFile.Contains("xhc"))
                {
                    if (Global.uiMsgReceive.littleMap.gameObject.activeSelf)
                        Global.uiMsgReceive.littleMap.gameObject.SetActive(false);
                    if (Global.uiMsgReceive._ChatMessage.gameObject.activeSelf)
                        Global.uiMsgReceive._ChatMessage.gameObject.SetActive(false);
                    if (Global.uiMsgReceive._GamePanelController.gameObject.activeSelf)
                        Global.uiMsgReceive._GamePanelController.gameObject.SetActive(false);
					
                    Global.uiMsgReceive.mMainPanel.alpha = 0.001f;

                    AFUIManager.GetInstance().Open("newplayertips");
					
                    DisplayMap.mIsFirstInGame = false;
                }
                else
                {
                    if (!Global.uiMsgReceive.littleMap.gameObject.activeSelf)
                        Global.uiMsgReceive.littleMap.gameObject.SetActive(true);
                    if (!Global.uiMsgReceive._ChatMessage.gameObject.activeSelf)
                        Global.uiMsgReceive._ChatMessage.gameObject.SetActive(true);
                    if (!Global.uiMsgReceive._GamePanelController.gameObject.activeSelf)
                        Global.uiMsgReceive._GamePanelController.gameObject.SetActive(true);
                    Global.uiMsgReceive.mMainPanel.alpha = 1f;
                }
            }
            UIMsgReceive.startChange = true;
            this.isingame = true;
            if (HDTSController.Instance != null) HDTSController.Instance.InitStart();
            MsgDispatch.SendMsg((int)NGUIMsgConstant.MapPlayerPlayerUpdateAll, true);
        }
        // Reached in both branches, so initflag becomes 2 after every successful close.
        this.initflag = 2;
    }
    #endregion

    public static void SetFunctionLevel(string key,int value)
    {
        // Maps the numeric strings "0" to "12" onto feature-name keys, inserting or overwriting
        // the value. For example, ("3", 20) sets FunctionLevel["公会"] to 20. Any other key is
        // ignored.
        switch (key)
        {
            case "0":
                if (FunctionLevel.ContainsKey("技能"))
                {
                    FunctionLevel["技能"] = value;
                }
                else
                {
                    FunctionLevel.Add("技能", value);
                }
                break;
            case "1":
                if (FunctionLevel.ContainsKey("炼器"))
                {
                    FunctionLevel["炼器"] = value;
                }
                else
                {
                    FunctionLevel.Add("炼器", value);
                }
                break;
            case "2":
                if (FunctionLevel.ContainsKey("锻造"))
                {
                    FunctionLevel["锻造"] = value;
                }
                else
                {
                    FunctionLevel.Add("锻造", value);
                }
                break;
            case "3":
                if (FunctionLevel.ContainsKey("公会"))
                {
                    FunctionLevel["公会"] = value;
                }
                else
                {
                    FunctionLevel.Add("公会", value);
                }
                break;
            case "4":
                if (FunctionLevel.ContainsKey("好友"))
                {
                    FunctionLevel["好友"] = value;
                }
                else
                {
                    FunctionLevel.Add("好友", value);
                }
                break;
            case "5":
                if (FunctionLevel.ContainsKey("翅膀"))
                {
                    FunctionLevel["翅膀"] = value;
                }
                else
                {
                    FunctionLevel.Add("翅膀", value);
                }
                break;
            case "6":
                if (FunctionLevel.ContainsKey("勋章"))
                {
                    FunctionLevel["勋章"] = value;
                }
                else
                {
                    FunctionLevel.Add("勋章", value);
                }
                break;
            case "7":
                if (FunctionLevel.ContainsKey("排行"))
                {
                    FunctionLevel["排行"] = value;
                }
                else
                {
                    FunctionLevel.Add("排行", value);
                }
                break;
            case "8":
                if (FunctionLevel.ContainsKey("坐骑"))
                {
                    FunctionLevel["坐骑"] = value;
                }
                else
                {
                    FunctionLevel.Add("坐骑", value);
                }
                break;
            case "9":
                if (FunctionLevel.ContainsKey("元神"))
                {
                    FunctionLevel["元神"] = value;
                }
                else
                {
                    FunctionLevel.Add("元神", value);
                }
                break;
            case "10":
                if (FunctionLevel.ContainsKey("镶嵌"))
                {
                    FunctionLevel["镶嵌"] = value;
                }
                else
                {
                    FunctionLevel.Add("镶嵌", value);
                }
                break;
            case "11":
                if (FunctionLevel.ContainsKey("洗炼"))
                {
                    FunctionLevel["洗炼"] = value;
                }
                else
                {
                    FunctionLevel.Add("洗炼", value);
                }
                break;
            case "12":
                if (FunctionLevel.ContainsKey("邮件提示"))
                {
                    FunctionLevel["邮件提示"] = value;
                }
                else
                {
                    FunctionLevel.Add("邮件提示", value);
                }
                break;
        }
    }

    public bool CheckNeedLeaveButton()
    {
        return CheckImpl(this.mapNeedLeaveButton);
    }

    private bool CheckNeedNavigate()
    {
        return CheckImpl(this.mapNeedNavigate);
    }

    private bool CheckImpl(string[] maps)
    {
        // False whenever there is no client or no current map.
        if (null == Global.mInterClient || null == Global.mInterClient.mMap)
        {
            return false;
        }

        foreach (var map in maps)
        {
            // Substring match. An ID that contains "fb" anywhere matches that entry.
            if (Global.mInterClient.mMap.mMap_ID.Contains(map))
            {
                return true;
            }
        }
        return false;
    }

    private void LoadMapFindMonsterJson()
    {
        // The bundled copy is parsed at once so points are available before the remote text
        // arrives. The remote callback runs the same parser, and its entries replace bundled ones
        // for the same map.
        TextAsset ta = Resources.Load("MapMonsterPosition/mapmonsterposition") as TextAsset;
        this.LoadMapFindMonsterJsonDone(ta.ToString(), null);
        Global.netload.LoadText(mapFindMonsterJsoUrl, LoadMapFindMonsterJsonDone, null, false);
    }

    /// <summary>
    /// Expects a JSON object whose "key" array lists map names; each name is also a property
    /// holding an array of "x,y" strings. Null input is ignored.
    /// </summary>
    private void LoadMapFindMonsterJsonDone(object retVal, object param)
    {
        try
        {
            if (null == retVal)
            {
                return;
            }
            var jd = LitJson.JsonMapper.ToObject((string)retVal);
            if (null !=jd && LoginController.JsonDataContainsKey(jd, "key"))
            {
                var mapList = jd["key"];
                if (null != mapList && mapList.IsArray)
                {
                    for(int i = 0; i< mapList.Count; i++)
                    {
                        var key = mapList[i].ToString();
                        // An existing entry is removed before Add, because Dictionary.Add throws
                        // on a duplicate key and remote data can overlap the bundled data.
                        if (mapFindMonsterDic.ContainsKey(key))
                        {
                            mapFindMonsterDic.Remove(key);
                        }
                        var list = MakeMapPointList(jd[key]);
                        mapFindMonsterDic.Add(key, list);
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any parse error is logged together with the raw text. Maps already added before the
            // failure stay in the dictionary.
            Debug.LogError(e.Message + "\n" + retVal);
        }
    }

    private List<Vector2> MakeMapPointList(LitJson.JsonData jd)
    {
        List<Vector2> list = new List<Vector2>();
        for(int i =0; i< jd.Count; i++)
        {
            var str = (string)jd[i];
            // Each string is split on commas and its first two parts parsed as integers. Example:
            // "120,45" gives (120, 45). A malformed string throws, and LoadMapFindMonsterJsonDone
            // catches it.
            var strs = Global.SplitString(str, ',');
            Vector2 pos = new Vector2(int.Parse(strs[0]), int.Parse(strs[1]));
            list.Add(pos);
        }
        return list;
    }
}
