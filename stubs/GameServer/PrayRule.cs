// Stand-in for the game server's washing (洗炼) table, read from world.json: the gold item and price, the stone and how many, and the vcoin each locked attribute costs.
namespace GameServer
{
    public class PrayRule
    {
        public int goldItem;
        public int gold;
        public int stone;
        public int stones = 1;
        public int lockPrice;
    }
}
