// Stand-in for the game server's enhancement table, read from world.json: the stone of the first level (one more per level), how many, the gold, what one level adds and the vcoin that buys a missing stone.
namespace GameServer
{
    public class UpgradeRule
    {
        public int stone;
        public int stones = 1;
        public int gold;
        public int goldItem;
        public int stonePrice;
        public int power;
        public int attack;
        public int defence;
    }
}
