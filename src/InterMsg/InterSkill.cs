/*
 * Learned skill state. The static mNearSkills set is shared by all instances, and IsNearSkill is
 * only a membership check on it.
 */
using System.Collections.Generic;

namespace InterMsg
{
    public class InterSkill
    {
        public static HashSet<int> mNearSkills = new HashSet<int>();

        public int mTypeID;
        public int mLevel;
        public int mExp;
        public int mParam1;
        public int power_add;

        public static bool IsNearSkill(int typeId)
        {
            return mNearSkills.Contains(typeId);
        }
    }
}
