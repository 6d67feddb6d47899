/*
 * Status entry with id, dura and param integer fields.
 */
namespace InterMsg
{
    public class InterStatus
    {
        public int id;
        public int dura;
        public int param;
    }
}
