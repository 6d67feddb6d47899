/*
 * Guild record: name, master, notice, level, member counts, donations and flags, plus untyped
 * dictionaries for real and entering members, all created empty.
 */
using System.Collections.Generic;

namespace InterMsg
{
    public class InterGuild
    {
        public string mName = string.Empty;
        public string mMasterName = string.Empty;
        public string mNotice = string.Empty;
        public int mLevel;
        public int mMemberNumber;
        public int Member_Max;
        public int mDonation;
        public int mMydonation;
        public int guild_set;
        public int IsKingGuild;
        public Dictionary<object, object> mRealMembers = new Dictionary<object, object>();
        public Dictionary<object, object> mEnteringMembers = new Dictionary<object, object>();
    }
}
