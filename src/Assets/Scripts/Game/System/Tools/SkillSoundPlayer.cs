/// <summary>
/// 技能音效播放器
/// </summary>
using System;
using UnityEngine;
/// <summary>
/// 技能音效播放类
/// </summary>
public class SkillSoundPlayer
{
    /// <summary>
    /// Resets all three audio sources to full volume before choosing a clip, so each sound starts
    /// at 1.0 whatever an earlier call left. Only _mHeroSound is checked for null. Skill IDs with
    /// no case here play nothing, unlike PlaySkillSound, which has a default clip.
    /// </summary>
    public void PlayeZhanShiSound(DisplayObjectPlayer player, int skillID)
    {
        player._AttackSound.GetComponent<AudioSource>().volume = 1.0f;
        if (player._mHeroSound != null)
            player._mHeroSound.GetComponent<AudioSource>().volume = 1.0f;
        player._SkillSound.GetComponent<AudioSource>().volume = 1.0f;
        switch (skillID)
        {
            case 100:      //冰消技能号为100（烈火技能音效）
                player._AttackSound.PlaySound(1201);
                break;
            case 102:     //冰缓技能号为102（狂兽技能音效）
                // Plays only when the hero sound source exists and mGender equals one of the two
                // checked values. Any other mGender value plays nothing.
                if (player._mHeroSound != null)
                {
                    if (player.mGender == 200)
                    {
                        player._mHeroSound.PlaySound(1111);
                    }
                    if (player.mGender == 201)
                    {
                        player._mHeroSound.PlaySound(1112);
                    }
                }
                break;
            case 104:     //播放的音效是：劈杀剑法
                player._SkillSound.PlaySound(56);
                break;
            case 103:     //练气技能号为103（合击暴击）
                player._SkillSound.PlaySound(1132);
                break;
            case 106:     //斗气技能号为106（火球暴击）
                player._SkillSound.PlaySound(2003);
                // This case does more than play a sound: it also sets the player's Action to 10.
                // Callers that use 106 get that state change too.
                player.mPlayer.Action = 10;
                break;
            case 107:
                player._SkillSound.PlaySound(1132);
                break;
        }
    }

    /// <summary>
    /// Uses only the skill sound source, and every call plays something, because unlisted IDs fall
    /// to the default clip. Stacked case labels share one clip, so changing a shared clip affects
    /// every skill in the group.
    /// </summary>
    public void PlaySkillSound(DisplayObjectPlayer player, int skillID)
    {
        SkillSound skillSound = player._SkillSound;
        skillSound.GetComponent<AudioSource>().volume = 1.0f;

        switch (skillID)
        {
            case 901:                       //端炮
                skillSound.PlaySound(2003);
                break;
            //法师
            case 405:                       //寒冰掌
                skillSound.PlaySound(10105);
                break;
            case 406:                       //寒冰掌
                skillSound.PlaySound(10106);
                break;
            // The three IDs fall through to one clip; moving one of them needs its own case and
            // break.
            case 401:                       //魔法盾
            case 408:                       //冰咆哮
            case 504:                       //冰霜群雨
                skillSound.PlaySound(10108);
                break;
            case 410:                       //地狱火
                skillSound.PlaySound(10110);
                break;
            case 411:                       //火墙
            case 900:                       //铁抱剑
            case 902:                       //驱邪剑术
                skillSound.PlaySound(10111);
                break;
            case 412:                       //火球暴击
                skillSound.PlaySound(10112);
                break;
            case 414:                       //雷击术
                skillSound.PlaySound(10114);
                break;
            //道士
            case 506:                       //攻击1 
            case 507:                       //攻击2
                skillSound.PlaySound(10206);
                break;
            case 509:                       //坚甲符
                skillSound.PlaySound(10208);
                break;
            case 508:                       //施毒术
                skillSound.PlaySound(10209);
                break;
            case 501:                       //铁布衫
            case 512:                       //噬灵
                skillSound.PlaySound(10212);
                break;
            case 503:                       //召唤骷髅
            case 514:                       //群体召唤
                skillSound.PlaySound(10214);
                break;
            case 409:                       //神圣战甲术
                skillSound.PlaySound(10218);
                break;
            // Any skill ID not matched above lands here, including unknown or zero IDs.
            default:                        //播放默认攻击音效
                skillSound.PlaySound(2000);
                break;
        }
    }
}
