// Stand-in for one answer of the game server to an NPC or icon talk, read from world.json: a dialog, an NPC window, a dungeon count-down, an item, a price in vcoin or a window pushed to the player.
namespace GameServer
{
    public class NpcAnswer
    {
        public string talk;
        public int window;
        public int talkid;
        public string msg = string.Empty;
        public int? countdown;
        public int item;
        public int count = 1;
        public int vcoin;
        public int push;
    }
}
