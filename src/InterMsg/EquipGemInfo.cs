/*
 * Four held item IDs, mHoldItemId1 to mHoldItemId4.
 */
namespace InterMsg
{
    public class EquipGemInfo
    {
        public int mHoldItemId1;
        public int mHoldItemId2;
        public int mHoldItemId3;
        public int mHoldItemId4;
    }
}
