// Stand-in for one mail kept by the game servers for a character.
using System.Collections.Generic;
using InterMsg;

namespace GameServer
{
    public class Mail
    {
        public int Index;
        public string Title = string.Empty;
        public string Content = string.Empty;
        public int Time;
        public int State;
        public bool Taken;
        public List<InterItem> Items = new List<InterItem>();
    }
}
