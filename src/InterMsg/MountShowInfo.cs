/*
 * Plain data object of public int fields, so InterWire encodes and decodes it field by field by
 * name.
 */
namespace InterMsg
{
    public class MountShowInfo
    {
        public int mHp;
        public int mMp;
        public int mAC;
        public int mACMax;
        public int mMAC;
        public int mMACMax;
        public int mHPPres;
        public int mMPPres;
        public int mACPres;
        public int mMACPres;
        public int mCritRatePres;
    }
}
