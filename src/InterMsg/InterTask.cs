/*
 * Task record: name, short description, ID, state, four parameters and flags. The strings start
 * empty.
 */
namespace InterMsg
{
    public class InterTask
    {
        public string mName = string.Empty;
        public string mShortDesp = string.Empty;
        public int mTaskID;
        public int mState;
        public int mParam_1;
        public int mParam_2;
        public int mParam_3;
        public int mParam_4;
        public int mFlags;
    }
}
