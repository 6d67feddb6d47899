/*
 * Map exit: destination map ID and name, and the source coordinates.
 */
namespace InterMsg
{
    public class InterMapConn
    {
        public string mDesMapID = string.Empty;
        public string mDesMapName = string.Empty;
        public int mFromX;
        public int mFromY;
    }
}
