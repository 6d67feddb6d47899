/*
 * Mount definition: type ID, name, description and resource ID, plus additive bonuses as flat
 * values and _pres variants for HP, MP and both defenses, and combat effectiveness.
 */
namespace InterMsg
{
    public class InterMountDef
    {
        public int mTypeID;
        public string mName = string.Empty;
        public string mDesp = string.Empty;
        public int mResource_id;
        public int mAdd_hp;
        public int mAdd_mp;
        public int mAdd_ac;
        public int mAdd_acmax;
        public int mAdd_mac;
        public int mAdd_macmax;
        public int mAdd_hp_pres;
        public int mAdd_mp_pres;
        public int mAdd_ac_pres;
        public int mAdd_mac_pres;
        public int mAdd_comat_effectiveness;
    }
}
