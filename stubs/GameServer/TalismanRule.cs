// Stand-in for the game server's artifact (炼器) refining table, read from world.json: the price of a common and a superior refine, the experience each gives, the experience of a level and what a level adds.
namespace GameServer
{
    public class TalismanRule
    {
        public int gold;
        public int vcoin;
        public int exp;
        public int proExp;
        public int next = 100;
        public int hp;
        public int attack;
        public int defence;
    }
}
