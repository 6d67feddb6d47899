/*
 * Definition data for one item type, plus classifiers that work on the type ID alone. Category
 * divides the ID by 10000. Every Is test except Isshenqi compares that category with fixed numbers
 * or ranges; Isshenqi checks the shared static shenqi table instead.
 */
using System.Collections.Generic;

namespace InterMsg
{
    public class InterItemDef
    {
        /// <summary>
        /// Static, so a single table is shared by all instances. Isshenqi is true exactly for its
        /// keys.
        /// </summary>
        public static Dictionary<int, Dictionary<string, int>> shenqi = new Dictionary<int, Dictionary<string, int>>();

        public int mTypeID;
        public string mName = string.Empty;
        public string mDesp = string.Empty;
        public string mDesp2 = string.Empty;
        public int mDoAction;
        public int SubType;
        public int ZipType;
        public int mIconID;
        public int mInnerID;
        public int mResourceID;
        public int mColor;
        public int mQuality;
        public int mTeXiao;
        public int mPrice;
        public int mOverLay;
        public int mNeedType;
        public int mNeedParam;
        public int mNeedParam2;
        public int mHoldType;
        public int mCanFusion;
        public int mCanPray;
        public int mDurationMax;
        public int mLuck;
        public int mAccuracy;
        public int mCritRate;
        public int mComatEffectiveness;
        public int mMaxHp;
        public int mMaxMp;
        public int mAC;
        public int mACMax;
        public int mMAC;
        public int mMACMax;
        public int mDC;
        public int mDCMax;
        public int mMC;
        public int mMCMax;
        public int mSC;
        public int mSCMax;
        public List<InterItemPlusDef> mPlusA = new List<InterItemPlusDef>();

        public static int Category(int typeId)
        {
            // Integer division truncates: 130005 gives 13, a gem stone, and 25000 gives 2, a
            // weapon. A negative ID gives 0 or less and so counts as dissipative.
            return typeId / 10000;
        }

        public static int BagSize()
        {
            return 49;
        }

        public static bool IsPosInBag(int pos)
        {
            // Valid positions run from 0 to BagSize() minus one, which is 0 to 48.
            return pos >= 0 && pos < BagSize();
        }

        public static bool IsDissipative(int typeId)
        {
            return Category(typeId) < 2;
        }

        public static bool IsWeapon(int typeId)
        {
            return Category(typeId) == 2;
        }

        public static bool IsCloth(int typeId)
        {
            return Category(typeId) == 3;
        }

        public static bool IsMedalItems(int typeId)
        {
            return Category(typeId) == 8;
        }

        public static bool IsWingEquip(int typeId)
        {
            return Category(typeId) == 12;
        }

        public static bool IsGemStone(int typeId)
        {
            return Category(typeId) == 13;
        }

        public static bool IsYuanShenEquip(int typeId)
        {
            int c = Category(typeId);
            // Categories 15 to 22 inclusive.
            return c >= 15 && c <= 22;
        }

        public static bool IsMagicEquipment(int typeId)
        {
            return Category(typeId) == 31;
        }

        public static bool IsfashionCloth(int typeId)
        {
            return Category(typeId) == 42;
        }

        public static bool IsfashionWeapon(int typeId)
        {
            return Category(typeId) == 43;
        }

        public static bool IsFaBao(int typeId)
        {
            return Category(typeId) == 50;
        }

        public static bool IsMountEquip(int typeId)
        {
            int c = Category(typeId);
            // Categories 61 to 64 inclusive.
            return c >= 61 && c <= 64;
        }

        public static bool Isshenqi(int typeId)
        {
            return shenqi.ContainsKey(typeId);
        }

        public static bool IsEquipment(int typeId)
        {
            int c = Category(typeId);
            // Categories 2 to 12 cover weapon, cloth, medal and wing, and the remaining Is
            // categories are added on top. Dissipative categories below 2 and the shenqi table are
            // not consulted, so a shenqi type counts only if its category is listed.
            return (c >= 2 && c <= 12) || IsGemStone(typeId) || IsYuanShenEquip(typeId) || IsMagicEquipment(typeId)
                || IsfashionCloth(typeId) || IsfashionWeapon(typeId) || IsFaBao(typeId) || IsMountEquip(typeId);
        }
    }
}
