/*
 * Server selection panel. Init may pass a recommended server. Start wires the clicks, shows the
 * loading tip and starts a coroutine that fetches the server list. A parsed response goes to
 * serverListInfo. GenerateServers then restores the last-played entry, builds one left button per
 * area and fills up to 8 right slots for the selected area. Choosing a right slot stores the
 * server in Global and PlayerPrefs before closing the menu and sending MSG_ENTERZONE. The
 * recommended and last-played shortcuts send the message directly.
 */
using System;
using AF.Net.Message;
using UnityEngine;
using AFEngine;
using System.Collections.Generic;

public class SelectListPanel : CustomBehavior
{
    public GameObject leftItemPref;
    public GameObject left;

    public GameObject recWhole;
    public UILabel recLabel;

    /// <summary>
    /// 上次登录区域
    /// </summary>
    public GameObject lastWhole;
    public UILabel lastLabel;

    public List<GameObject> rightItems = new List<GameObject>();
    public List<UILabel> rightStates = new List<UILabel>();
	public List<UISprite> rightStateSprites = new List<UISprite>();
    public List<UILabel> rightNames = new List<UILabel>();
    public List<GameObject> rightNewTips = new List<GameObject>();
	public List<UILabel> rightTip2 = new List<UILabel>();
    public UITexture mLogo;

    private List<ServerArea> serverListInfo;
    private List<GameObject> leftItems = new List<GameObject>();
    /// <summary>
    /// -1 means no area is selected yet; GenerateLeftArea sets it to 0 once any area exists.
    /// </summary>
    private int curServerArea = -1;
    private ServerData lastData;
    private ServerData recData;

    /// <summary>
    /// A param that is not ServerData leaves recData null, so Start hides the recommended entry.
    /// </summary>
    public override void Init(object param)
    {
        base.Init(param);
        ServerData data = param as ServerData;
        if (data != null)
        {
            recData = data;
        }
    }

    void Start()
    {
        for (int i = 0; i < rightItems.Count; i++)
        {
            UIEventListener.Get(rightItems[i]).onClick = OnRightItemClick;
        }
        UIEventListener.Get(recWhole).onClick = OnRecClick;
        UIEventListener.Get(lastWhole).onClick = OnLastClick;

        if (recData != null)
        {
            recLabel.text = recData.name;
            recWhole.SetActive(true);
        }
        else
        {
            recWhole.SetActive(false);
        }

        // The loading tip shown here is hidden in ServerListErrorProcess.
        Global.uiMsgReceive.ShowLoadingTip(100);
        FindServerList();

        mLogo.MakePixelPerfect();
        mLogo.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        mLogo.transform.localPosition = new Vector3(-5f, 284, 0);
    }

    /// <summary>
    /// Skips ChangeServer, so Global fields and PlayerPrefs keep their old values; only
    /// MSG_ENTERZONE carries the data.
    /// </summary>
    void OnLastClick(GameObject obj)
    {
        closeThis(lastData);
    }

    void OnRecClick(GameObject obj)
    {
        closeThis(recData);
    }

    public void ChangeServer(ServerData serverData)
    {
        Global.OpenCloseSound();

        Global.server = serverData.server;
        Global.serverIP = serverData.ip;
        // If port is not a number, TryParse sets serverPort to 0.
        int.TryParse(serverData.port, out Global.serverPort);
        // The chained assignment stores res in both MAINURL and Global.serverRes.
        InterSource.StaticData.MAINURL = Global.serverRes = serverData.res;
        PlayerPrefs.SetString("server_id", serverData.id);
        PlayerPrefs.SetString("area_id", serverData.area_id);
        closeThis(serverData);
    }

    void closeThis(ServerData serverData)
    {
        AFUIManager.GetInstance().Close("afmenu");
        MsgDispatch.SendMsg((int)MSG_ID.MSG_ENTERZONE, serverData, false);
    }

    private void OnLeftItemClick(GameObject obj)
    {
        foreach (GameObject item in leftItems)
        {
            item.GetComponent<UISprite>().spriteName = "zuoan_hei";
        }
        obj.GetComponent<UISprite>().spriteName = "zuoan_hong";

        // Linear search for the clicked item's index. A click from an object not in leftItems
        // leaves i equal to Count and changes nothing.
        int i = 0;
        for (; i < leftItems.Count; i++)
        {
            if (obj == leftItems[i])
            {
                break;
            }
        }
        if (i != leftItems.Count)
        {
            curServerArea = i;
            RefreshRightArea();
        }
    }

    private void OnRightItemClick(GameObject obj)
    {
        int i = 0;
        for (; i < rightItems.Count; i++)
        {
            if (obj == rightItems[i])
            {
                break;
            }
        }

        if (i != rightItems.Count)
        {
            // Slot i shows server i of the current area, because RefreshRightArea fills slots in
            // that order. A slot is only active when curServerArea is above -1.
            ServerData serverInfo = serverListInfo[curServerArea].servers[i];
            ChangeServer(serverInfo);
        }
    }
    
    private void FindServerList()
    {
        StartCoroutine(LoginController.FindServerInfo("getServerList", null, DealServerListResponse, ServerListErrorProcess));
    }

    private void GenerateServers()
    {
        // Without the lastserver_id key, the last-played entry keeps its state from the scene.
        if (PlayerPrefs.HasKey("lastserver_id"))
        {
            string id = PlayerPrefs.GetString("lastserver_id");
            ServerData tmpSData = FindServer(id);
            if (tmpSData != null)
            {
                lastLabel.text = tmpSData.name;
                lastWhole.SetActive(true);
                lastData = tmpSData;
            }
            else
            {
                lastWhole.SetActive(false);
                lastData = null;
            }
        }

        GenerateLeftArea();
        RefreshRightArea();
    }

    /// <summary>
    /// Returns the first server whose id matches, searching areas in list order, or null if none
    /// matches.
    /// </summary>
    ServerData FindServer(string serverid)
    {
        for (int i = 0; i < serverListInfo.Count; i++)
        {
            for (int j = 0; j < serverListInfo[i].servers.Length; j++)
            {
                if (serverListInfo[i].servers[j].id == serverid)
                {
                    return serverListInfo[i].servers[j];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 根据服务器地域生成左列表
    /// </summary>
    private void GenerateLeftArea()
    {
        // With no areas, curServerArea stays -1 and RefreshRightArea only hides every slot.
        if (serverListInfo.Count > 0)
		{
            curServerArea = 0;

            for (int i = 0; i < serverListInfo.Count; i++)
            {
                GameObject leftItem = Instantiate(leftItemPref) as GameObject;
                leftItems.Add(leftItem);
                leftItem.SetActive(true);
                leftItem.GetComponentInChildren<UILabel>().text = serverListInfo[i].navName;
                leftItem.transform.parent = left.transform;
                leftItem.transform.localScale = Vector3.one;
                // Items stack downward 85 units apart from y 170: area 0 at 170, area 2 at 0.
                leftItem.transform.localPosition = new Vector3(5f, 170f + i * -1f * 85f, 0);
                leftItem.GetComponent<UISprite>().spriteName = "zuoan_hei";

                UIEventListener.Get(leftItem).onClick = OnLeftItemClick;
            }

            // Highlights the first item so it matches curServerArea 0.
            leftItems[0].GetComponent<UISprite>().spriteName = "zuoan_hong";
        }
    }

    private void RefreshRightArea()
    {
        for (int i = 0; i < rightItems.Count; i++)
        {
            rightItems[i].SetActive(false);
        }

        if(curServerArea > -1)
        {
            ServerData[] curServerList = serverListInfo[curServerArea].servers;
            //刷新正确的右侧数据列表
            for (int i = 0; i < curServerList.Length && i < 8; i++)
            {
                if (i < serverListInfo[curServerArea].servers.Length)
                {
                    rightItems[i].SetActive(true);
                    rightNames[i].text = curServerList[i].name;
                    rightStates[i].text = curServerList[i].state;
					rightStates[i].gameObject.SetActive(false);
					rightStateSprites[i].gameObject.SetActive(true);
					rightTip2[i].gameObject.SetActive(true);
					// Known state texts pick a coloured sprite and a two-line vertical tip. Any
					// other text shows the plain state label in white and hides the sprite and
					// tip.
					if(rightStates[i].text == "火爆")
					{
						rightStateSprites[i].spriteName = "hongy";
						rightTip2[i].text = "火\n爆";
					}
					else if(rightStates[i].text == "流畅")
					{
						rightStateSprites[i].spriteName = "lvy";
						rightTip2[i].text = "流\n畅";
					}
					else if(rightStates[i].text == "拥挤")
					{
						rightStateSprites[i].spriteName = "huangy";
						rightTip2[i].text = "拥\n挤";
					}
					else if(rightStates[i].text == "维\n护")
					{
						rightStateSprites[i].spriteName = "huiy";
						rightTip2[i].text = "维\n护";
					}
					else
					{
						rightStates[i].color = Color.white;
						rightStates[i].gameObject.SetActive(true);
						rightStateSprites[i].gameObject.SetActive(false);
						rightTip2[i].gameObject.SetActive(false);
					}
					
                    // Only the exact string "1" shows the new-server marker.
                    if (curServerList[i].recommend == "1")
                    {
                        rightNewTips[i].SetActive(true);
                    }
                    else
                    {
                        rightNewTips[i].SetActive(false);
                    }
                }
                else
                {
                    rightItems[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the request succeeded and parsing gave a non-null list. Otherwise
    /// serverListInfo and the panel are left as they were.
    /// </summary>
    private bool DealServerListResponse(bool response, byte[] bytes)
    {
        if (response)
        {
            List<ServerArea> serverAreas = LoginController.ParseServerArea(bytes);
            if (serverAreas != null)
            {
                serverListInfo = serverAreas;
                GenerateServers();
                return true;
            }
        }
        return false;
    }

    private void ServerListErrorProcess(int retCode)
    {
        // Code 0 does nothing, -1 shows a read-failure tip and -2 reports a connection failure.
        // All codes, including other values, end by hiding the loading tip.
        if (retCode == 0)
        {
            // success
        }
        else if (retCode < 0)
        {
            if (retCode == -1)
            {
                UnusualTipParam sendParam;
                sendParam = new UnusualTipParam();
                sendParam.Type = (uint)UnusualTipType.READ_SERVERLIST_TIMEOUT;
                sendParam.Tips = "读取服务器失败，请检查网络！";
                MsgDispatch.SendMsg((int)MSG_ID.MSG_SHOW_UNUSUALTIP, sendParam, false);
            }
            else if (retCode == -2)
            {
                SendConnectFailed();
            }
        }

        Global.uiMsgReceive.HideLoadingTip();
    }

    /// <summary>
    /// Closes the selectserver window before broadcasting the failure message.
    /// </summary>
    private void SendConnectFailed()
    {
        AFUIManager.GetInstance().Close("selectserver");
        MsgDispatch.SendMsg((int)MSG_ID.MSG_NETWORKCONNECTFAILED, null, false);
    }
}
