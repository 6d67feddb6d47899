// Stand-in for the game server's stripping (剥离) table, read from world.json: the shown success rate, the gold item and price, the level needed and the first stone given back (one more per enhancement level).
namespace GameServer
{
    public class ExtractRule
    {
        public int rate = 100;
        public int goldItem;
        public int gold;
        public int level;
        public int stone;
    }
}
