/*
 * Shows and stores the performance-tab settings: five effect switches, a people-display limit, a
 * high/low performance mode and two music switches. Each setting is kept in PlayerPrefs, and most
 * are also copied into static fields of DisplayMap. Start reads the stored values and moves the
 * SettingsToggle groups and effect buttons to match, and the public click handlers write new
 * values back. comeback_Click restores every default. Each music change ends in ChangeMusic, which
 * recomputes the combined off flag and then calls the sound init.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectSettingPanel : MonoBehaviour
{
    /// <summary>
    /// Indexed by effect colour: 0 blue, 1 purple, 2 golden, 3 orange, 4 red. An active object
    /// means that effect is enabled, so the list needs at least five entries.
    /// </summary>
    public List<GameObject> mEffectButtonList;

    public SettingsToggle mGameMusicOpen;
    public SettingsToggle mGameMusicClose;
    public SettingsToggle mIncidentalMusicOpen;
    public SettingsToggle mIncidentalMusicClose;

    public SettingsToggle mPeopleNumHigh;
    public SettingsToggle mPeopleNumMiddle;
    public SettingsToggle mPeopleNumLow;


    public SettingsToggle mPerformanceHigh;
    public SettingsToggle mPerformanceLow;

	/// <summary>
	/// The sound toggles are synced first, then the effect buttons, then performance mode, then the
	/// people count.
	/// </summary>
	void Start () {
        CheckAllSound();



        // A missing key counts as enabled, so a fresh install shows all five effects on. Any
        // stored value other than 1 hides the button.
        if (!PlayerPrefs.HasKey("blue_effect_flag") || PlayerPrefs.GetInt("blue_effect_flag") == 1)
        {
            mEffectButtonList[0].SetActive(true);
        }
        else
        {
            mEffectButtonList[0].SetActive(false);
        }

        if (!PlayerPrefs.HasKey("purple_effect_flag") || PlayerPrefs.GetInt("purple_effect_flag") == 1)
        {
            mEffectButtonList[1].SetActive(true);
        }
        else
        {
            mEffectButtonList[1].SetActive(false);
        }

        if (!PlayerPrefs.HasKey("golden_effect_flag") || PlayerPrefs.GetInt("golden_effect_flag") == 1)
        {
            mEffectButtonList[2].SetActive(true);
        }
        else
        {
            mEffectButtonList[2].SetActive(false);
        }

        if (!PlayerPrefs.HasKey("orange_effect_flag") || PlayerPrefs.GetInt("orange_effect_flag") == 1)
        {
            mEffectButtonList[3].SetActive(true);
        }
        else
        {
            mEffectButtonList[3].SetActive(false);
        }

        if (!PlayerPrefs.HasKey("red_effect_flag") || PlayerPrefs.GetInt("red_effect_flag") == 1)
        {
            mEffectButtonList[4].SetActive(true);
        }
        else
        {
            mEffectButtonList[4].SetActive(false);
        }

        // Runs before the people-count check and rewrites the four detail flags from
        // Performance_flag.
        SetPerformance();

        // A missing key or 50 selects the high toggle, writes 50 back and copies it into
        // DisplayMap. A stored 20 or 0 selects middle or low. Any other stored value, such as -1
        // from SelectNoLimit, selects none of the three toggles here.
        if (!PlayerPrefs.HasKey("show_player_num") || PlayerPrefs.GetInt("show_player_num") == 50)
        {
            PlayerPrefs.SetInt("show_player_num", 50);//暂时缺省20修改为50
            DisplayMap.mShowPlayerNum = 50;
            mPeopleNumHigh.Set(true);
        }
        else if (PlayerPrefs.GetInt("show_player_num") == 20)
        {
            mPeopleNumMiddle.Set(true);
        }
        else if (PlayerPrefs.GetInt("show_player_num") == 0)
        {
            mPeopleNumLow.Set(true);

        }
    }

    /// <summary>
    /// 蓝色特效
    /// </summary>
    public void SelectBlue()
    {
        // All five Select methods follow this pattern. The button's current active state decides
        // the direction, and the button, the stored 0/1 flag and the DisplayMap flag are flipped
        // together so the three stay in step.
        if (mEffectButtonList[0].activeSelf)
        {
            mEffectButtonList[0].SetActive(false);
            PlayerPrefs.SetInt("blue_effect_flag", 0);
            DisplayMap.mBlueEffectFlag = false;
        }
        else
        {
            mEffectButtonList[0].SetActive(true);
            PlayerPrefs.SetInt("blue_effect_flag", 1);
            DisplayMap.mBlueEffectFlag = true;
        }
    }

    /// <summary>
    /// 紫色特效
    /// </summary>
    public void SelectPurple()
    {
        if (mEffectButtonList[1].activeSelf)
        {
            mEffectButtonList[1].SetActive(false);
            PlayerPrefs.SetInt("purple_effect_flag", 0);
            DisplayMap.mPurpleEffectFlag = false;
        }
        else
        {
            mEffectButtonList[1].SetActive(true);
            PlayerPrefs.SetInt("purple_effect_flag", 1);
            DisplayMap.mPurpleEffectFlag = true;
        }
    }

    /// <summary>
    /// 金色特效
    /// </summary>
    public void SelectGolden()
    {
        if (mEffectButtonList[2].activeSelf)
        {
            mEffectButtonList[2].SetActive(false);
            PlayerPrefs.SetInt("golden_effect_flag", 0);
            DisplayMap.mGoldenEffectFlag = false;
        }
        else
        {
            mEffectButtonList[2].SetActive(true);
            PlayerPrefs.SetInt("golden_effect_flag", 1);
            DisplayMap.mGoldenEffectFlag = true;
        }
    }

    /// <summary>
    /// 橘黄色特效
    /// </summary>
    public void SelectOrange()
    {
        if (mEffectButtonList[3].activeSelf)
        {
            mEffectButtonList[3].SetActive(false);
            PlayerPrefs.SetInt("orange_effect_flag", 0);
            DisplayMap.mOrangeEffectFlag = false;
        }
        else
        {
            mEffectButtonList[3].SetActive(true);
            PlayerPrefs.SetInt("orange_effect_flag", 1);
            DisplayMap.mOrangeEffectFlag = true;
        }
    }

    /// <summary>
    /// 红色特效
    /// </summary>
    public void SelectRed()
    {
        if (mEffectButtonList[4].activeSelf)
        {
            mEffectButtonList[4].SetActive(false);
            PlayerPrefs.SetInt("red_effect_flag", 0);
            DisplayMap.mRedEffectFlag = false;
        }
        else
        {
            mEffectButtonList[4].SetActive(true);
            PlayerPrefs.SetInt("red_effect_flag", 1);
            DisplayMap.mRedEffectFlag = true;
        }
    }
    /// <summary>
    /// 限制人数-无限制
    /// </summary>
    public void SelectNoLimit()
    {
        // Each limit method writes PlayerPrefs first, then DisplayMap.mShowPlayerNum, and only
        // then calls SetHidePlayer, so both values are already updated when that call runs. Here
        // -1 is stored for no limit.
        PlayerPrefs.SetInt("show_player_num",-1);
        DisplayMap.mShowPlayerNum = -1;
        DisplayMap.mLayerMid.SetHidePlayer();
    }

    /// <summary>
    /// 限制人数-20人
    /// </summary>
    public void SelectLimit_20()
    {
        PlayerPrefs.SetInt("show_player_num", 20);
        DisplayMap.mShowPlayerNum = 20;
        DisplayMap.mLayerMid.SetHidePlayer();
    }

    /// <summary>
    /// 限制人数-50人
    /// </summary>
    public void SelectLimit_50()
    {
        PlayerPrefs.SetInt("show_player_num", 50);
        DisplayMap.mShowPlayerNum = 50;
        DisplayMap.mLayerMid.SetHidePlayer();
    }

    /// <summary>
    /// 限制人数-0人
    /// </summary>
    public void SelectLimit_0()
    {
        PlayerPrefs.SetInt("show_player_num", 0);
        DisplayMap.mShowPlayerNum = 0;
        DisplayMap.mLayerMid.SetHidePlayer();
    }

    /// <summary>
    /// Performance_flag 1 is low mode: the four detail flags (level, oneNPC, onePlayer, hideWing)
    /// are stored as 0 and the low toggle is selected. A stored 0 is high mode, with all four
    /// stored as 1. A missing key is treated as low and written as 1. Only PlayerPrefs is written
    /// here, not the DisplayMap fields. Set(true) also runs the toggle's onChange delegates.
    /// </summary>
    void SetPerformance()
    {
        if (!PlayerPrefs.HasKey("Performance_flag") || PlayerPrefs.GetInt("Performance_flag") == 1)
        {
            PlayerPrefs.SetInt("Performance_flag", 1);
            PlayerPrefs.SetInt("level_flag", 0);
            PlayerPrefs.SetInt("oneNPC_flag", 0);
            PlayerPrefs.SetInt("onePlayer_flag", 0);
            PlayerPrefs.SetInt("hideWing_flag", 0);
            mPerformanceLow.Set(true);
        }
        else
        {
            PlayerPrefs.SetInt("Performance_flag", 0);
            PlayerPrefs.SetInt("level_flag", 1);
            PlayerPrefs.SetInt("oneNPC_flag", 1);
            PlayerPrefs.SetInt("onePlayer_flag", 1);
            PlayerPrefs.SetInt("hideWing_flag", 1);
            mPerformanceHigh.Set(true);
        }
    }

    /// <summary>
    /// The four detail helpers share one shape: store 0 or 1, set the matching DisplayMap field,
    /// then call a DisplayMap refresh with fixed arguments.
    /// </summary>
    void SelectLevel(bool value)
    {
        if (value == false)
		{
            PlayerPrefs.SetInt("level_flag", 0);
			DisplayMap.mLevelFlag = false;
		}
		else
		{
            PlayerPrefs.SetInt("level_flag", 1);
			DisplayMap.mLevelFlag = true;
		}
		DisplayMap.RefreshGhostNameLevel ();
    }

    void SelectHideWing(bool value)
    {
		if (value == false)
		{
            PlayerPrefs.SetInt("hideWing_flag", 0);
			DisplayMap.mHideWing = false;
		}
		else
		{
            PlayerPrefs.SetInt("hideWing_flag", 1);
			DisplayMap.mHideWing = true;
		}
		DisplayMap.RefreshGhostCloth (501, 2);
    }

    void SelectOneNPC(bool value)
    {
		if (value == false)
		{
            PlayerPrefs.SetInt("oneNPC_flag", 0);
			DisplayMap.mUseNPCLast = false;
		}
		else
		{
            PlayerPrefs.SetInt("oneNPC_flag", 1);
			DisplayMap.mUseNPCLast = true;
		}
        DisplayMap.RefreshGhostCloth(500, 0);
    }

    void SelectOnePlayer(bool value)
    {
        if (value == false)
        {
            PlayerPrefs.SetInt("onePlayer_flag", 0);
            DisplayMap.mUsePlayerLast = false;
        }
        else
        {
            PlayerPrefs.SetInt("onePlayer_flag", 1);
            DisplayMap.mUsePlayerLast = true;
        }
        // The player flag refreshes 501 with each second argument from 0 to 3. SelectHideWing
        // refreshes only (501, 2).
        DisplayMap.RefreshGhostCloth(501, 0);
        DisplayMap.RefreshGhostCloth(501, 1);
        DisplayMap.RefreshGhostCloth(501, 2);
        DisplayMap.RefreshGhostCloth(501, 3);
    }

	/// <summary>
	/// Restores defaults: all five effects on, low performance mode, a 50-person limit and both
	/// music channels on.
	/// </summary>
	public void comeback_Click()
	{
        mEffectButtonList[0].SetActive(true);
        mEffectButtonList[1].SetActive(true);
        mEffectButtonList[2].SetActive(true);
        mEffectButtonList[3].SetActive(true);
        mEffectButtonList[4].SetActive(true);

        PlayerPrefs.SetInt("blue_effect_flag", 1);
        PlayerPrefs.SetInt("purple_effect_flag", 1);
        PlayerPrefs.SetInt("golden_effect_flag", 1);
        PlayerPrefs.SetInt("orange_effect_flag", 1);
        PlayerPrefs.SetInt("red_effect_flag", 1);
        DisplayMap.mBlueEffectFlag = true;
        DisplayMap.mPurpleEffectFlag = true;
        DisplayMap.mGoldenEffectFlag = true;
        DisplayMap.mOrangeEffectFlag = true;
        DisplayMap.mRedEffectFlag = true;

        // The flag is written before SetPerformance so that its read takes the low branch, which
        // also rewrites the four detail flags to 0.
        PlayerPrefs.SetInt("Performance_flag", 1);
        SetPerformance();

        // Selecting the high toggle first switches off the other people toggles in its group.
        // SelectLimit_50 then stores 50 and updates DisplayMap.
        mPeopleNumHigh.Set(true);
        SelectLimit_50();

        DisplayMap.RefreshGhostNameLevel();

        // Zero means on for both channels, and isAllMusicOff is cleared. CheckAllSound then
        // selects both Open toggles and runs ChangeMusic.
        PlayerPrefs.SetInt("isAllMusicOff", 0);
        PlayerPrefs.SetInt("isIncidentalMusicOn", 0);
        PlayerPrefs.SetInt("isGameMusicOn", 0);
        CheckAllSound();
	}

    /// <summary>
    /// Acts only when the passed toggle reads on. The object name picks the mode: "1_High" stores
    /// Performance_flag 0 and turns all four detail flags on, while "2_Low" stores 1 and turns them
    /// off. Any other name does nothing.
    /// </summary>
    public void Performance_Click(SettingsToggle toggle)
    {
        if (toggle.Get())
        {
            switch (toggle.gameObject.name)
            {
                case "1_High":
                    PlayerPrefs.SetInt("Performance_flag", 0);
                    SelectLevel(true);
                    SelectHideWing(true);
                    SelectOneNPC(true);
                    SelectOnePlayer(true);
                    break;
                case "2_Low":
                    PlayerPrefs.SetInt("Performance_flag", 1);
                    SelectLevel(false);
                    SelectHideWing(false);
                    SelectOneNPC(false);
                    SelectOnePlayer(false);
                    break;
            }
        }
    }

    /// <summary>
    /// Object names map to counts: "1_High" to 50, "2_Middle" to 20 and "3_Low" to 0. No name here
    /// maps to -1.
    /// </summary>
    public void PeopleNum_Click(SettingsToggle toggle)
    {
        if (toggle.Get())
        {
            switch (toggle.gameObject.name)
            {
                case "1_High":
                    SelectLimit_50();
                    break;
                case "2_Middle":
                    SelectLimit_20();
                    break;
                case "3_Low":
                    SelectLimit_0();
                    break;
            }
        }
    }
    /// <summary>
    /// GetInt returns 0 for a missing key, so a fresh install selects both Open toggles. A stored
    /// value other than 0 or 1 selects neither toggle for that channel.
    /// </summary>
    void CheckAllSound()
    {
        if (PlayerPrefs.GetInt("isGameMusicOn") == 0)
        {
            mGameMusicOpen.Set(true);
        }
        else if (PlayerPrefs.GetInt("isGameMusicOn") == 1)
        {
            mGameMusicClose.Set(true);
        }
        if (PlayerPrefs.GetInt("isIncidentalMusicOn") == 0)
        {
            mIncidentalMusicOpen.Set(true);
        }
        else if (PlayerPrefs.GetInt("isIncidentalMusicOn") == 1)
        {
            mIncidentalMusicClose.Set(true);
        }

        ChangeMusic();
    }
    /// <summary>
    /// "1_Open" stores 0 and "2_Close" stores 1, so 0 means this music is on. A toggle that reads
    /// off returns early without storing anything.
    /// </summary>
    public void GameMusic_Click(SettingsToggle toggle)
    {
        if (!toggle.Get())
        {
            return;
        }

        switch (toggle.gameObject.name)
        {
            case "1_Open":
                PlayerPrefs.SetInt("isGameMusicOn", 0);
                break;
          
                  case "2_Close":
                PlayerPrefs.SetInt("isGameMusicOn", 1);
                break;
        }

        ChangeMusic();
    }

    public void IncidentalMusic_Click(SettingsToggle toggle)
    {
        if (!toggle.Get())
        {
            return;
        }

        switch (toggle.gameObject.name)
        {
            case "1_Open":
                PlayerPrefs.SetInt("isIncidentalMusicOn", 0);
                break;
            case "2_Close":
                PlayerPrefs.SetInt("isIncidentalMusicOn", 1);
                break;
        }

        ChangeMusic();
    }

  

    /// <summary>
    /// isAllMusicOff becomes 1 only when both channels are stored as 1. For example, game 1 with
    /// incidental 0 gives 0. SoundInit is called each time, after the combined flag has been
    /// stored.
    /// </summary>
    void ChangeMusic()
    {
        if (PlayerPrefs.GetInt("isIncidentalMusicOn") == 1 && PlayerPrefs.GetInt("isGameMusicOn") == 1)
        {
            PlayerPrefs.SetInt("isAllMusicOff", 1);
        }
        else
        {
            PlayerPrefs.SetInt("isAllMusicOff", 0);
        }
        Global.uiMsgReceive.SoundInit();

       
    }
    public void ButtonSound()
    {
        Global.OpenCloseSound();
    }
}
