// Stand-in for the game server's treasure dig (宝藏) table, read from world.json: each pool's prices and items, and what recovering a depot item gives.
using System.Collections.Generic;

namespace GameServer
{
    public class TreasureRule
    {
        public class Pool
        {
            public int one;
            public int ten;
            public List<int> items = new List<int>();
        }

        public Pool equip = new Pool();
        public Pool gem = new Pool();
        public List<World.StartItem> recover = new List<World.StartItem>();
    }
}
