/*
 * Shows a short-lived panel that announces a newly activated skill, then shrinks it away and
 * closes it. AFUIInit passes the skill type ID to GetSkillActive. That method finds the skill
 * among the main character's skills, starts loading its icon (finished in LoadDone), fills in the
 * name and may send an activation-effect message. Start places the panel relative to the right-top
 * anchor and takes the shared ChatMessage, whose skill-tip flag OnDestroy clears. StartAnim runs
 * 2.5 s after setup, and its tween completion calls CloseActivate.
 */
using System.Collections.Generic;
using UnityEngine;
using InterMsg;
using AFEngine;


public class ActivateTips : AFUI
{
    public UILabel NameLabel;
    public UITexture SkillTex;

    /// <summary>
    /// Taken from Global.uiMsgReceive in Start and written to in OnDestroy.
    /// </summary>
    public ChatMessage _ChatMessage;

    private float time = 0f;

    /// <summary>
    /// Set to the matched skill in GetSkillActive. It stays null when no skill has the requested
    /// type, and then the effect message is skipped.
    /// </summary>
    private InterSkill mInterSkill = null;
    private int mSkilltype = 0;

    public override void AFUIInit(object param)
    {
        GetSkillActive(param);
    }

    void OnDestroy()
    {
        iTween.Stop(gameObject);
        _ChatMessage.IsShowSkillTip = false;
    }

    void Start()
    {
        // Offsets from the anchor: x is anchor.x - 265 and y is 450 - anchor.y, so an anchor at
        // (500, 300) puts the panel at (235, 150).
        transform.localPosition = new Vector3(Global.mRTAnchor.transform.localPosition.x - 265, -Global.mRTAnchor.transform.localPosition.y + 450, 0);
        _ChatMessage = Global.uiMsgReceive._ChatMessage;
    }

    // 获取激活信息
    public void GetSkillActive(object msg)
    {
        // On this early exit the delayed StartAnim is never scheduled, so the panel closes at
        // once.
        if (Global.mInterClient == null || Global.mInterClient.mMainCharacter == null || Global.mInterClient.mMainCharacter.mSkills == null)
        {
            CloseActivate();
            return; //在查看主菜单时会有一个报错,在这里加一个判断.
        }
        Invoke("StartAnim", 2.5f); //提示界面开始放大缩放坐标移动等
        // The init param has to be a boxed int; any other type makes this cast throw.
        int SkillID = (int)msg;

        // The lock on the skills table is held for the whole scan, and because of the break only
        // the first skill with a matching type is used.
        lock (Global.mInterClient.mMainCharacter.mSkills)
        {
            foreach (object a in Global.mInterClient.mMainCharacter.mSkills.Keys)
            {
                InterSkill skill = (InterSkill)Global.mInterClient.mMainCharacter.mSkills[a];
                if (skill.mTypeID == SkillID)
                {
                    string TexName = "data/s/skill" + skill.mTypeID + ".jpg";
                    Global.netload.LoadData(TexName, LoadDone);
                    NameLabel.text = SkillParam.SkillName[skill.mTypeID.ToString()];
                    // For these three type IDs the skill also becomes the map's default skill and
                    // is stored in DisplayMap.mOneSkill.
                    if (skill.mTypeID == 401 || skill.mTypeID == 504 || skill.mTypeID == 405)
                    {
                        DisplayMap.mTarget.SetDefaultSkill(skill.mTypeID);
                        DisplayMap.mOneSkill = skill.mTypeID;
                    }
                    mInterSkill = skill;
                    mSkilltype = SkillID;
                    break;
                }

            }
        }
        if (SkillParam.data != null && mInterSkill != null)
        {
            // The effect message is sent at most once, for the first row whose column 0 is this
            // skill's type and whose column 1 is 0; if no row matches, nothing is sent.
            for (int i = 0; i < SkillParam.data.GetLength(0); i++)
            {
                if (SkillParam.data[i, 0] == mInterSkill.mTypeID && SkillParam.data[i, 1] == 0)
                {
                    Dictionary<string, object> mMsg = new Dictionary<string, object>();
                    mMsg["SkillID"] = mSkilltype;
                    // The icon's world position goes with the message so the effect can be placed
                    // on it.
                    mMsg["Pos"] = SkillTex.transform.position;
                    MsgDispatch.SendMsg((int)EMsgId.EMSG_ACTIVATE_EFFECT, mMsg);
                    break;
                }
            }
        }
    }

    void LoadDone(object retValue, object param)
    {
        // Callback for the icon load. A null buffer or a failed conversion leaves SkillTex's
        // material as it was.
        byte[] buffer1 = (byte[])retValue;
        if (buffer1 != null)
        {
            Texture2D texture1;
            texture1 = Global.byte2texture(buffer1);

            if (texture1 != null)
            {
                // Each load builds a new material from the Rotary button shader, with the loaded
                // icon as _MainTex and the Rotary mask as _Mask.
                Material Mat = new Material(Global.uiMsgReceive.Rotary.button_shader);
                Mat.SetTexture("_MainTex", texture1);
                Mat.SetTexture("_Mask", Global.uiMsgReceive.Rotary.yuanMask);
                SkillTex.material = Mat;
                Mat = null;
                texture1 = null;
            }
            buffer1 = null;
        }
    }
    private void StartAnim()
    {
        // Over 0.4 s the panel shrinks to almost zero while moving 200 right and 40 down. The
        // tween's oncomplete calls CloseActivate with true, so the tip lasts about 2.9 s after
        // init.
        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(0.001f, 0.001f, 1), "time", 0.4f,
            "easeType", "linear", "islocal", true, "oncomplete", "CloseActivate", "oncompleteparams", true, "oncompletetarget", gameObject));

        Vector3 pos = new Vector3(transform.localPosition.x + 200, transform.localPosition.y - 40);
        iTween.MoveTo(gameObject, iTween.Hash("position", pos, "islocal", true, "time", 0.4f, "EaseType", "linear"));
    }


    // 关闭界面
    public void CloseActivate(bool gc_clean = true)
    {
        // Closes through the UI manager, using the panel's registered name.
        AFUIManager.GetInstance().Close("activatetipspanel");
    }
}
