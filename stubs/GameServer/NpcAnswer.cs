// Stand-in for one answer of the game server to an NPC or icon talk or to a level reached, read from world.json: a dialog, an NPC window, a dungeon count-down (its clock runs on the server), an item (to the bag or to a worn position; a woman gets the item woman instead where one is named), an item's description, a price in vcoin, experience, a window pushed to the player, the NPC's shop, a new function, a UI message with a number or a text, a raise of the character's attributes, a system notice, an invitation, a rebirth or a move through a transfer of world.json; a gift pack's window; a spend of one of the character's times of world.json's times (with none left, only the taken notice; {left:NAME} in a window's msg is how many are left; {cleared:MAP} how often the character cleared that dungeon); a claim (a gift given once, its later claims answer only the windows not marked once and the claim's taken notice); a price in vcoin the character lacks answers only the shortage notice, a mount grade (mount) the character's mount has not reached, or a place (rank) that is not the character's, answers only the refusal notice.
// A window's msg may hold {gift:A|B}: A while the character has not claimed that gift, B after; {onlineN:A|B} is A until the character has been online N seconds, B after; {mountN:A|B} is A until the character's mount reaches grade N, B after; {rankN:A|B} is B when the character's place is N, A otherwise; {genderN:A|B} is B for a character of gender N (201 a woman), A otherwise; such marks may nest. {mount} is the mount's grade; {rank} the character's place among all characters by level (as the level chart orders them); {end:N} the seconds left of N counted from the server's start.
using System.Collections.Generic;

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
        public int woman;
        public int count = 1;
        public int? position;
        public int def;
        public int vcoin;
        public int push;
        public bool shop;
        public string claim;
        public int exp;
        public string function;
        public int ui;
        public int param;
        public bool reborn;
        public string notice;
        public int lv = 1;
        public string invite;
        public int gift;
        public string taken;
        public bool once;
        public string spend;
        public int mount;
        public int rank;
        public string transfer;
        public Dictionary<string, int> update;
    }
}
