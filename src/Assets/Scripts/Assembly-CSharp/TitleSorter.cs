/*
 * Lays out the stack of labels drawn above a player's name: gang name, title, YuanShenLevel text,
 * HP texts, star, medal, ZhanShen title and main-player marker. AdjustTitle is the single entry
 * point. It reads the player's title tag from the shared ghost map, moves the headgearText
 * entries, then calls the Show helpers in a fixed order. Each label starts at a fixed height above
 * mTextName and is then lifted above whichever lower label is active, with later checks overriding
 * earlier ones. So a helper reads positions that earlier steps have just written, and reordering
 * the calls at the end of AdjustTitle changes the stacking.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AFEngine;
using InterMsg;

public class TitleSorter
{
    private static Dictionary<string,int> nn;

    public TitleSorter()
    {
    }

    /// <summary>
    /// Positions every head label for one player; mParam is both the ghost-map key and the id
    /// compared with the current ZhanShen id.
    /// </summary>
    public static void AdjustTitle(DisplayObjectPlayer player, uint mParam)
    {
        // The base point is 11 above mPlayerTitlePos; z is then set by visibility, and mounting
        // lifts y a further 29. Example: title y 100, visible and mounted gives (x, 140, -100).
        Vector3 vector = new Vector3(player.mPlayerTitlePos.x, player.mPlayerTitlePos.y + 11f, player.mPlayerTitlePos.z);
        if (player.HideObj)
        {
            vector = new Vector3(vector.x, vector.y, -0.005f);
        }
        else
        {
            vector = new Vector3(vector.x, vector.y, -100f);
        }
        if (player.IsOnMount())
        {
            vector = new Vector3(vector.x, vector.y + 29f, vector.z);
        }
        // Only these object types use the base point, placing the name 23 below it (117 for the
        // example above). The VIP sprite goes at the name's right edge, half the width times x
        // scale plus the name's x: width 80, scale 1 and x 0 give 40.
        if (player.mObjectType == 501 || player.mObjectType == 999 || player.mObjectType == 505 || player.mObjectType == 502 || player.mObjectType == 504)
        {
            if (player.mTextName != null)
            {
                player.mTextName.transform.localPosition = new Vector3(player.mTextName.transform.localPosition.x, vector.y - 23f, vector.z);
            }
            if (player.VipSprite != null)
            {
                player.VipSprite.transform.localPosition = new Vector3(player.mTextName.width * 0.5f * player.mTextName.transform.localScale.x + player.mTextName.transform.localPosition.x, vector.y - 23f, player.VipSprite.transform.localPosition.z);
            }
        }
        // "-1" remains when the ghost map has no entry for mParam; the helpers below treat "0" and
        // "1" as the ChengZhu/MengZhu case and "2" as the HuangCheng case.
        string titleTag = "-1";
        // The lookup holds a lock on the same dictionary object, so it is serialized with other
        // code that locks it.
        lock (Global.mInterClient.mMap.mGhosts)
        {
            if (Global.mInterClient.mMap.mGhosts.ContainsKey(mParam.ToString()))
            {
                titleTag = Global.mInterClient.mMap.mGhosts[mParam.ToString()].mNamePre;
            }
        }
        // Each headgearText key names one label; keys other than the three handled here are left
        // where they are.
        foreach (string text in player.headgearText.Keys)
        {
            GameObject gameObject = player.headgearText[text];
            string text2 = text;
            if (text2 != null)
            {
                if (!(text2 == "gangsName"))
                {
                    if (!(text2 == "title"))
                    {
                        if (text2 == "YuanShenLevel")
                        {
                            // YuanShenLevel goes 35 above the name, 30 above the gang name, or 40
                            // above the title object when the ChengZhu/MengZhu case holds, which
                            // is checked last and so wins; it uses those objects' positions as
                            // they stand when the loop reaches this key.
                            Vector3 localPosition = player.mTextName.transform.localPosition;
                            localPosition.y += 35f;
                            if (TitleSorter.IsGangsNameActive(player))
                            {
                                localPosition.y = player.GetGangsNameObj().transform.localPosition.y + 30f;
                            }
                            if (TitleSorter.IsChengZhuOrMengZhuActive(player, titleTag))
                            {
                                localPosition.y = player.GetTitleObj().transform.localPosition.y + 40f;
                            }
                            gameObject.transform.localPosition = localPosition;
                        }
                    }
                    else if (titleTag.Equals("0") || titleTag.Equals("1"))
                    {
                        // The title label is moved here only for tags "0" and "1": 35 above the
                        // name, or 44 above the gang name when one exists. A tag "2" title is
                        // placed by ShowHuangChengMember instead.
                        Vector3 localPosition2 = player.mTextName.transform.localPosition;
                        localPosition2.y += 35f;
                        if (TitleSorter.IsGangsNameActive(player))
                        {
                            localPosition2.y = player.GetGangsNameObj().transform.localPosition.y + 44f;
                        }
                        gameObject.transform.localPosition = localPosition2;
                    }
                }
                else
                {
                    // The gang name sits a fixed 22 above the name text, the lowest label in the
                    // stack.
                    Vector3 localPosition3 = player.mTextName.transform.localPosition;
                    localPosition3.y += 22f;
                    gameObject.transform.localPosition = localPosition3;
                }
            }
        }
        // These calls must keep this order: ShowStar reads YuanshenLevel, ShowZhanShen reads
        // setStar, ShowHuangChengMember reads the ZhanShen title, and ShowMainPoint reads all of
        // them.
        TitleSorter.ShowHPBar(player);
        TitleSorter.ShowStar(player, titleTag);
        TitleSorter.ShowMedal(player);
        TitleSorter.ShowZhanShen(player, mParam);
        TitleSorter.ShowHuangChengMember(player, titleTag);
        TitleSorter.ShowMainPoint(player, titleTag);
    }

    /// <summary>
    /// Places the two HP texts found by name in HpText; entries that are inactive are not moved.
    /// </summary>
    private static void ShowHPBar(DisplayObjectPlayer player)
    {
        for (int i = 0; i < player.HpText.Count; i++)
        {
            if (player.HpText[i].name == "HP" && player.HpText[i].activeSelf)
            {
                // "HP" sits at x 25.6, 14 above the HPBar at whatever position the bar holds now,
                // so if "HP" precedes "HPBar" in the list it follows the bar's position from
                // before this call.
                Vector3 localPosition = player.mTextName.transform.localPosition;
                localPosition.x = 25.6f;
                localPosition.y = TitleSorter.GetHpBarTransform(player).localPosition.y + 14f;
                player.HpText[i].transform.localPosition = localPosition;
            }
            else if (player.HpText[i].name.Equals("HPBar") && player.HpText[i].activeSelf)
            {
                // The bar goes at x -32.44, 16 above the name, or 14 above the gang name when that
                // key exists.
                Vector3 localPosition2 = player.mTextName.transform.localPosition;
                localPosition2.x = -32.44f;
                localPosition2.y += 16f;
                if (TitleSorter.IsGangsNameActive(player))
                {
                    localPosition2.y = player.GetGangsNameObj().transform.localPosition.y + 14f;
                }
                player.HpText[i].transform.localPosition = localPosition2;
            }
        }
    }

    /// <summary>
    /// Heights: 35 above the name or gang name, 40 above a ChengZhu/MengZhu title, 30 above
    /// YuanShenLevel; the last active check wins. Example: gang name at 50 and YuanShenLevel at 85
    /// give 115.
    /// </summary>
    private static void ShowStar(DisplayObjectPlayer player, string titleTag)
    {
        if (!player.isSetStar)
        {
            return;
        }
        Vector3 localPosition = player.mTextName.transform.localPosition;
        localPosition.y += 35f;
        if (TitleSorter.IsGangsNameActive(player))
        {
            localPosition.y = player.GetGangsNameObj().transform.localPosition.y + 35f;
        }
        if (TitleSorter.IsChengZhuOrMengZhuActive(player, titleTag))
        {
            localPosition.y = player.GetTitleObj().transform.localPosition.y + 40f;
        }
        if (TitleSorter.IsYuanShenActive(player))
        {
            localPosition.y = player.YuanshenLevel.transform.localPosition.y + 30f;
        }
        player.setStar.transform.localPosition = localPosition;
    }

    private static void ShowMedal(DisplayObjectPlayer player)
    {
        // The medal is pinned 8 left of the name's right edge, 3 above the name and 0.001 lower in
        // z; its scale is reset to 70 on every call.
        if (player.MedalSprite.gameObject.activeSelf && player.mTextName != null)
        {
            player.MedalSprite.transform.localPosition = new Vector3(player.mTextName.width * 0.5f * player.mTextName.transform.localScale.x + player.mTextName.transform.localPosition.x - 8f, player.mTextName.transform.localPosition.y + 3f, player.mTextName.transform.localPosition.z - 0.001f);
            player.MedalSprite.transform.localScale = new Vector2(70f, 70f);
        }
    }

    private static void ShowZhanShen(DisplayObjectPlayer player, uint mParam)
    {
        // Uses the shared GameMsgReceive title when this player is the current ZhanShen and that
        // title exists; otherwise it uses the player's own special title, if any.
        if (mParam == GameMsgReceive.ZhanShenID && GameMsgReceive.ZhanShenTitle != null)
        {
            TitleSorter.AdjustZhanShenPos(mParam, GameMsgReceive.ZhanShenTitle.transform, player);
        }
        else if (player.mZhanShenSpecialTitle != null)
        {
            TitleSorter.AdjustZhanShenPos(mParam, player.mZhanShenSpecialTitle.transform, player);
        }
    }

    private static void AdjustZhanShenPos(uint zhanShenID, Transform zhanshenTransform, DisplayObjectPlayer objPlayer)
    {
        // Does nothing unless the middle layer holds an object for zhanShenID and a transform was
        // given; the title tag is looked up again for that id.
        DisplayObjectPlayer displayObjectPlayer = (DisplayObjectPlayer)DisplayMap.mLayerMid.find_object(zhanShenID);
        if (displayObjectPlayer == null || zhanshenTransform == null)
        {
            return;
        }
        string titleTag = "-1";
        lock (Global.mInterClient.mMap.mGhosts)
        {
            if (Global.mInterClient.mMap.mGhosts.ContainsKey(zhanShenID.ToString()))
            {
                titleTag = Global.mInterClient.mMap.mGhosts[zhanShenID.ToString()].mNamePre;
            }
        }
        // Stacking: 40 above the name or gang name, 45 above a ChengZhu/MengZhu title, then 35
        // above YuanShenLevel or the star; the star is checked last, so it wins when set.
        Vector3 localPosition = objPlayer.mTextName.transform.localPosition;
        localPosition.y += 40f;
        if (TitleSorter.IsGangsNameActive(objPlayer))
        {
            localPosition.y = objPlayer.GetGangsNameObj().transform.localPosition.y + 40f;
        }
        if (TitleSorter.IsChengZhuOrMengZhuActive(objPlayer, titleTag))
        {
            localPosition.y = objPlayer.GetTitleObj().transform.localPosition.y + 45f;
        }
        if (TitleSorter.IsYuanShenActive(objPlayer))
        {
            localPosition.y = objPlayer.YuanshenLevel.transform.localPosition.y + 35f;
        }
        if (objPlayer.isSetStar)
        {
            localPosition.y = objPlayer.setStar.transform.localPosition.y + 35f;
        }
        zhanshenTransform.localPosition = localPosition;
    }

    private static void ShowHuangChengMember(DisplayObjectPlayer player, string titleTag)
    {
        // Runs only for a title entry with tag "2" and moves that title label itself: 37 above the
        // name or gang name, 30 above YuanShenLevel or star, 33 above the ZhanShen title, the last
        // active one winning.
        if (!TitleSorter.IsHuangChengMemberActive(player, titleTag))
        {
            return;
        }
        Vector3 localPosition = player.mTextName.transform.localPosition;
        localPosition.y += 37f;
        if (TitleSorter.IsGangsNameActive(player))
        {
            localPosition.y = player.GetGangsNameObj().transform.localPosition.y + 37f;
        }
        if (TitleSorter.IsChengZhuOrMengZhuActive(player, titleTag))
        {
            localPosition.y = player.GetTitleObj().transform.localPosition.y + 40f;
        }
        if (TitleSorter.IsYuanShenActive(player))
        {
            localPosition.y = player.YuanshenLevel.transform.localPosition.y + 30f;
        }
        if (player.isSetStar)
        {
            localPosition.y = player.setStar.transform.localPosition.y + 30f;
        }
        if (TitleSorter.IsZhanShenActive(player))
        {
            localPosition.y = GameMsgReceive.ZhanShenTitle.transform.localPosition.y + 33f;
        }
        player.headgearText["title"].transform.localPosition = localPosition;
    }

    private static void ShowMainPoint(DisplayObjectPlayer player, string titleTag)
    {
        // Only the main player gets this marker, lifted over every active label in the order used
        // above.
        if (!player.mIsMain)
        {
            return;
        }
        Vector3 localPosition = player.mTextName.transform.localPosition;
        localPosition.y += 35f;
        if (TitleSorter.IsGangsNameActive(player))
        {
            localPosition.y = player.GetGangsNameObj().transform.localPosition.y + 35f;
        }
        if (TitleSorter.IsChengZhuOrMengZhuActive(player, titleTag))
        {
            localPosition.y = player.GetTitleObj().transform.localPosition.y + 35f;
        }
        if (TitleSorter.IsYuanShenActive(player))
        {
            localPosition.y = player.YuanshenLevel.transform.localPosition.y + 25f;
        }
        if (player.isSetStar)
        {
            localPosition.y = player.setStar.transform.localPosition.y + 25f;
        }
        if (TitleSorter.IsZhanShenActive(player))
        {
            localPosition.y = GameMsgReceive.ZhanShenTitle.transform.localPosition.y + 20f;
        }
        // The tag "2" title is checked last, so it wins. Example: star at 120 with no later label
        // active gives y 145. z -150 sets the marker apart in depth.
        if (TitleSorter.IsHuangChengMemberActive(player, titleTag))
        {
            localPosition.y = player.GetTitleObj().transform.localPosition.y + 30f;
        }
        localPosition.z = -150f;
        player.mMainPlayerTitle.transform.localPosition = localPosition;
    }

    /// <summary>
    /// The key's presence counts as active; the object's activeSelf is not checked.
    /// </summary>
    private static bool IsGangsNameActive(DisplayObjectPlayer player)
    {
        return player.headgearText.ContainsKey("gangsName");
    }

    /// <summary>
    /// Unlike the key-based checks, this also requires the HPBar object to be active.
    /// </summary>
    private static bool IsHpBarActive(DisplayObjectPlayer player)
    {
        for (int i = 0; i < player.HpText.Count; i++)
        {
            if (player.HpText[i].name.Equals("HPBar") && player.HpText[i].activeSelf)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first entry named "HPBar", active or not, and null when there is none.
    /// </summary>
    private static Transform GetHpBarTransform(DisplayObjectPlayer player)
    {
        for (int i = 0; i < player.HpText.Count; i++)
        {
            if (player.HpText[i].name == "HPBar")
            {
                return player.HpText[i].transform;
            }
        }
        return null;
    }

    /// <summary>
    /// True only with a title entry and tag "0" or "1".
    /// </summary>
    private static bool IsChengZhuOrMengZhuActive(DisplayObjectPlayer player, string titleTag)
    {
        return player.headgearText.ContainsKey("title") && (titleTag.Equals("0") || titleTag.Equals("1"));
    }

    private static bool IsYuanShenActive(DisplayObjectPlayer player)
    {
        return player.headgearText.ContainsKey("YuanShenLevel");
    }

    /// <summary>
    /// Compares the player's own mParam with the current ZhanShen id and requires the shared title
    /// to exist.
    /// </summary>
    private static bool IsZhanShenActive(DisplayObjectPlayer player)
    {
        return player.mParam == GameMsgReceive.ZhanShenID && GameMsgReceive.ZhanShenTitle != null;
    }

    /// <summary>
    /// True only with a title entry and tag "2".
    /// </summary>
    private static bool IsHuangChengMemberActive(DisplayObjectPlayer player, string titleTag)
    {
        return player.headgearText.ContainsKey("title") && titleTag.Equals("2");
    }

    private static bool IsGhostMainCharacter(DisplayObjectPlayer player)
    {
        return player.mParam == Global.mInterClient.mMainCharacter.mID;
    }

}
