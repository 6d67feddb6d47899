// Stand-in for the game server's lottery wheel table (IconTalk "luckwheel"), read from world.json: the wheel's picture, the draws a character starts with and the twelve prizes by pointer position.
using System.Collections.Generic;

namespace GameServer
{
    public class LuckWheelRule
    {
        public string picture = string.Empty;
        public int draws;
        public List<World.StartItem> prizes = new List<World.StartItem>();
    }
}
