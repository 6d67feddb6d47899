/*
 * One mount shop offer: description, mount definition ID, need type and two parameters.
 */
namespace InterMsg
{
    public class MountShopGood
    {
        public string mDesp = string.Empty;
        public int mMountDefID;
        public int mNeedType;
        public int mParam1;
        public int mParam2;
    }
}
