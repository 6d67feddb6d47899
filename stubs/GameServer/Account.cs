// Stand-in for an account on the game servers: its login name and its characters.
using System.Collections.Generic;
using InterMsg;

namespace GameServer
{
    public class Account
    {
        public string Name = string.Empty;
        public List<InterGhost> Characters = new List<InterGhost>();
    }
}
