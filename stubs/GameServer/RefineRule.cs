// Stand-in for the game server's refine (精炼) table, read from world.json: the 神装碎片 stone and how many it takes for each level a 神器/神甲 rises.
namespace GameServer
{
    public class RefineRule
    {
        public int stone;
        public int perLevel = 1;
    }
}
