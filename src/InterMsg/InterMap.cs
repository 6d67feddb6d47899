/*
 * Map record with names, IDs, flags, safe areas, exits, minimap NPCs and ghosts.
 */
using System.Collections.Generic;

namespace InterMsg
{
    public class InterMap
    {
        public string mName = string.Empty;
        public string mMap_ID = string.Empty;
        public string mMapFile = string.Empty;
        public int mWeather;
        public int mNotmount;
        public int mOptionAutoAlive;
        public bool mRunMonster;
        public bool mRunPlayer;
        public List<int[]> mSafeAreas = new List<int[]>();
        public List<InterMapConn> mConn = new List<InterMapConn>();
        public List<InterMapMiniNpc> mMiniNpc = new List<InterMapMiniNpc>();
        public Dictionary<string, InterGhost> mGhosts = new Dictionary<string, InterGhost>();
        public Dictionary<uint, InterGhost> mMiniGhosts = new Dictionary<uint, InterGhost>();

        /// <summary>
        /// Each area is {centerX, centerY, radius} and covers a square: both offsets must be within
        /// the radius. For {10, 20, 3}, (13, 17) is inside and (14, 20) is not. With no areas the
        /// result is false, and each array needs at least three elements.
        /// </summary>
        public bool IsInSafeArea(int x, int y)
        {
            foreach (int[] area in mSafeAreas)
            {
                if (System.Math.Abs(x - area[0]) <= area[2] && System.Math.Abs(y - area[1]) <= area[2])
                {
                    return true;
                }
            }
            return false;
        }
    }
}
