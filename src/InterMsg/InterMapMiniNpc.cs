/*
 * An NPC name with its X and Y coordinates, listed in InterMap.mMiniNpc.
 */
namespace InterMsg
{
    public class InterMapMiniNpc
    {
        public string mNpcName = string.Empty;
        public int mX;
        public int mY;
    }
}
