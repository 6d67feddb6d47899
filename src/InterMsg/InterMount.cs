/*
 * Mount record holding only its mount definition ID.
 */
namespace InterMsg
{
    public class InterMount
    {
        public int mMountDefID;
    }
}
