/*
 * Draws a map texture inside a fixed UI box, overlays markers for the player, NPCs, exits and a
 * walking route, and turns touches on the map into pathfinding targets. ShowMap picks the mini map
 * (state 0) or the world map (state 1) and loads its texture. For the mini map it also starts
 * GetVDMData, which parses that map's blocking grid. Markers sit under ItemPanel and route dots
 * under LinePanel, and both panels are scaled to the map widget, so children use 0..1 map
 * fractions with y negated. Route state lives in DisplayMap statics, so Start can redraw it when
 * the map reopens.
 */
using System;
using AFEngine;
using InterMsg;
using UnityEngine;
using InterSource;
using System.Collections;
using System.Collections.Generic;

public class DisplayObjectNpcMap : DisplayPixesObject
{
    //小地图大小
    public const int minmap_w = 665;
    public const int minmap_h = 594;
    //世界地图大小
    public const int world_w = 1062;
    public const int world_h = 594;

    /// <summary>
    /// Widget that shows the map; its width and height are also the scale of the item and line
    /// panels and the divisor for click positions.
    /// </summary>
    public UITexture mNpcMap = null;

    /// <summary>
    /// Player marker on the current map; LoadMiniMap sets it to null first and creates it only when
    /// the shown map is the one the player is on, so UpdataPlayerPoint does nothing otherwise.
    /// </summary>
    GameObject playerTrans;
    public GameObject mNameLabel;//生成玩家动态点的名字
    public GameObject mNpcPoint = null;//生成玩家动态点
    public GameObject mPlayerPoint = null;
    public GameObject mMapConnPoint = null;//生成传送点动态点
    /// <summary>
    /// Helper transform that is moved to the touch's world point so its local position can be read
    /// in the map's parent space.
    /// </summary>
    public Transform mGetClickLocPos = null;
    GameObject mNameLab;
    /// <summary>
    /// Collider that catches taps on the mini map; it is sized to the fitted texture and disabled
    /// for the world map.
    /// </summary>
    public BoxCollider mXunluBoxCol = null;
    public GameObject mEndPoint      = null;     //小地图终点图标
    public UILabel    mPosShow      = null;     //显示终点坐标
    Transform MyTransform;
    Transform ItemMyTransform;//物件父节点
    Transform LineTransform;//小地图线路父节点.

    /// <summary>
    /// Milliseconds accumulated since the last player marker refresh.
    /// </summary>
    int mUpdateTime = 0;
    /// <summary>
    /// Base marker size; each marker's scale divides it by the texture size and by 16.
    /// </summary>
    private float PointScale = 14;

    public bool mIsFirstLoad = true;
    /// <summary>
    /// Source of the blocking grid for the shown map, built in ShowMap and read by GetVDMData.
    /// </summary>
    private string mVDMPath = string.Empty;
    
	public Shader shader;

    /// <summary>
    /// Name of the shown map. It stays as it was when ShowMap is called with an empty name, and it
    /// is compared with the client's current map file to decide whether live data applies.
    /// </summary>
    private string mMapFileName = string.Empty;

    /// <summary>
    /// Blocking grid of the shown map. It is null until GetVDMData finishes and is reset to null on
    /// every ShowMap.
    /// </summary>
    DisplayMapData mVDM = null;

    public void SetTexture(Texture texture)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so this
        // skips work on a destroyed object.
        if (null == this)
        {
            return;
        }
        if (null == mNpcMap)
        {
            mNpcMap = GetComponent<UITexture>();
            mNpcMap.pivot = UIWidget.Pivot.TopLeft;
        }

        //设置材质
        if (null == mNpcMap.material)
        {
            // The first call builds a material from the configured shader; later calls only swap
            // the texture on the existing material.
            Material mtl = new Material(shader);
            mtl.mainTexture = texture;
            mNpcMap.material = mtl;
        }
        else
        {
            try
            {
                mNpcMap.mainTexture = texture;
            }
            catch (Exception exp)
            {
                Debug.Log(exp.Message);
            }
        }
    }

    /// <summary>
    /// Runs after the inspector fields are set. It builds the label that shows the target
    /// coordinates, locates the click helper and then restores any route saved from an earlier
    /// opening.
    /// </summary>
    void Start()
    {
        InitParams();
        // This copy of the name label becomes mPosShow, the coordinate text shown above the end
        // point.
        mNameLab = (GameObject)Instantiate(mNameLabel);
        if (null != mNameLab)
        {
            mNameLab.name = "PointLab";
            mNameLab.transform.parent = MyTransform.parent;
            mNameLab.transform.localPosition = new Vector3(0, 0, -6);
            mNameLab.transform.localScale = new Vector3(1, 1, 1);

            mPosShow = mNameLab.GetComponent<UILabel>();
            mPosShow.text = string.Empty;
            mPosShow.color = Color.white;
        }

        // The helper is a sibling of the map and is placed at z -6 under the same parent, so its
        // local position shares the map's coordinate space.
        mGetClickLocPos = MyTransform.parent.FindChild("GetClickLocPos");
        if (null != mGetClickLocPos)
        {

            mGetClickLocPos.parent = MyTransform.parent;
            mGetClickLocPos.localPosition = new Vector3(0, 0, -6);
            mGetClickLocPos.localScale = new Vector3(1, 1, 1);
        }

        //显示小地图找点线路
        ShowFindingLine();
    }
    /// <summary>
    /// 显示小地图 找点 线路
    /// </summary>
    private void ShowFindingLine() 
    {
        // Without a client map there is nothing to compare against, and the saved route cannot be
        // placed.
        if ( null == Global.mInterClient || null == Global.mInterClient.mMap )
            return;

        // The saved route and end point belong to the player's current map, so they are redrawn
        // only when that map is the one being shown.
        if (mMapFileName == Global.mInterClient.mMap.mMapFile)
        {
            //找点后线路
            if (DisplayMap.mNpcMapLinePosList.Count > 0)
            {
                mPosShow.text = DisplayMap.mNpcPosShowText;
                mPosShow.transform.localPosition = new Vector3(DisplayMap.mNpcEndPoint.x, DisplayMap.mNpcEndPoint.y + 30, mPosShow.transform.localPosition.z);
 
                // A new end marker is created here without checking mEndPoint, because Start runs
                // once per instance.
                mEndPoint = (GameObject)Instantiate(mPlayerPoint);
                mEndPoint.name = "endPoint";
                mEndPoint.transform.parent = MyTransform.parent;
                mEndPoint.transform.localPosition = DisplayMap.mNpcEndPoint;
                mEndPoint.transform.localScale = new Vector3(1, 1, 1);
            }

            for (int i = 0; i < DisplayMap.mNpcMapLinePosList.Count; i++)
            {
                Vector2 point = new Vector2(0, 0);
                // Converts a saved cell coordinate to a 0..1 fraction of the map; cells are 48 by
                // 32 pixels. For example, cell x 50 on a 100-cell-wide map gives 2400 / 4800 =
                // 0.5.
                point.x = (DisplayMap.mNpcMapLinePosList[i].x * 48f) / (DisplayMap.mLogicWidth * 48f);
                point.y = (DisplayMap.mNpcMapLinePosList[i].y * 32f) / (DisplayMap.mLogicHeight * 32f);

                GameObject tPoint = (GameObject)GameObject.Instantiate(mPlayerPoint);
                tPoint.transform.parent = LineTransform;
                // y is negated because the map is pivoted top-left and rows grow downward on
                // screen.
                tPoint.transform.localPosition = new Vector3(point.x, -point.y, -3);
                tPoint.transform.localScale = new Vector3(1 / 1064.0f, 0.0010521886f, 1);
            }
        }

    }
    /// <summary>
    /// 初始化控件
    /// </summary>
    private void InitParams()
    {
        // Safe to call repeatedly: each reference is looked up only while it is still unset, and
        // LoadMiniMap and LoadWorldMap call this again before using the transforms.
        if (null == mNpcMap)
        {
            mNpcMap = GetComponent<UITexture>();
            mNpcMap.pivot = UIWidget.Pivot.TopLeft;
        }
        if (null == MyTransform)
        {
            MyTransform = transform;
        }
        if (null == LineTransform)
        {
            // Route dots are parented to this sibling panel; Update, ShowLine and the click
            // handlers clear its children.
            LineTransform = MyTransform.parent.FindChild("LinePanel");
            LineTransform.parent = MyTransform.parent;
        }
    }
    void Update()
    {
        // Once the player stands still (state 0) and no route is saved, the coordinate text, end
        // marker and all route dots are cleared.
        if (null != DisplayMap.mTarget && DisplayMap.mTarget.mState == 0 && DisplayMap.mNpcMapLinePosList.Count == 0)
        {
            mPosShow.text = string.Empty;
            if (null != mEndPoint)
            {
                mEndPoint.SetActive(false);
            }
            if (LineTransform.childCount>0)
            {
                foreach (Transform child in LineTransform)
                {
                    Destroy (child.gameObject);
                }
            }
        }

        if (LineTransform.childCount > DisplayMap.mNpcMapLinePosList.Count)
        {
            // Unity's Destroy is deferred to the end of the frame, so childCount does not shrink
            // inside the loop. With 10 dots and 6 saved points, the loop removes children 0 to 3,
            // which are the oldest ones.
            for (int i = 0; i < LineTransform.childCount - DisplayMap.mNpcMapLinePosList.Count; i++)
            {
                if (i < LineTransform.childCount)
                    Destroy(LineTransform.GetChild(i).gameObject);
            }
        }
        // Frame time is added in milliseconds, and the player marker moves at most once every 1200
        // ms.
        mUpdateTime += (int)(Time.deltaTime * 1000);
        if (mUpdateTime < 1200)
            return;
        mUpdateTime = 0;
        UpdataPlayerPoint();
    }
    //人物对话后销毁npc线路
   public void DestroyTheEnd() 
   {
       // The destroyed object is the one whose UILabel is mPosShow.
       if (null != mNameLab)
       {
           Destroy(mNameLab);
           mNameLab = null;
       }
   }
    /// <summary>
    /// 人物移动后更新位置
    /// </summary>
    public void UpdataPlayerPoint() 
    { 
        // Uses the same pixel-to-fraction mapping as the NPC markers: the pixel position is
        // divided by the map size in pixels, the logic size times 48 by 32.
        if (null != playerTrans)
        {
            Vector2 point = new Vector2(0, 0);
            point.x = DisplayMap.mTarget.mPixelPositionX / (DisplayMap.mLogicWidth * 48f);
            point.y = DisplayMap.mTarget.mPixelPositionY / (DisplayMap.mLogicHeight * 32f);

            playerTrans.transform.localPosition = new Vector3(point.x, -point.y, -5);
        }
    }

    //state=0小地图1大地图
    public void ShowMap(int state, string mapfile_name = "")
    {
        //删除下载协程
        StopCoroutine("GetVDMData");
        // Any download for the previous map is stopped and its data is dropped, so PointCanGo
        // rejects points until the new map's grid has loaded.
        mVDM = null;
        mVDMPath = string.Empty;

        switch (state)
        {
            case 0:
                if (!string.IsNullOrEmpty(mapfile_name))
                {
                    mMapFileName = mapfile_name;
                }
                mXunluBoxCol.enabled = true;
                // A non-empty name replaces mMapFileName above, so a call with an empty name
                // reloads the previously shown mini map.
                Texture text = Global.TextAssetToTexture("mm/" + mMapFileName);
                LoadMiniMap(text);
                // The grid file path is built from the same map name as the texture and read by
                // the coroutine started on the next line.
                mVDMPath = Global.ASSERT_PATH + "map/" + mMapFileName + ".vdm";
                StartCoroutine("GetVDMData");
                break;
            case 1:
                mXunluBoxCol.enabled = false;
                // The world map has no blocking grid or markers; only its texture is loaded.
                text = Global.TextAssetToTexture("mm/world");
                LoadWorldMap(text);
                break;
        }
    }

    private void LoadMiniMap(UnityEngine.Object prefab, object param = null)
    {
        // Without a texture or a client map, the widget and markers are left unchanged.
        if (prefab == null || null == Global.mInterClient || null == Global.mInterClient.mMap)
            return;

        InitParams();

        Texture texture = prefab as Texture;
        //小地图加载
        if (null != texture)
        {
            mIsFirstLoad = false;
            SetTexture(texture);

            int x = mNpcMap.material.mainTexture.width;
            int y = mNpcMap.material.mainTexture.height;

            // The smaller of the two ratios decides which side fills the box. For a 1000x500
            // texture, scaleX 0.665 is less than scaleY 1.188, so the width is 665 and the height
            // is (int)(500*0.665) = 332.
            float scaleX = (float)minmap_w / (float)x;
            float scaleY = (float)minmap_h / (float)y;
            float tempY = 0;
            if (scaleX < scaleY)
            {
                // Half the unused height, (594 - 332.5) / 2 = 130.75 in the example, moves the map
                // down so it sits vertically centred.
                tempY = (minmap_h - y * scaleX) / 2;
                MyTransform.localPosition = new Vector3(0, -tempY, 0);
                MyTransform.localScale = Vector3.one;
                mNpcMap.width = minmap_w;
                mNpcMap.height = (int)(y * scaleX);
            }
            else
            {
                // This branch reuses tempY for the horizontal offset, which centres a tall texture
                // across the 665-pixel width.
                tempY = (minmap_w - x * scaleY) / 2;
                MyTransform.localPosition = new Vector3(tempY, 0, 0);
                MyTransform.localScale = Vector3.one;
                mNpcMap.width = (int)(x * scaleY);
                mNpcMap.height = minmap_h;
            }
            
            mXunluBoxCol.size = new Vector3(mNpcMap.width, mNpcMap.height, -1);
            // The widget is pivoted top-left, so the collider centre is half a width right and
            // half a height down.
            mXunluBoxCol.center = new Vector3(mNpcMap.width / 2, -mNpcMap.height / 2, 0);

            ItemMyTransform = MyTransform.parent.FindChild("ItemPanel");
            ItemMyTransform.parent = MyTransform.parent;
            LineTransform.localPosition = MyTransform.localPosition;
            ItemMyTransform.localPosition = MyTransform.localPosition;
            // Scaling both panels by the widget's pixel size lets every marker use 0..1 positions;
            // the marker scales then divide by the texture size.
            LineTransform.localScale = ItemMyTransform.localScale = new Vector3(mNpcMap.width, mNpcMap.height, 1);
            // Markers from the previous load are removed before new ones are placed.
            foreach (Transform child in ItemMyTransform)
            {
                Destroy(child.gameObject);
            }
            playerTrans = null;

            // NPC and exit data describe the player's current map, so markers are placed only when
            // that map is shown.
            if (null != Global.mInterClient && Global.mInterClient.mMap.mMapFile == mMapFileName)
            {
                playerTrans = (GameObject)Instantiate(mPlayerPoint);
                playerTrans.transform.parent = ItemMyTransform;

                Vector2 playerpoint = new Vector2(0, 0);
                playerpoint.x = DisplayMap.mTarget.mPixelPositionX / (DisplayMap.mLogicWidth * 48f);
                playerpoint.y = DisplayMap.mTarget.mPixelPositionY / (DisplayMap.mLogicHeight * 32f);

                playerTrans.transform.localPosition = new Vector3(playerpoint.x, -playerpoint.y, -5);
                playerTrans.transform.localScale = new Vector3(PointScale / x / 16, PointScale / y / 16, 1);

                // The shared NPC list is locked so that other code locking the same list cannot
                // change it while it is enumerated.
                lock (Global.mInterClient.mMap.mMiniNpc)
                {
                    foreach (InterMapMiniNpc npc in Global.mInterClient.mMap.mMiniNpc)
                    {
                        Vector2 pointpos = new Vector2(0, 0);
                        pointpos.x = (npc.mX * 48) / (DisplayMap.mLogicWidth * 48f);
                        pointpos.y = (npc.mY * 32) / (DisplayMap.mLogicHeight * 32f);

                        GameObject tPoint = (GameObject)GameObject.Instantiate(mNpcPoint);
                        tPoint.transform.parent = ItemMyTransform;
                        tPoint.transform.localPosition = new Vector3(pointpos.x, -pointpos.y, -1);
                        tPoint.transform.localScale = new Vector3(PointScale / x / 16, PointScale / y / 16, 1);

                        GameObject tNameObj = (GameObject)GameObject.Instantiate(mNameLabel);
                        UILabel tname = tNameObj.GetComponent<UILabel>();
                        tNameObj.transform.parent = ItemMyTransform;
                        // The label sits 30/665 of the map height above its point; y is negated,
                        // so adding moves it up.
                        tNameObj.transform.localPosition = new Vector3(pointpos.x, -pointpos.y + 30 / 665.0f, -5);
                        tname.transform.localScale = new Vector3(1.0f / x, 1.0f / y, 1);
                        tname.text = npc.mNpcName;
                        tname.color = Color.green;
                    }
                }

                lock (Global.mInterClient.mMap.mConn)
                {
                    foreach (InterMapConn conn in Global.mInterClient.mMap.mConn)
                    {
                        Vector2 pointpos = new Vector2(0, 0);
                        pointpos.x = conn.mFromX * 48 / (DisplayMap.mLogicWidth * 48f);
                        pointpos.y = conn.mFromY * 32 / (DisplayMap.mLogicHeight * 32f);

                        GameObject tPoint = (GameObject)GameObject.Instantiate(mMapConnPoint);
                        tPoint.transform.parent = ItemMyTransform;
                        tPoint.transform.localPosition = new Vector3(pointpos.x, -pointpos.y, -1);
                        tPoint.transform.localScale = new Vector3(PointScale / x / 16, PointScale / y / 16, 1);

                        GameObject tNameObj = (GameObject)GameObject.Instantiate(mNameLabel);
                        UILabel tname = tNameObj.GetComponent<UILabel>();
                        tNameObj.transform.parent = ItemMyTransform;
                        tNameObj.transform.localPosition = new Vector3(pointpos.x, -pointpos.y + 30 / 665.0f, -5);
                        tNameObj.transform.localScale = new Vector3(1.0f / x, 1.0f / y, 1);
                        // A matching destination name is rewritten on the shared exit object
                        // itself, depending on whether the exit lies below x 12 and above y 12, so
                        // later readers also see the new name.
                        if (conn.mDesMapName.Contains("皇城宫殿"))
                        {
                            if (conn.mFromX < 12 && conn.mFromY > 12)
                                conn.mDesMapName = "皇城宫殿正门";
                            else
                                conn.mDesMapName = "皇城宫殿侧门";
                        }
                        tname.text = conn.mDesMapName;
                        tname.color = Color.white;
                    }
                }
            }
        }
    }
    //大地图加载
    private void LoadWorldMap(UnityEngine.Object prefab, object param = null)
    {
        InitParams();

        Texture texture = prefab as Texture;
        mIsFirstLoad = false;
        SetTexture(texture);
        // Texture dimensions are read back from the material that SetTexture assigned.
        int x = mNpcMap.material.mainTexture.width;
        int y = mNpcMap.material.mainTexture.height;

        float scaleX = (float)world_w / (float)x;
        float scaleY = (float)world_h / (float)y;
        // Both branches place the world map at the origin and only differ in which side fills the
        // 1062 by 594 box.
        if (scaleX < scaleY)//居中床位置
        {
            MyTransform.localPosition = new Vector3(0, 0, 0);
            MyTransform.localScale = Vector3.one;
            mNpcMap.width = world_w;
            mNpcMap.height = (int)(y * scaleX);
        }
        else
        {
            MyTransform.localPosition = new Vector3(0, 0, 0);
            MyTransform.localScale = Vector3.one;
            mNpcMap.width = (int)(x * scaleY);
            mNpcMap.height = world_h;
        }
    }
    /// <summary>
    /// 点击npc选择线路
    /// </summary>
    public void ClickNPCItem(string npc_name, Vector2 npcpoint_v2)
    {
        // Finds the first marker label whose text equals the NPC name; NPC labels were given the
        // NPC names when they were created in LoadMiniMap.
        foreach (Transform item in ItemMyTransform)
        {
            UILabel label = item.GetComponent<UILabel>();
            if (label != null && label.text == npc_name)
            {
                Vector3 NpcPos = label.transform.position;

                // The previous route is discarded before the new target's route is drawn.
                DisplayMap.mNpcMapLinePosList.Clear();
                foreach (Transform child in LineTransform)
                {
                    Destroy(child.gameObject);
                }

                if (null == mEndPoint)
                {
                    mEndPoint = (GameObject)Instantiate(mPlayerPoint);
                    mEndPoint.name = "endPoint";
                    mEndPoint.transform.parent = MyTransform.parent;
                    mEndPoint.transform.localScale = new Vector3(1, 1, 1);
                }
                else
                    mEndPoint.SetActive(true);
                // The world position of the label is converted into the end marker's local space,
                // then moved 20 units down to the point under the label.
                mEndPoint.transform.position = NpcPos;
                mEndPoint.transform.localPosition = new Vector3(mEndPoint.transform.localPosition.x, mEndPoint.transform.localPosition.y - 20, -4);
                // The position is saved so that ShowFindingLine can restore the end marker when
                // the map reopens.
                DisplayMap.mNpcEndPoint = mEndPoint.transform.localPosition;

                mPosShow.transform.localPosition = new Vector3(mEndPoint.transform.localPosition.x, mEndPoint.transform.localPosition.y + 30, mPosShow.transform.localPosition.z);
                string post = "(" + (int)npcpoint_v2.x + ", " + (int)npcpoint_v2.y + ")";
                mPosShow.text = post;
                DisplayMap.mNpcPosShowText = post;

                //绘制线路
                Invoke("ShowLine", 0.2f);
                break;
            }
        }
    }
    //点击小地图
    public void ClickNpcMap()
    {
        Vector2 p = new Vector2(0, 0);
        // Only touch input is read; with no touches the tap is ignored.
        if ( Input.touchCount <= 0 )
        {
            return;
        }

        p.x = Input.GetTouch(0).position.x;
        p.y = Input.GetTouch(0).position.y;
        Vector3 worldp = UICamera.mainCamera.ScreenToWorldPoint(p);
        if (null == mGetClickLocPos)
        {
            return;
        }
        if (null == MyTransform)
        {
            MyTransform = transform;
        }
        // Moving the helper to the touch's world point gives its local position in the map's
        // parent space.
        mGetClickLocPos.position = worldp;

        float width = this.mNpcMap.width;
        float height = this.mNpcMap.height;
        // Turns the tap into a 0..1 fraction of the widget. For a 665x332 map at (0, -130.75), a
        // tap at local (332.5, -296.75) gives locX 0.5 and locY 166 / 332 = 0.5.
        float locX = (mGetClickLocPos.localPosition.x - MyTransform.localPosition.x) / width;
        float locY = -(mGetClickLocPos.localPosition.y - MyTransform.localPosition.y) / height;
        Vector2 point = new Vector2(0, 0);

        if ( null == Global.mInterClient || null == Global.mInterClient.mMap )
        {
            return;
        }
        
        if (mMapFileName == Global.mInterClient.mMap.mMapFile)
        {
            // On the current map, the fraction is multiplied by the live logic size, and any
            // nonzero block value rejects the tap with a tip.
            point = new Vector2(locX * DisplayMap.mLogicWidth, locY * DisplayMap.mLogicHeight);
            DisplayMap.mLastFindMap = Global.mInterClient.mMap.mMap_ID;
            int blocklogic = DisplayMap.GetBlockLogic((int)point.x, (int)point.y);
            if (blocklogic != 0)
            {
                Global.FindRoadTip(Global.FindRoadTips4);
                return;
            }
        }
        else
        {
            // For another map, the size in cells comes from the map-size JSON. If no entry
            // matches, both sizes stay 0 and the point becomes (0, 0).
            string Json = AfMenuController.GetJsonString("MapSize/mapSize"); 
            MapSize[] mapSize = new JsonParse().Parse<MapSize[]>(Json);
            int nWidth = 0, nHeigh = 0;
            foreach (MapSize size in mapSize)
            {
                if (size.mapName == mMapFileName)
                {
                    nWidth = size.size.w / DisplayMap.cellWidth;
                    nHeigh = size.size.h / DisplayMap.cellHeight;
                    DisplayMap.mLastFindMap = size.lastFindMapName;
                    break;
                }
            }
          
            point = new Vector2(locX * nWidth, locY * nHeigh);
            // A tap on another map is accepted only after its grid has loaded and the cell is in
            // bounds and unblocked.
            if (null == mVDM || !PointCanGo((int)point.x, (int)point.y))
            {
                Global.FindRoadTip(Global.FindRoadTips4);
                return;
            }
        }

        // A map tap cancels auto-fight and any ongoing collecting, and it clears the old route
        // before starting a new one.
        DisplayMap.mAutoFightState = 0;
        DisplayMap.mStartAutoFight = false;
        if (DisplayMap.mIsCollecting)
        {
            DisplayMap.mIsCollecting = false;
            DisplayMap.mPlantLoading.StopLoading();
        }
        DisplayMap.mNpcMapLinePosList.Clear();
        foreach (Transform child in LineTransform)
        {
            Destroy(child.gameObject);
        }

        if (null == mEndPoint)
        {
            mEndPoint = (GameObject)Instantiate(mPlayerPoint);
            mEndPoint.name = "endPoint";
            mEndPoint.transform.parent = MyTransform.parent;
            mEndPoint.transform.localScale = new Vector3(1, 1, 1);
        }
        else
            mEndPoint.SetActive(true);
        DisplayMap.mLastFindTargetID = 0;
        DisplayMap.mLastFindTargetName = string.Empty;
        // The target is recorded as a plain position, and the target ID and name are cleared.
        DisplayMap.mLastFindMapX = (int)point.x;
        DisplayMap.mLastFindMapY = (int)point.y;
        if (mMapFileName == Global.mInterClient.mMap.mMapFile && (DisplayMap.GetBlockLogic((int)point.x, (int)point.y) > 100 || (DisplayMap.GetBlockLogic((int)point.x, (int)point.y) > 0 && !DisplayMap.mTarget.mWalkThrow)))
        {//可点击范围
            point = DisplayMap.AutoCrossFindPoint((int)point.x, (int)point.y);
        }
        DisplayMap.mTarget.StopMove();

        //找地点，取消任务
        DisplayMap.mIsDoTask = false;
        DisplayMap.mIsDoingTask = false;
        DisplayMap.mIsCrossAuto = false;
        //取消杀怪找点
        DisplayMap.mAutoFightState = 0;
        // The target map is DisplayMap.mLastFindMap, which was set from the current map ID or from
        // the JSON entry above.
        DisplayMap.CrossAutoFindRoad(DisplayMap.mLastFindMap, (int)point.x, (int)point.y, string.Empty, 1, false, false);

        // The end marker goes exactly where the tap landed, at z -2 in front of the map.
        mEndPoint.transform.localPosition = new Vector3(mGetClickLocPos.localPosition.x, mGetClickLocPos.localPosition.y, -2);
        DisplayMap.mNpcEndPoint = mEndPoint.transform.localPosition;
        MsgDispatch.SendMsg(32809, 7, false);

        // Coordinates and a route preview are shown only on the current map, because ShowLine
        // reads the player's live path.
        if (mMapFileName == Global.mInterClient.mMap.mMapFile)
        {
            //显示死点坐标
            mPosShow.transform.localPosition = new Vector3(mGetClickLocPos.localPosition.x, mGetClickLocPos.localPosition.y + 30, mPosShow.transform.localPosition.z);
            string tText = "(" + (int)point.x + ", " + (int)point.y + ")";
            mPosShow.text = tText;
            DisplayMap.mNpcPosShowText = tText;

            //绘制线路
            Invoke("ShowLine", 0.2f);
        }
    }
    //绘制线路
    void ShowLine()  //等人物移动后线路数组才被赋值，这个很关键 所以使用延迟赋值
    {
        // While the player is moving but the path is still empty, the check is repeated every 0.2
        // seconds until nodes appear.
        if ((DisplayMap.mTarget.mState != 0) && (DisplayMap.mTarget.mAStarArray.Count == 0))
        {
            Invoke("ShowLine", 0.2f);
            return;
        }
        if (null != DisplayMap.mTarget && null != DisplayMap.mTarget.mAStarArray)
        {
            // Only every third path node from index 3 on is drawn (3, 6, 9 and so on) to thin out
            // the dots. Each one is also saved in mNpcMapLinePosList for Update and
            // ShowFindingLine.
            for (int i = 3; i < DisplayMap.mTarget.mAStarArray.Count; i += 3)
            {
                if (i <= DisplayMap.mTarget.mAStarArray.Count - 1)
                {
                    DisplayMap.mNpcMapLinePosList.Add(new Vector2(DisplayMap.mTarget.mAStarArray[i].x, DisplayMap.mTarget.mAStarArray[i].y));
                    Vector2 point = new Vector2(0, 0);
                    point.x = (DisplayMap.mTarget.mAStarArray[i].x * 48f) / (DisplayMap.mLogicWidth * 48f);
                    point.y = (DisplayMap.mTarget.mAStarArray[i].y * 32f) / (DisplayMap.mLogicHeight * 32f);

                    GameObject tPoint = (GameObject)GameObject.Instantiate(mPlayerPoint);
                    tPoint.transform.parent = LineTransform;
                    tPoint.transform.localPosition = new Vector3(point.x, -point.y, -2);
                    tPoint.transform.localScale = new Vector3(1 / 1520.0f, 0.000736532f, 1);
                }
            }
        }
    }
    #region 自动找点
    /// <summary>
    /// 获取vdm地图数据
    /// </summary>
    /// <returns></returns>
    IEnumerator GetVDMData()
    {
        // Loads the grid file; a failed load is only logged and leaves mVDM null, so PointCanGo
        // keeps rejecting taps on that map.
        WWW getData = new WWW(mVDMPath);
        yield return getData;
        if (getData.error != null)
        {
            Debug.Log("GetLocalVDMError" + getData.error);
        }
        else
        {
            mVDM = new DisplayMapData();
            {
                ByteArray ba = (ByteArray)getData.bytes;
                // The header is little-endian, and the first 20 bytes are skipped before the logic
                // width and height are read as unsigned shorts.
                ba.endian = Endian.LITTLE_ENDIAN;
                ba.position = 20;

                mVDM.mLogicWidth = ba.readUnsignedShort();
                mVDM.mLogicHeight = ba.readUnsignedShort();

                ba.position += 8;

                // Length of the compressed cell block, read before the real size fields and the 12
                // skipped bytes that come before the block.
                int len = ba.readInt();                //从这里开始是需要解压缩的数据
                ByteArray buf = new ByteArray();

                mVDM.mRealWidth = ba.readInt();
                mVDM.mRealHeight = ba.readInt();
                ba.position += 12;

                ba.readBytes(out buf, len);

                // After decompression, each cell takes 16 bytes: five shorts then six bytes, read
                // column by column with x outer and y inner.
                buf.uncompress();
                buf.endian = Endian.LITTLE_ENDIAN;

                mVDM.mBkAreaData = new int[mVDM.mLogicWidth, mVDM.mLogicHeight];
                mVDM.mBkImgData = new int[mVDM.mLogicWidth, mVDM.mLogicHeight];
                mVDM.mFrAreaData = new int[mVDM.mLogicWidth, mVDM.mLogicHeight];
                mVDM.mFrImgData = new int[mVDM.mLogicWidth, mVDM.mLogicHeight];

                mVDM.mDefaultBlock = 0;
                mVDM.mBlockData = new bool[mVDM.mLogicWidth, mVDM.mLogicHeight];
                mVDM.mCoverData = new int[mVDM.mLogicWidth, mVDM.mLogicHeight];
                int x = 0, y = 0;
                bool bkBlock = false;
                int cover = 0;

                for (x = 0; x < mVDM.mLogicWidth; x++)
                {
                    for (y = 0; y < mVDM.mLogicHeight; y++)
                    {
                        int bkArea = buf.readShort();
                        int bkImg = buf.readShort();
                        buf.readShort();//skip jpg area data

                        int frArea = buf.readShort();
                        int frImg = buf.readShort();

                        // The top bit of the background image short marks a blocked cell; the low
                        // 15 bits minus one give the image index, so a stored 0 becomes -1.
                        bkBlock = Convert.ToBoolean(bkImg & 0x8000);
                        bkImg = (bkImg & 0x7FFF) - 1;
                        frImg = (frImg & 0x7FFF) - 1;

                        buf.readByte();//skip jpg img offsetX
                        buf.readByte();//skip jpg img offsetY
                        buf.readByte();//skip jpg img return value
                        buf.readByte();//skip bk img return value
                        buf.readByte();//skip fr img return value
                        cover = buf.readByte();

                        mVDM.mBkAreaData[x, y] = bkArea;
                        mVDM.mBkImgData[x, y] = bkImg;
                        mVDM.mFrAreaData[x, y] = frArea;
                        mVDM.mFrImgData[x, y] = frImg;
                        mVDM.mBlockData[x, y] = bkBlock;
                        // The cover flag is 1 only when the cover byte equals 64, and 0 for every
                        // other value.
                        mVDM.mCoverData[x, y] = (cover == 64) ? 1 : 0;
                    }
                }
                buf = null;
                ba = null;
            }
        }
    }

    /// <summary>
    /// Checks are ordered so that the array is never indexed out of range or while the grid is
    /// unloaded; any failure means the point cannot be walked to.
    /// </summary>
    private bool PointCanGo(int x, int y)
    {
        if (null == mVDM)
            return false;
        if (!IsInMap(mVDM, x, y))
            return false;
        if (null == mVDM.mBlockData)
            return false;
        if (mVDM.mBlockData[x, y])
            return false;
        return true;
    }

    private bool IsInMap(DisplayMapData map, int x, int y)
    {
        // Bounds are half-open: 0 to width-1 and 0 to height-1 are inside.
        return x >= 0 && x < map.mLogicWidth && y >= 0 && y < map.mLogicHeight;
    }
    #endregion
}
