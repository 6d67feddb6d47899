/*
 * Four pairs of hold type and hold level fields for one equipment bar position, mPosID.
 */
namespace InterMsg
{
    public class EquipBarGemInfo
    {
        public int mPosID;
        public int mHoldType1;
        public int mHoldType2;
        public int mHoldType3;
        public int mHoldType4;
        public int mHoldLevel1;
        public int mHoldLevel2;
        public int mHoldLevel3;
        public int mHoldLevel4;
    }
}
