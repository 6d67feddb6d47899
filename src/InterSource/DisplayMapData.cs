/*
 * Plain holder for one decoded map. NetLoaderMapData fills in the sizes and the per-cell grids,
 * each indexed [x, y] and sized mLogicWidth by mLogicHeight.
 */
namespace InterSource
{
    public class DisplayMapData
    {
        
        public int mVersion = 0;
        public int mLogicWidth = 0;
        public int mLogicHeight = 0;

        public int mRealWidth = 0;
        public int mRealHeight = 0;

        public int mMapMax = 0;
        public int mDefaultBlock = 0;
        
        public bool[,] mBlockData = null;

        public int[,] mBkAreaData = null;
        public int[,] mBkImgData = null;

        public int[,] mFrAreaData = null;
        public int[,] mFrImgData = null;

        /// <summary>
        /// Holds 1 where the source cover byte was exactly 64 and 0 otherwise.
        /// </summary>
        public int[,] mCoverData = null; // 用来显示半透明的遮罩
        
        
    }
}
