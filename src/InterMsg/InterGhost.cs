/*
 * Data holder for one ghost: position, stats, appearance IDs, trade, guild and level fields, plus
 * untyped dictionaries for items, skills, status, friends, trade items and group members. The
 * mount helpers read the mount dictionaries: mMounts is keyed by mount definition ID, and
 * mMountSystem.mActivatedMount selects one entry. Each lookup returns null instead of throwing
 * when its key is absent.
 */
using System.Collections.Generic;

namespace InterMsg
{
    public class InterGhost
    {
        public uint mID;
        public int mType;
        public int mDir;
        public int mX;
        public int mY;
        public int mHp;
        public int mMaxHp;
        public int mMp;
        public int mMaxMp;
        public int mLevel;
        public int mRebornLevel;
        public int mJob;
        public int mGender;
        public int mGhostJob;
        public int mGhostGender;
        public int mDead;
        public int mNameColor;
        public int mNameHeight;
        public int mNpcShowFlags;
        public int mPKState;
        public int mPKValue;
        public int mVip;
        public int mCloth;
        public int mWeapon;
        public int mWing;
        public int mMount;
        public int mGemStone;
        public int mInsignia;
        public int mUpgradeCount;
        public int mTeXiao;
        public int mEquipEffect;
        public int mZhanShenSpecial;
        public int mAllce;
        public int mTeamID;
        public int mGroupID;
        public int mGuildTitle;
        public int mGuildSet;
        public int MemberDonation;
        public int GuildDonation;
        public int mGameMoney;
        public int mGameMoneyBind;
        public int mVCoin;
        public int mVCoinBind;
        public int mLoadtime;
        public int mAttackMode;
        public int mExperience;
        public int mExperienceNext;
        public int mLuckyValue;
        public int mZhenqi;
        public int mShenshi;
        public int mDodge;
        public int mAccuracy;
        public int mCritRate;
        public int mAC;
        public int mMaxAC;
        public int mMAC;
        public int mMaxMAC;
        public int mDC;
        public int mMaxDC;
        public int mMC;
        public int mMaxMC;
        public int mSC;
        public int mMaxSC;
        public int mAttackSpeed;
        public int mDepotSlotAdd;
        public int mTradeGameMoney;
        public int mTradeVcoin;
        public int mTradeDesGameMoney;
        public int mTradeDesVcoin;
        public int mTradeDesLevel;
        public int mTradeDesSubmit;
        public int yuanshenlevel;
        public int yuanshenhplevel;
        public int yuanshenaclevel;
        public int yuanshenacmaxlevel;
        public int yuanshenmaclevel;
        public int yuanshenmacmaxlevel;
        public int yuanshenpower1level;
        public int yuanshenpower2level;
        public bool mSpecialMonster;
        /// <summary>
        /// Strings start empty rather than null, so they can be concatenated or compared before any
        /// data is set.
        /// </summary>
        public string mName = string.Empty;
        public string mNamePre = string.Empty;
        public string mNamePro = string.Empty;
        public string mTeamName = string.Empty;
        public string mGuildName = string.Empty;
        public string mTradeTarget = string.Empty;
        public string mGroupLeader = string.Empty;
        /// <summary>
        /// Keys and values are untyped. GemsPopup locks this dictionary on the main character while
        /// it enumerates, casts each value to InterItem and skips anything else.
        /// </summary>
        public Dictionary<object, object> mItems = new Dictionary<object, object>();
        public Dictionary<object, object> mSkills = new Dictionary<object, object>();
        public Dictionary<object, object> mStatus = new Dictionary<object, object>();
        public Dictionary<object, object> mFriends = new Dictionary<object, object>();
        public Dictionary<object, object> mDesTradeItems = new Dictionary<object, object>();
        public Dictionary<object, object> mGroupMembers = new Dictionary<object, object>();
        public Dictionary<object, object> mInfoItems = new Dictionary<object, object>();
        public Dictionary<int, EquipGemInfo> mEquipGemInfoDic = new Dictionary<int, EquipGemInfo>();
        public Dictionary<int, MountShopInfo> mMountShopInfoDic = new Dictionary<int, MountShopInfo>();
        /// <summary>
        /// Keyed by mount definition ID. IsMountActivated counts a mount as activated exactly when
        /// its ID is a key here.
        /// </summary>
        public Dictionary<int, InterMount> mMounts = new Dictionary<int, InterMount>();
        public Dictionary<int, MountTrainAttributeInfo> mMountTrainAttributes = new Dictionary<int, MountTrainAttributeInfo>();
        /// <summary>
        /// A single mount record kept apart from mMounts. None of the methods here read it.
        /// </summary>
        public InterMount mInfoMounts;
        /// <summary>
        /// mMountSystem and mMountShowInfo are created with the ghost, so GetActivatedMount can
        /// read mMountSystem without a null check.
        /// </summary>
        public MountSystem mMountSystem = new MountSystem();
        public MountShowInfo mMountShowInfo = new MountShowInfo();

        public bool IsMountActivated(int mountDefId)
        {
            return mMounts.ContainsKey(mountDefId);
        }

        /// <summary>
        /// Resolves mMountSystem.mActivatedMount through mMounts. If that ID has no entry, the
        /// result is null; the int default 0 finds nothing unless a mount is keyed 0.
        /// </summary>
        public InterMount GetActivatedMount()
        {
            InterMount mount;
            return mMounts.TryGetValue(mMountSystem.mActivatedMount, out mount) ? mount : null;
        }

        /// <summary>
        /// Training stats for a level from mMountTrainAttributes. An unknown level gives null, so
        /// callers must check the result.
        /// </summary>
        public MountTrainAttributeInfo GetMountTrainAttributeInfo(int level)
        {
            MountTrainAttributeInfo info;
            return mMountTrainAttributes.TryGetValue(level, out info) ? info : null;
        }
    }
}
