// Stand-in for the game server's mount tables, read from world.json: a new character's mount state, the train levels, the grades with the mount each gives and the cost to pass it, feeding and the appearance list.
using System.Collections.Generic;
using InterMsg;

namespace GameServer
{
    public class MountRule
    {
        public class Grade
        {
            public int mount;
            public int item;
            public int count;
            public int vcoin;
        }

        public MountSystem start = new MountSystem();
        public List<MountTrainAttributeInfo> levels = new List<MountTrainAttributeInfo>();
        public List<Grade> grades = new List<Grade>();
        public int feedItem;
        public int feedExp;
        public int feed10;
        public int feed50;
        public List<MountShopGood> shop = new List<MountShopGood>();

        public void Start(InterGhost ghost, List<InterMountDef> defs)
        {
            ghost.mMountSystem = new MountSystem { mActivatedMount = start.mActivatedMount, mLevel = start.mLevel, mNowExp = start.mNowExp, mNextExp = start.mNextExp };
            for (int i = 0; i < levels.Count; i++)
            {
                ghost.mMountTrainAttributes[i + 1] = levels[i];
            }
            InterMountDef def = defs.Find(d => d.mTypeID == start.mActivatedMount);
            if (def != null)
            {
                ghost.mMounts[def.mTypeID] = new InterMount { mMountDefID = def.mTypeID };
                ghost.mMount = def.mResource_id;
            }
            ghost.mMountShowInfo = Show(ghost, defs);
        }

        public int GradeOf(InterGhost ghost)
        {
            return grades.FindLastIndex(g => ghost.IsMountActivated(g.mount)) + 1;
        }

        public MountShowInfo Show(InterGhost ghost, List<InterMountDef> defs)
        {
            MountTrainAttributeInfo train = ghost.GetMountTrainAttributeInfo(ghost.mMountSystem.mLevel) ?? new MountTrainAttributeInfo();
            InterMountDef def = defs.Find(d => d.mTypeID == ghost.mMountSystem.mActivatedMount) ?? new InterMountDef();
            return new MountShowInfo
            {
                mHp = train.mHpMax + def.mAdd_hp, mMp = train.mMpMax + def.mAdd_mp, mAC = train.mAC + def.mAdd_ac, mACMax = train.mACMax + def.mAdd_acmax, mMAC = train.mMAC + def.mAdd_mac, mMACMax = train.mMACMax + def.mAdd_macmax,
                mHPPres = def.mAdd_hp_pres, mMPPres = def.mAdd_mp_pres, mACPres = def.mAdd_ac_pres, mMACPres = def.mAdd_mac_pres
            };
        }
    }
}
