/*
 * Shows another player's mount page, following the same name, request and message flow as
 * OtherAttribute and reusing its static player lookup and last name. On a message it finds the
 * player and fills the shared option panel. Mount equipment slots are matched by item position to
 * four entries in items.
 */
using UnityEngine;
using InterMsg;
using AFEngine;
using System.Collections.Generic;

public class OtherMount:CustomBehavior
{

    private string targetName;
    public DrawMount draw;
    public tk2dSprite target;
    public List<EquipItem> items;
    public OtherCharacterOption charaterOption;
    public UISprite level;
    public UILabel namelabel;

    public override void Init(object param)
    {
        if (param == null)
        {
			// Unlike OtherAttribute, a non-null name is not saved back to lastCharacterName.
			targetName = OtherAttribute.lastCharacterName;
            return;
        }
        targetName = param as string;
    }

    void Start()
    {
        if (targetName == null)
        {
            Debug.Log("empty character name");
            return;
        }
        Global.mInterClient.InfoPlayer(targetName);
    }
    private void OnEnable()
    {
        MsgDispatch.AddListener((int)MsgDispatch.EngineMsg.GET_SHOW_CHARACTER, UpdateMountShow);
    }

    private void OnDisable()
    {
        MsgDispatch.RemoveListener((int)MsgDispatch.EngineMsg.GET_SHOW_CHARACTER, UpdateMountShow);
    }

    public void UpdateMountShow(object param)
    {
        Dictionary<object, object> dic = param as Dictionary<object, object>;
        if (dic != null)
        {
            uint playerId = (uint)dic["player_id"];
            SetPlayerEquip(playerId);
        }
    }

    public void SetPlayerEquip(uint playerId)
    {
        // Returns without change if the player is not in the map's ghost table.
        InterGhost interGhost = OtherAttribute.GetPlayer(playerId);
        if (interGhost == null)
        {
            return;
        }
        charaterOption.SetData(interGhost);
        InterMount mount = interGhost.mInfoMounts;
        if (mount == null)
        {
            return;
        }
    }

    private void SetMountEquipIcon(InterGhost interGhost){
        // Positions other than the four mount keys give null from GetPosEquip and are skipped.
        foreach (object item_id in interGhost.mInfoItems.Keys)
        {
            int item_pos = (int)item_id;
            InterItem ii = interGhost.mInfoItems[item_id] as InterItem;
            EquipItem equipIt = GetPosEquip(item_pos);
            if (equipIt != null)
            {
                equipIt.SetEquipInfo(ii);
            }
        }
    }

    private EquipItem GetPosEquip(int pos){
        EquipItem eq = null;
        // Each of the four positions picks a fixed index, so items must hold at least four entries
        // or indexing throws; any other position returns null.
        switch (pos)
        {
            case -122:
                eq = items[0];
                break;
            case -124:
                eq = items[1];
                break;
            case -126:
                eq = items[2];
                break;
            case -128:
                eq = items[3];
                break;
            default:
                break;
        }
        return eq;
    }
}
