/*
 * Character summary: name, job, gender and level. The name starts empty.
 */
namespace InterMsg
{
    public class InterChar
    {
        public string mName = string.Empty;
        public int mJob;
        public int mGender;
        public int mLevel;
    }
}
