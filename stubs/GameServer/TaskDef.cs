// Stand-in for a task of the game server's world data: who gives it, who finishes it, its task-list text, its dialogs and rewards.
using System.Collections.Generic;

namespace GameServer
{
    public class TaskDef
    {
        public int id;
        public string name = string.Empty;
        public string npc = string.Empty;
        public string finishNpc = string.Empty;
        public string label = string.Empty;
        public string offer = string.Empty;
        public string finish = string.Empty;
        public List<World.StartItem> rewards = new List<World.StartItem>();
    }
}
