/*
 * Renders one member row of a team list from a dictionary of member fields: name, level, combat
 * value, leader mark, VIP sprite, online state and head portrait. Clicking the row hands its name,
 * the click's world position and the state text to the owning Team panel. SetTeamPanel must be
 * called before any click.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeamItem : MonoBehaviour
{
    public  UISprite                       spriteLeader;
    public  UISprite                       spriteHead;
    public  UISprite                       spriteVip;
    public  UILabel                        labelName;
    public  UILabel                        labelLevel;
    public  UILabel                        labelState;
    public  UILabel                        labelPower;
    private float                          xPos;
    private float                          yPos;
    private Team                           teamPanel;
    /// <summary>
    /// Keys are job codes 100 to 102; SetHead uses this table for gender code 200 and the girl
    /// table for 201.
    /// </summary>
    private Dictionary<int, string>        boyJobHead = new Dictionary<int, string>{{100, "nanzhan"}, {101, "nanfa"}, {102, "nandao"}};
    private Dictionary<int, string>        girlJobHead = new Dictionary<int, string> {{100, "nvzhan"}, {101, "nvfa"}, {102, "nvdao"}};

    public void SetTeamPanel(Team teamPanel)
    {
        this.teamPanel = teamPanel;
    }

    public void Init(Dictionary<object, object> param)
    {
        string name = (string) param["name"];
        labelName.text = name;
        labelLevel.text = "Lv." + param["levels"];
        // The row is marked as leader when its name equals the main character's mGroupLeader.
        bool isLeader = name.Equals(((InterMsg.InterGhost)Global.mInterClient.mMainCharacter).mGroupLeader);
        spriteLeader.gameObject.SetActive(isLeader);
        SetHeadAndState(param);
        SetVip(param);
        labelPower.text = (param["comat_effectiveness"].ToString());
    }

    private void SetHeadAndState(Dictionary<object, object> param)
    {
        int gender = 0;
        int job = 0;

        // A jobs value above 99999 marks an offline member, and the real codes are recovered with
        // % 1000, e.g. jobs 100101 gives job 101 and genders 100200 gives gender 200.
        if ((int)param["jobs"] > 99999)
        {
            gender = (int) param["genders"] % 1000;
            job = (int) param["jobs"] % 1000;
            labelState.text = "离线";
            // Offline members get grey state text.
            labelState.color = new Color(181f/255.0f, 181f/255.0f, 180f/255.0f);
        }
        else
        {
            job = (int) param["jobs"];
            gender = (int) param["genders"];
            labelState.text = "在线";
        }

        SetHead(gender, job);
    }

    private void SetVip(Dictionary<object, object> param)
    {
        spriteVip.spriteName = (int) param["vips"] > 0 ? "vip" : "vip_an";
    }

    public void OnItemClick()
    {
        // Converts the mouse's screen position through the UI camera so the Team panel receives
        // world coordinates.
        var world = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        xPos = world.x;
        yPos = world.y;
        Getnameandpos nandp = new Getnameandpos();
        nandp.name = labelName.text;
        nandp.xpos = xPos;
        nandp.ypos = yPos;
        nandp.state = labelState.text;
        teamPanel.Pitch_On(nandp);
    }

    private void SetHead(int gender, int job)
    {
        // Other gender codes leave the head sprite unchanged; a job outside 100 to 102 throws
        // KeyNotFoundException.
        switch (gender)
        {
            case 200:
                spriteHead.spriteName = boyJobHead[job];
                break;
            case 201:
                spriteHead.spriteName = girlJobHead[job];
                break;
        }
    }
}
