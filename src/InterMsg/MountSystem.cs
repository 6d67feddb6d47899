/*
 * Mount progress. mActivatedMount is the key that GetActivatedMount looks up in mMounts.
 */
namespace InterMsg
{
    public class MountSystem
    {
        public int mActivatedMount;
        public int mLevel;
        public int mNowExp;
        public int mNextExp;
    }
}
