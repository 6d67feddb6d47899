/*
 * NPC record with an unsigned ID, a goods list and a nested window ID enum.
 */
using System.Collections.Generic;

namespace InterMsg
{
    public class InterNPC
    {
        public enum WindowId
        {
            Flat_DetectScore = 1001
        }

        public uint mID;
        public List<InterGoods> mNpcGoods = new List<InterGoods>();
    }
}
