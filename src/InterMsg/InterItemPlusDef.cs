/*
 * One entry of InterItemDef.mPlusA: a need type and parameter, then MaxHP and paired minimum and
 * maximum stat values.
 */
namespace InterMsg
{
    public class InterItemPlusDef
    {
        public int mNeedType;
        public int mNeedParam1;
        public int MaxHP;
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
    }
}
