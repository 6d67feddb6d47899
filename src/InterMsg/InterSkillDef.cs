/*
 * Skill definition: type ID, near flag, spell values, and need and train values for levels one to
 * three.
 */
namespace InterMsg
{
    public class InterSkillDef
    {
        public int mTypeID;
        public bool mNear;
        public int spell;
        public int spell_def;
        public int L1_need;
        public int L1_train;
        public int L2_need;
        public int L2_train;
        public int L3_need;
        public int L3_train;
    }
}
