// Stand-in for what the game server remembers of a character's lottery wheel: the draws left, the prizes drawn but not yet given, and the draw records (time, text).
using System.Collections.Generic;

namespace GameServer
{
    public class LuckWheelState
    {
        public int draws;
        public readonly List<World.StartItem> pending = new List<World.StartItem>();
        public readonly List<KeyValuePair<string, string>> records = new List<KeyValuePair<string, string>>();
    }
}
