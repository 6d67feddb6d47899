/*
 * Turns one status entry on a displayed object into a buff icon with tip text, and into visual
 * flags on that object. Buff_Hander switches on the status type i. For the main character (isMain)
 * it builds a text from ns.param and passes an icon key, the type, the text and ns.dura to the
 * shared BuffController. It calls BuffItemChange when ChangeBuff is true and CreateBuffItem
 * otherwise. Some types set colour or freeze flags on obj whether or not isMain is set. The
 * mMofadun argument comes back unchanged except for type 0.
 */
using UnityEngine;
using System;
using InterMsg;

public class BuffSelector
{
    /// <summary>
    /// The controller given to the constructor; every icon call in Buff_Hander goes through it.
    /// </summary>
    private BuffController Buff;

    public BuffSelector(BuffController buff)
    {
        Buff = buff;
    }

    /// <summary>
    /// Returns true only for type 0 when obj had no shield flag yet. Type 0 on an object already
    /// flagged returns false, and every other type returns mMofadun as passed. Types with no case,
    /// such as 19, 21, 22, 25, 26, 36 or 50, do nothing.
    /// </summary>
    public bool Buff_Hander(bool isMain, int i, InterStatus ns, DisplayPixesObject obj, bool mMofadun, bool ChangeBuff)
    {
        string mPromptString = string.Empty;

        switch (i)
        {

            //型  魔法盾  type:0
            case 0:
                // The first type-0 status flags obj and reports true; a repeat finds obj.mMofadun
                // already set and reports false. Nothing in this method clears the object's flag.
                if (obj.mMofadun)
                {
                    mMofadun = false;
                }
                else
                {
                    mMofadun = true;
                    obj.mMofadun = true;
                }
                if (isMain)
                {
                    // One icon key can serve several types (buff8 serves types 3, 8, 29 and 42;
                    // buff13 serves types 2, 9, 30 and 43); the type argument i tells them apart.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff0", i, PromptString.cStatusFashenlindun, ns.dura);
                    else
                        Buff.CreateBuffItem("buff0", i, PromptString.cStatusFashenlindun, ns.dura);
                }
            
                break;

            //型  隐身  type:1
            case 1:
                // Types 1 and 16 share icon key buff2, but only type 1 sets the transparency flag
                // on obj.
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff2", i, PromptString.cStatusYingshen, ns.dura);
                    else
                        Buff.CreateBuffItem("buff2", i, PromptString.cStatusYingshen, ns.dura);
                }
                // Set even when isMain is false, so other characters get this flag too.
                obj.mAlphaColor = true; //这里要注意一下,取消隐身需要  obj.mAlphaColor = false;
                break;
            //型  魔法盾  type:2
            case 2:
                if (isMain)
                { 
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff13", i, PromptString.cStatusMoshenpihu, ns.dura);
                    else
                        Buff.CreateBuffItem("buff13", i, PromptString.cStatusMoshenpihu, ns.dura);
                }
                break;


            //型  道神之身  type:3
            case 3:
                // Fixed prompt text: for this type param is not shown.
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff8", i, PromptString.cStatusDoushenpihu, ns.dura);
                    else
                        Buff.CreateBuffItem("buff8", i, PromptString.cStatusDoushenpihu, ns.dura);
                }
                break;


            //型  中毒  type:4
            case 4:
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff15", i, PromptString.cStatusZhongdu, ns.dura);
                    else
                        Buff.CreateBuffItem("buff15", i, PromptString.cStatusZhongdu, ns.dura);
                }
                break;
            //型  简氨防御力 type:5
            case 5:
                if (isMain)
                {
                    // Shares icon key buff15 with type 4 but uses a different text.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff15", i, PromptString.cStatusZhongduJianshaofangyu, ns.dura);
                    else
                        Buff.CreateBuffItem("buff15", i, PromptString.cStatusZhongduJianshaofangyu, ns.dura);
                }
                // Set on every object, not only the main character.
                obj.mGreenColor = true;
                break;
            //型  状态恢复  type:6
            case 6:
                if (isMain)
                {
                    mPromptString = string.Empty;
                    // param packs two bytes: the low byte is the MP amount and the next byte is
                    // the HP amount. For example, 0x1E32 gives HP 30 and MP 50; bits above the
                    // second byte are ignored.
                    int mMp = (ns.param) & 0xff;
                    int mHp = ((ns.param) & 0xff00) >> 8;

                    mPromptString += PromptString.cStatusHuifuHP + " " + mHp + " " + PromptString.cItemTipDian;
                    mPromptString += "\n" + PromptString.cStatusHuifuMP + " " + mMp + " " + PromptString.cItemTipDian;
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff16", i, mPromptString, ns.dura);
                    else
                        Buff.CreateBuffItem("buff16", i, mPromptString, ns.dura);
                }
                break;

            //型  经验倍攻  type:7
            case 7:
                if (isMain)
                {
                    // param is in hundredths of a percent, so 150 shows as 1.5% and 25 as 0.3%
                    // after rounding to one decimal.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff10", i, PromptString.cStatusExpMul + Convert.ToDouble(ns.param / 100f).ToString("0.0") + "%", ns.dura);
                    else
                        Buff.CreateBuffItem("buff10", i, PromptString.cStatusExpMul + Convert.ToDouble(ns.param / 100f).ToString("0.0") + "%", ns.dura);
                }
                break;
            //型  AC增加  type:8
            case 8:
                if (isMain)
                {
                    // Types 8 to 12 put the raw param between their label and the
                    // PromptString.cItemTipDian suffix, each with its own icon key.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff8", i, PromptString.cStatusACAdd + ns.param + PromptString.cItemTipDian, ns.dura);
                    else
                        Buff.CreateBuffItem("buff8", i, PromptString.cStatusACAdd + ns.param + PromptString.cItemTipDian, ns.dura);
                }
                break;
            //型  MaC增加  type:9
            case 9:
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff13", i, PromptString.cStatusMACAdd + ns.param + PromptString.cItemTipDian, ns.dura);
                    else
                        Buff.CreateBuffItem("buff13", i, PromptString.cStatusMACAdd + ns.param + PromptString.cItemTipDian, ns.dura);
                }
                break;
            //型  DC增加  type:10
            case 10:
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff9", i, PromptString.cStatusDCAdd + ns.param + PromptString.cItemTipDian, ns.dura);
                    else
                        Buff.CreateBuffItem("buff9", i, PromptString.cStatusDCAdd + ns.param + PromptString.cItemTipDian, ns.dura);
                }
                break;
            //型  MC增加  type:11
            case 11:
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff12", i, PromptString.cStatusMCAdd + ns.param + PromptString.cItemTipDian, ns.dura);
                    else
                        Buff.CreateBuffItem("buff12", i, PromptString.cStatusMCAdd + ns.param + PromptString.cItemTipDian, ns.dura);
                }
                break;
            //型  SC增加  type:12
            case 12:
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff6", i, PromptString.cStatusSCAdd + ns.param + PromptString.cItemTipDian, ns.dura);
                    else
                        Buff.CreateBuffItem("buff6", i, PromptString.cStatusSCAdd + ns.param + PromptString.cItemTipDian, ns.dura);
                }
                break;
            //型  怪物掉落率提升  type:13
            case 13:
                if (isMain)
                {
                    // Uses the same hundredths scale as type 7: param 2500 shows as 25.0%.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff9", i, PromptString.cStatusMonDropAddProb + Convert.ToDouble(ns.param / 100f).ToString("0.0") + "%", ns.dura);
                    else
                        Buff.CreateBuffItem("buff9", i, PromptString.cStatusMonDropAddProb + Convert.ToDouble(ns.param / 100f).ToString("0.0") + "%", ns.dura);
                }
                break;
            //型  跑动 type:14
            case 14:
                if (isMain)
                {
                    // Icon buff5 is shared with types 34 and 47.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff5", i, PromptString.cStatusPaoDian, ns.dura);
                    else
                        Buff.CreateBuffItem("buff5", i, PromptString.cStatusPaoDian, ns.dura);
                }
                break;
            //型  无敌  type:15             改为减伤了
            case 15:
                if (isMain)
                {
                    // Also in hundredths of a percent: param 1000 shows as 10.0%.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff1", i, PromptString.cStatusWudi + Convert.ToDouble(ns.param / 100f).ToString("0.0") + "%", ns.dura);
                    else
                        Buff.CreateBuffItem("buff1", i, PromptString.cStatusWudi + Convert.ToDouble(ns.param / 100f).ToString("0.0") + "%", ns.dura);
                }
                break;
            //型  隐大  type:16
            case 16:
                if (isMain)
                {
                    // Uses the same icon as type 1, but sets no flag on obj.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff2", i, PromptString.cStatusYingshengBig, ns.dura);
                    else
                    	Buff.CreateBuffItem("buff2", i, PromptString.cStatusYingshengBig, ns.dura);
                }
                break;
            //型  死亡物品保护  type:17
            case 17:
                if (isMain)
                {
                    // Unlike types 7, 13 and 15, param is not divided here, so 5 shows as 5.0%.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff21", i, PromptString.cStatusSiwangwupingbaohu + Convert.ToDouble(ns.param).ToString("0.0") + "%", ns.dura);
                    else
                        Buff.CreateBuffItem("buff21", i, PromptString.cStatusSiwangwupingbaohu + Convert.ToDouble(ns.param).ToString("0.0") + "%", ns.dura);
                }
                break;
            //型  PK值降低  type:18
            case 18:
                if (isMain)
                {
                    // The raw param sits between two prompt strings.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff18", i, PromptString.cStatusPKDown1 + ns.param + PromptString.cStatusPKDown2, ns.dura);
                    else
                        Buff.CreateBuffItem("buff18", i, PromptString.cStatusPKDown1 + ns.param + PromptString.cStatusPKDown2, ns.dura);
                }
                break;

            //型  麻痹 type:20
            case 20:
                // Both flags after this block are set on every object, not only the main
                // character.
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff11", i, PromptString.cStatusMabi, ns.dura);
                    else
                        Buff.CreateBuffItem("buff11", i, PromptString.cStatusMabi, ns.dura);
                }
                obj.mPetrifaction = true; //这里要注意一下,麻痹结束需要  obj.mPetrifaction = false;
                obj.mGrayColor = true; 	//这里要注意一下,麻痹结束需要  obj.mGrayColor = false;
                break;

            //型  增加生命值  type:23
            case 23:
                if (isMain)
                {
                    // Types 23, 24 and 28 to 33 append the raw param straight after a fixed label,
                    // with no unit suffix.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff4", i, "增加生命值:" + ns.param, ns.dura);
                    else
                        Buff.CreateBuffItem("buff4", i, "增加生命值:" + ns.param, ns.dura);
                }
                break;
            //型  增加魔法值  type:24
            case 24:
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff12", i, "增加魔法值:" + ns.param, ns.dura);
                    else
                        Buff.CreateBuffItem("buff12", i, "增加魔法值:" + ns.param, ns.dura);
                }
                break;

            //型.倍攻2倍 type:27
            case 27:
                if (isMain)
                {
                    // param is the extra multiplier in ten-thousandths, added to 1: 5000 shows as
                    // 1.50 and 0 as 1.00.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff7", i, "多倍攻击:" + Convert.ToDouble(ns.param / 10000f + 1f).ToString("0.00") + "倍", ns.dura);
                    else
                        Buff.CreateBuffItem("buff7", i, "多倍攻击:" + Convert.ToDouble(ns.param / 10000f + 1f).ToString("0.00") + "倍", ns.dura);
                }
                break;

            //宝石精华type:28
            case 28:
                if (isMain)
                {
                    // Shares icon buff4 with type 23 and differs only in its label.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff4", i, "宝石精华增加生命值:" + ns.param, ns.dura);
                    else
                        Buff.CreateBuffItem("buff4", i, "宝石精华增加生命值:" + ns.param, ns.dura);
                }
                break;
            case 29:
                if (isMain)
                {
                    // Types 29 to 33 reuse the icons of the matching stat types 8 to 12.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff8", i, "宝石精华增加物理防御:" + ns.param, ns.dura);
                    else
                        Buff.CreateBuffItem("buff8", i, "宝石精华增加物理防御:" + ns.param, ns.dura);
                }
                break;
            case 30:
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff13", i, "宝石精华增加魔法防御:" + ns.param, ns.dura);
                    else
                        Buff.CreateBuffItem("buff13", i, "宝石精华增加魔法防御:" + ns.param, ns.dura);
                }
                break;
            case 31:
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff9", i, "宝石精华增加物理攻击:" + ns.param, ns.dura);
                    else
                        Buff.CreateBuffItem("buff9", i, "宝石精华增加物理攻击:" + ns.param, ns.dura);
                }
                break;
            case 32:
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff12", i, "宝石精华增加魔法攻击:" + ns.param, ns.dura);
                    else
                        Buff.CreateBuffItem("buff12", i, "宝石精华增加魔法攻击:" + ns.param, ns.dura);
                }
                break;
            case 33:
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff6", i, "宝石精华增加道术攻击:" + ns.param, ns.dura);
                    else
                        Buff.CreateBuffItem("buff6", i, "宝石精华增加道术攻击:" + ns.param, ns.dura);
                }
                break;

            //满级经验宝石
            case 34:
                if (isMain)
                {
                    // Fixed text; param is not shown for this type.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff5", i, "经验宝石打怪经验加成30%", ns.dura);
                    else
                        Buff.CreateBuffItem("buff5", i, "经验宝石打怪经验加成30%", ns.dura);
                }
                break;

            //未激活经验宝石
            case 35:
                if (isMain)
                {
                    // Here param is appended after the whole sentence, including its trailing
                    // colon.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff17", i, "经验宝石未激活，请穿戴在身上.:" + ns.param, ns.dura);
                    else
                        Buff.CreateBuffItem("buff17", i, "经验宝石未激活，请穿戴在身上.:" + ns.param, ns.dura);
                }
                break;


            

            //战术系统             37,38,39,
            case 37:
                // Types 37 to 39 are accepted but do nothing: no icon and no flag.
                break;
            case 38:
                break;
            case 39:
                break;
            //皇城拥有者buff 40
            case 40:
                if (isMain)
                {
                    // Divided by 100.0f with no fixed format, so param 250 shows as 2.5 and 255 as
                    // 2.55.
                    string s = "皇城荣耀：全属性提升" + ns.param / 100.0f + "%";
                    if (ChangeBuff == true)
                    {
                        Buff.BuffItemChange("buff23", i, s, ns.dura);
                    }
                    else
                    {
                        Buff.CreateBuffItem("buff23", i, s, ns.dura);
                    }
                }
                break;

            //AC多倍：Buff41
            case 41:
                if (isMain)
                {
                    // Same scale as type 27: param 20000 shows as 3.00.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff22", i, "全属性提升:" + Convert.ToDouble(ns.param / 10000f + 1f).ToString("0.00") + "倍", ns.dura);
                    else
                        Buff.CreateBuffItem("buff22", i, "全属性提升:" + Convert.ToDouble(ns.param / 10000f + 1f).ToString("0.00") + "倍", ns.dura);
                }
                break;

            //AC□Buff42：
            case 42:
                if (isMain)
                {
                    // The same param is shown as both the maximum and the minimum increase. Types
                    // 43 to 46 follow this pattern, each with its own icon.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff8", i, "最大物防提升:" + ns.param + PromptString.cItemTipDian + "\n最小物防提升:" + ns.param + PromptString.cItemTipDian, ns.dura);
                    else
                        Buff.CreateBuffItem("buff8", i, "最大物防提升:" + ns.param + PromptString.cItemTipDian + "\n最小物防提升:" + ns.param + PromptString.cItemTipDian, ns.dura);
                }
                break;
            //MAC□Buff43：
            case 43:
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff13", i, "最大魔防提升:" + ns.param + PromptString.cItemTipDian + "\n最小魔防提升:" + ns.param + PromptString.cItemTipDian, ns.dura);
                    else
                        Buff.CreateBuffItem("buff13", i, "最大魔防提升:" + ns.param + PromptString.cItemTipDian + "\n最小魔防提升:" + ns.param + PromptString.cItemTipDian, ns.dura);
                }
                break;
            //DC□Buff44：
            case 44:
                if (isMain)
                {
                    // Icon buff9 is shared here with types 10, 13 and 31.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff9", i, "最大物攻提升:" + ns.param + PromptString.cItemTipDian + "\n最小物攻提升:" + ns.param + PromptString.cItemTipDian, ns.dura);
                    else
                        Buff.CreateBuffItem("buff9", i, "最大物攻提升:" + ns.param + PromptString.cItemTipDian + "\n最小物攻提升:" + ns.param + PromptString.cItemTipDian, ns.dura);
                }
                break;
            //MC□Buff45：
            case 45:
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff12", i, "最大魔攻提升:" + ns.param + PromptString.cItemTipDian + "\n最小魔攻提升:" + ns.param + PromptString.cItemTipDian, ns.dura);
                    else
                        Buff.CreateBuffItem("buff12", i, "最大魔攻提升:" + ns.param + PromptString.cItemTipDian + "\n最小魔攻提升:" + ns.param + PromptString.cItemTipDian, ns.dura);
                }
                break;
            //SC□Buff46：
            case 46:
                if (isMain)
                {
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff6", i, "最大道攻提升:" + ns.param + PromptString.cItemTipDian + "\n最小道攻提升:" + ns.param + PromptString.cItemTipDian, ns.dura);
                    else
                        Buff.CreateBuffItem("buff6", i, "最大道攻提升:" + ns.param + PromptString.cItemTipDian + "\n最小道攻提升:" + ns.param + PromptString.cItemTipDian, ns.dura);
                }
                break;
            //烤火Buff47：
            case 47:
                if (isMain)
                {
                    // Puts a fixed label in front of type 14's prompt text and reuses its icon
                    // buff5.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff5", i, "烤火:" + PromptString.cStatusPaoDian, ns.dura);
                    else
                        Buff.CreateBuffItem("buff5", i, "烤火:" + PromptString.cStatusPaoDian, ns.dura);
                }
                break;


            //新增评级属性Buff
            //战圣所有职业攻击任性提升Buff48:
            case 48:
                if (isMain)
                {
                    // Shares icon buff24 with type 51.
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff24", i, "全职业攻击提升：" + ns.param, ns.dura);
                    else
                        Buff.CreateBuffItem("buff24", i, "全职业攻击提升：" + ns.param, ns.dura);
                }
                break;

            //VIP属性提升：
            case 49:
                if (isMain)
                {
                    // Splits param by thousands: 12345 gives mVipParam1 = 12 and mVipParam2 = 345.
                    int mVipParam1 = ns.param / 1000;     //VIP加成%
                    int mVipParam2 = ns.param - (mVipParam1 * 1000);   //VIP加成值
                    string mProptyfiestr = "VIP攻击力提升：" + mVipParam2 + "%\nVIP攻击力提升：" + mVipParam1;
                    if (ChangeBuff == true)
                        Buff.BuffItemChange("buff25", i, mProptyfiestr, ns.dura);
                    else
                        Buff.CreateBuffItem("buff25", i, mProptyfiestr, ns.dura);
                }
                break;
            //昔日荣光：
            case 51:
                if (isMain)
                {
                    // Fixed text; param is not shown for this type.
                    string s = "昔日荣光：全属性提升800%";
                    if (ChangeBuff == true)
                    {
                        Buff.BuffItemChange("buff24", i, s, ns.dura);
                    }
                    else
                    {
                        Buff.CreateBuffItem("buff24", i, s, ns.dura);
                    }
                }
                break;
            default:
                break;
        }



        // Only case 0 ever changes this value before it is returned.
        return mMofadun;
    }
}
