/*
 * Per-level mount training stats, returned by InterGhost.GetMountTrainAttributeInfo.
 */
namespace InterMsg
{
    public class MountTrainAttributeInfo
    {
        public int mHpMax;
        public int mMpMax;
        public int mAC;
        public int mACMax;
        public int mMAC;
        public int mMACMax;
    }
}
